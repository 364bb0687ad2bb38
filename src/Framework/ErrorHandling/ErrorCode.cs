namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// Codes carried by a <see cref="BaseException"/>.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>A wrapped unexpected exception.</summary>
        Unknown,

        /// <summary>A component could not be initialized.</summary>
        ComponentInitializationError
    }
}
