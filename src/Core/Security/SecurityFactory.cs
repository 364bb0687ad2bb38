namespace BrariVan.Core.Security
{
    /// <summary>
    /// Hands out <see cref="Security"/> instances.
    /// </summary>
    public static class SecurityFactory
    {
        /// <summary>
        /// Returns a new <see cref="Security"/> instance; dispose it when done.
        /// </summary>
        /// <returns>A new <see cref="Security"/>.</returns>
        public static Security GetInstance()
        {
            return new Security();
        }
    }
}
