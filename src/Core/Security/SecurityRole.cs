namespace BrariVan.Core.Security
{
    /// <summary>
    /// A security role with the data permissions it gives its members.
    /// </summary>
    public class SecurityRole
    {
        #region Class Data

        private readonly string _name;
        private readonly SecurableDataPermissionDictionary _dataPermissions = new SecurableDataPermissionDictionary();

        #endregion Class Data

        #region Constructors

        /// <summary>
        /// Creates a role without permissions.
        /// </summary>
        /// <param name="name">Name of the role.</param>
        public SecurityRole(string name)
        {
            this._name = name;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Name of the role.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Data permissions of the role.
        /// </summary>
        public SecurableDataPermissionDictionary DataPermissions
        {
            get { return this._dataPermissions; }
        }

        #endregion Properties
    }
}
