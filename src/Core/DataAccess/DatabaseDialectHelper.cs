namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Adapts the product's SQL Server flavoured SQL texts to PostgreSQL.
    /// </summary>
    public static class DatabaseDialectHelper
    {
        /// <summary>
        /// Turns the <c>@@Name</c> parameter markers into the <c>@Name</c> form Npgsql binds.
        /// </summary>
        /// <param name="sql">SQL text with <c>@@</c> parameter markers.</param>
        /// <returns>The SQL text for PostgreSQL.</returns>
        public static string NormalizeParameterizedSQL(string sql)
        {
            return sql.Replace("@@", "@");
        }

        /// <summary>
        /// Adapts a query without parameters. The product's queries are plain SQL that PostgreSQL runs
        /// as written (unquoted names fold to lower case), so the text is returned unchanged.
        /// </summary>
        /// <param name="sql">SQL text.</param>
        /// <returns>The SQL text for PostgreSQL.</returns>
        public static string NormalizeQuery(string sql)
        {
            return sql;
        }
    }
}
