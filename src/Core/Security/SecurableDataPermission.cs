namespace BrariVan.Core.Security
{
    /// <summary>
    /// Access a role has to a piece of <see cref="SecurableData"/>.
    /// </summary>
    public enum SecurableDataPermission
    {
        /// <summary>
        /// The data may be seen.
        /// </summary>
        Allow,

        /// <summary>
        /// The data is hidden.
        /// </summary>
        Deny
    }
}
