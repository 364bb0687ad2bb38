namespace BrariVan.Business.Cache.BasicCacheImpl
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;

	using BrariVan.Core.DataAccess;
	using BrariVan.Utility.Common.Logging;

	/// <summary>
	/// Performs the specific queries for the 
	/// SimpleEntityTable synchronization process
	/// </summary>
	internal sealed class SynchronizationQuery
	{
		#region private fields
		/// <summary>
		/// This marker is replaced by the generated placeholder list before the SQL is normalized.
		/// It is never bound as a parameter.
		/// </summary>
		private const string SubstitutionTablesNamesInClauseSpec = "#TABLES_NAMES_IN_CLAUSE#";

		private const string QueryParameterTableCacheVersion = "LastCheckedVersion";
		private const string QueryParameterPrimaryTable = "PrimaryTableName";
		private const string QueryParameterTableNamePrefix = "TableName";

		/// <summary>
		/// SQL to get the max DBChangeLogId (DBVersion)
		/// </summary>
		private static readonly string GetMaxDBChangeLogIdSQL 
			= "SELECT MAX(DBChangeLogId) AS MaxDBVersion FROM dbo.DBChangeLog";

	    /// <summary>
	    /// SQL to get the max db version (from the dbchangelog)
	    /// and for each primary table get the max version (from
	    /// dbchangelog) for changes for each primary table. 
      /// The table names of the IN clause are not part of this SQL and must
      /// be substituted at runtime
	    /// </summary>
	    private static readonly string GetMaxDBVersionForTablesSQL 
        = "SELECT thePrimaryTables.PrimaryTableName, thePrimaryTables.MaxTableDBVersion, EntireDBChangelog.MaxDBVersion " +
        "FROM ( " +
        "   SELECT v.pktableName AS PrimaryTableName, max(v.dbchangelogid) as MaxTableDBVersion FROM dbo.VDBChangeLogPk v " +
        "WHERE v.dbchangelogid >  @@" + QueryParameterTableCacheVersion + " " +
		"AND v.PkTableName IN ( " + SubstitutionTablesNamesInClauseSpec + " ) " + 
		"GROUP BY  v.pktableName " +
        ") thePrimaryTables " +
        "CROSS JOIN (SELECT MAX(DBChangeLogId) AS MaxDBVersion FROM dbo.DBChangeLog) EntireDBChangelog";

	    /// <summary>
		/// SQL to retrieve all pktables which are members of the dbchangelog 
		/// and have entries with version > LastDBVersionChecked.
		/// Also returns the version of the latest change overall for top
		/// in dbchangelog
		/// </summary>
		private static readonly string GetTableChangeSummarySQL 
			= "SELECT v.PkValue as Id, min(InsertUpdateDeleteCode) as DIU, max(EntireDBChangelog.MaxDBVersion) as MaxDBVersion " + 
			"FROM dbo.vDBChangeLogPK v " +
			"CROSS JOIN ( " +
			"  SELECT MAX(DBChangeLogId) AS MaxDBVersion FROM dbo.DBChangeLog WHERE dbchangelogid > @@" + QueryParameterTableCacheVersion + " " + 
			") EntireDBChangelog " +
			"WHERE dbchangelogid > @@" + QueryParameterTableCacheVersion +" " + 
			"AND v.pktableName = @@" + QueryParameterPrimaryTable +" " +
			"GROUP BY PkValue ORDER BY max(DBChangeLogId) ";
		#endregion

		#region properties
		private string _connectionString;

        /// <summary>
        /// Gets or sets the connection string.
        /// </summary>
        /// <value>The connection string.</value>
		private string ConnectionString
		{
			get { return _connectionString; }
			set { _connectionString = value; }
		}
		#endregion

		#region ctors

		/// <summary>
		/// Empty default ctor that knows how to retrieve a connection string
		/// </summary>
		public SynchronizationQuery()
		{
			// The connection string is read once per instance. Later configuration changes do not
			// affect an existing instance.
			ConnectionString = DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Search.ConnectionString;
		}

		#endregion

		#region private methods
		/// <summary>
		/// Opens the db connection to the databas
		/// </summary>
		/// <returns></returns>
		private IDbConnection OpenNewDBConnection()
		{
			IDbConnection result = null;

			// The DataAccess instance is disposed here, but the opened connection is returned. The
			// caller owns it and must dispose it, as the using blocks in the query methods do.
			using (DataAccess da = DataAccessFactory.GetInstance())
			{
				result = da.GetConnection( ConnectionString);
				result.Open();
			}
			return result;
		}
		#endregion

		/// <summary>
		/// Gets MAX Value from DBChangeLogId (means
		/// current max db version)
		/// </summary>
		/// <returns></returns>
		public int GetMaxDBChangeLogId()
		{
			int maxDBChangeLogId = 0;

			try
			{
				using(IDbConnection dbc = OpenNewDBConnection())
				{
					using(IDbCommand command = dbc.CreateCommand())
					{
						// command SQL
						command.CommandText = DatabaseDialectHelper.NormalizeQuery( GetMaxDBChangeLogIdSQL);
						command.CommandType = CommandType.Text;
						using(IDataReader reader = command.ExecuteReader())
						{
							while(reader.Read())
							{
								// Only the first row with a single non-null column is used. MAX
								// returns exactly one row, so the loop ends there.
								if( (reader.FieldCount == 1) && !reader.IsDBNull(0))
								{
									maxDBChangeLogId = Convert.ToInt32( 
										reader.GetValue(0));
									break;
								}
								else
								{
									Log.Error( "Could not get LastDBChangeLogId from database!");
								}
							}
							reader.Close();
						}

						if (Log.IsDebugLoggingEnabled)
						{
							Log.Debug(string.Concat("Got ", maxDBChangeLogId, " as Max DBChangeLogId value")); 
						}
					}
				}	
			}
			catch(System.InvalidCastException)
			{
				// InvalidCastException is caused by 
				// MAX function returning null for empty tables
				// so ignore exceptions this kind
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				// A bare throw keeps the original stack trace after logging.
				throw;
			}
			// This is 0 when the change log is empty or when the value could not be read.
			return maxDBChangeLogId;
		}

        /// <summary>
        /// Gets a summary of all tables which have changes above the given 
        /// row version
        /// </summary>
        /// <remarks>We specify against the PK here - because the column NAME in the log can be null
        /// and the FKs will be looked for against another mechanism</remarks>
        /// <param name="primaryTableName">Name of the primary table.</param>
        /// <param name="tableCacheVersion">The table cache version.</param>
        /// <param name="maxDBVersion">The max DB version.</param>
        /// <returns></returns>
        public IList GetSimpleEntityTableChangeSummary(string primaryTableName, int tableCacheVersion, out int maxDBVersion)
        {
        	return GetTableChangeSummary(GetTableChangeSummarySQL, primaryTableName, tableCacheVersion, out maxDBVersion);
        }

		/// <summary>
		/// Gets a summary of all tables which have changes above the given 
		/// row version
		/// </summary>
		/// <remarks>We specify against the PK here - because the column NAME in the log can be null
		/// and the FKs will be looked for against another mechanism</remarks>
		/// <param name="sqlScript">The sql script to execute.</param>
		/// <param name="tableName">Name of the primary table.</param>
		/// <param name="tableCacheVersion">The table cache version.</param>
		/// <param name="maxDBVersion">The max DB version.</param>
		/// <returns></returns>
		private IList GetTableChangeSummary(
			string sqlScript, string tableName, int tableCacheVersion, out int maxDBVersion)
		{
			IList result = new ArrayList();
			// -1 marks "no row read". It is what the caller receives when nothing changed after
			// tableCacheVersion.
			int  tempMaxDBVersion = -1;

			try
			{
				// Establish the connection
				using( IDbConnection dbc = OpenNewDBConnection())
				{
					using( IDbCommand command = dbc.CreateCommand() )
					{
						// command SQL
						command.CommandText = DatabaseDialectHelper.NormalizeParameterizedSQL( sqlScript);
						// last checked version
						IDataParameter paraLastDBChangeLogID = command.CreateParameter();
						// The name must match the text after "@@" in the SQL. The same name is
						// used in both places of the change summary SQL.
						paraLastDBChangeLogID.ParameterName = QueryParameterTableCacheVersion;
						paraLastDBChangeLogID.Value = tableCacheVersion;
						paraLastDBChangeLogID.DbType = DbType.Int32;
						command.Parameters.Add( paraLastDBChangeLogID);

						// name of primary table (only added when given)
						if ( tableName != null)
						{
							IDataParameter paraTableName = command.CreateParameter();
							paraTableName.ParameterName = QueryParameterPrimaryTable;
							paraTableName.Value = tableName;
							paraTableName.DbType = DbType.String;
							command.Parameters.Add( paraTableName);
						}

						command.CommandType = CommandType.Text;
						Log.Timing(
							"Get table summary: Table={0} Version={1} SQL={2}", tableName, tableCacheVersion, 
							command.CommandText);
						using( IDataReader reader = command.ExecuteReader() )
						{
							while( reader.Read() )
							{
								// Column order follows GetTableChangeSummarySQL: Id, DIU,
								// MaxDBVersion. Rows arrive ordered by each id's latest change.
								int objectID = reader.GetInt32(0);// id
								if (objectID.Equals(DBNull.Value))
								{
									break;
								}

								object[] vals = new object[2];
								vals[0] = objectID;
								// DIU is the minimum InsertUpdateDeleteCode logged for this id
								// after tableCacheVersion.
								vals[1] = reader.GetString(1); // DIU
								
								if ( tempMaxDBVersion < 0)
								{
									// The CROSS JOIN repeats the same MaxDBVersion on every row,
									// so only the first row is read. With no changes above
									// tableCacheVersion there are no rows and the out value stays
									// -1.
									tempMaxDBVersion = reader.GetInt32(2);
								}
								
								result.Add(vals);
							}
							reader.Close();
						}
					}
				}
			} 
			catch (Exception ex)
			{
				Log.Error(ex);
				throw;
			}
			maxDBVersion = tempMaxDBVersion;
			return result;
		}

	    /// <summary>
	    /// Determines for the given primary tables their max DBVersion.
	    /// </summary>
	    /// <param name="lastMaxDBVersionChecked">The last max DB version checked.</param>
	    /// <param name="namesOfTablesToCheck">The names of tables to check.</param>
	    /// <param name="maxDBVersion">The max DB version.</param>
	    /// <returns></returns>
	    public IList GetMaxDBVersionForTables(
            int lastMaxDBVersionChecked, List<string> namesOfTablesToCheck, out int maxDBVersion)
		{
		    IList result = new ArrayList();
			int tempMaxDBVersion = -1;
			
			// With a null or empty list no query is run. The result is an empty list and
			// maxDBVersion is -1.
			if ( namesOfTablesToCheck != null && namesOfTablesToCheck.Count > 0)
			{
				try
				{
					string tablesString = string.Empty;
					for (int i = 0; i < namesOfTablesToCheck.Count; i++)
					{
						// Each table name gets its own numbered placeholder, so three tables give
						// "@@TableName0, @@TableName1, @@TableName2". The index must match the
						// parameter names added below, which use the same loop order.
						string s = "@@" + QueryParameterTableNamePrefix + i;
						if (tablesString.Length == 0)
						{
							tablesString = s;
						}
						else
						{
							tablesString += ", " + s;
						}
					}
					if ( tablesString.Length == 0)
					{
						maxDBVersion = -1;
						return result;
					}

					string filledInSQLScript = GetMaxDBVersionForTablesSQL.Replace(
						SubstitutionTablesNamesInClauseSpec, tablesString);
					// Establish the connection
					using( IDbConnection dbc = OpenNewDBConnection())
					{
						using( IDbCommand command = dbc.CreateCommand() )
						{
							// command SQL
							command.CommandText = DatabaseDialectHelper.NormalizeParameterizedSQL(filledInSQLScript);
							// last checked version
							IDataParameter paraLastDBChangeLogID = command.CreateParameter();
							paraLastDBChangeLogID.ParameterName = QueryParameterTableCacheVersion;
							paraLastDBChangeLogID.Value = lastMaxDBVersionChecked;
							paraLastDBChangeLogID.DbType = DbType.Int32;
							command.Parameters.Add( paraLastDBChangeLogID);

							// names of the tables to check
							for (int i = 0; i < namesOfTablesToCheck.Count; i++)
							{
								IDataParameter paraTableName = command.CreateParameter();
								paraTableName.ParameterName = QueryParameterTableNamePrefix + i;
								// A null name is sent as DBNull. In an IN list it matches no row.
								paraTableName.Value = (object)namesOfTablesToCheck[i] ?? DBNull.Value;
								paraTableName.DbType = DbType.String;
								command.Parameters.Add( paraTableName);
							}

							command.CommandType = CommandType.Text;
							Log.Timing(
								"Get MaxDBVersion for tables: MaxDBVersion={0} SQL={1} ", 
								lastMaxDBVersionChecked, command.CommandText);

							using( IDataReader reader = command.ExecuteReader() )
							{
								while( reader.Read() )
								{
									string tableName = reader.GetString(0);
									if (tableName.Equals(DBNull.Value))
									{
										break;
									}

									object[] vals = new object[2];
									vals[0] = tableName.ToUpper();// we need to get case insensitivity 
									vals[1] = reader.GetInt32(1);

									if ( tempMaxDBVersion < 0)
									{
										// MaxDBVersion comes from a CROSS JOIN, so it is the same
										// on every row and is read only from the first one. If no
										// table has changes, no rows come back and -1 is reported.
										tempMaxDBVersion = reader.GetInt32(2);
									}
									
									result.Add(vals);
								}
								reader.Close();
							}
						}
					}	
				} 
				catch (Exception ex)
				{
					Log.Error(ex);
					throw;
				}
			}

			maxDBVersion = tempMaxDBVersion;
			return result;
		}
	}
}
