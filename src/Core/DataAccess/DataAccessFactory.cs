namespace BrariVan.Core.DataAccess
{
    /// <summary>
    /// Creates <see cref="DataAccess"/> instances.
    /// </summary>
    public static class DataAccessFactory
    {
        /// <summary>
        /// Returns a new <see cref="DataAccess"/>.
        /// </summary>
        /// <returns>The instance.</returns>
        public static DataAccess GetInstance()
        {
            return new DataAccess();
        }
    }
}
