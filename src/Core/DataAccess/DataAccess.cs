using System;
using System.Data;

using Npgsql;

using BrariVan.Core.Configuration;

namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Hands out ADO.NET connections to the product database.
    /// </summary>
    public class DataAccess : IDisposable
    {
        #region Methods
        /// <summary>
        /// Creates a new, unopened connection.
        /// </summary>
        /// <param name="connectionString">Connection string of the database.</param>
        /// <returns>The connection; the caller opens and disposes it.</returns>
        public IDbConnection GetConnection(string connectionString)
        {
            return new NpgsqlConnection(connectionString);
        }

        /// <summary>
        /// Releases the instance. The connections it handed out belong to their callers, so nothing else is released.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion Methods

        #region Nested Types
        /// <summary>
        /// Data-access settings of the system configuration ("DataAccess" section).
        /// </summary>
        public static class ConfigurationManager
        {
            /// <summary>
            /// Connection settings.
            /// </summary>
            public static class ConnectionInformationConfiguration
            {
                /// <summary>
                /// Connection settings of the search (read) database.
                /// </summary>
                public static class Search
                {
                    /// <summary>
                    /// Gets the connection string (DataAccess/Search/ConnectionString).
                    /// </summary>
                    public static string ConnectionString
                    {
                        get { return ConfigurationSection.GetSection("DataAccess").GetParameter("Search").GetAttribute("ConnectionString").Value; }
                    }
                }
            }
        }
        #endregion Nested Types
    }
}
