namespace BrariVan.Core.Security
{
    /// <summary>
    /// Kinds of data a role can be allowed or denied.
    /// </summary>
    public enum SecureDataField
    {
        /// <summary>
        /// A technician, by name.
        /// </summary>
        TechnicianInfoEntity,

        /// <summary>
        /// A department, by name.
        /// </summary>
        DepartmentInfoEntity,

        /// <summary>
        /// A location, by name.
        /// </summary>
        LocationInfoEntity
    }
}
