namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Reasons for a <see cref="CredentialsNotInContextException"/>.
    /// </summary>
    public enum CredentialsErrorCode
    {
        /// <summary>
        /// No credentials were set for the current thread.
        /// </summary>
        NoCredentialsInContext
    }
}
