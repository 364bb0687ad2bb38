namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Name and password a component authenticates itself with.
    /// </summary>
    public sealed class ComponentName
    {
        #region Class Data

        private readonly string _name;
        private readonly string _password;

        #endregion Class Data

        #region Constructors

        /// <summary>
        /// Creates a component name with its password.
        /// </summary>
        /// <param name="name">Name of the component.</param>
        /// <param name="password">Password of the component.</param>
        public ComponentName(string name, string password)
        {
            this._name = name;
            this._password = password;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Name of the component.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Password of the component.
        /// </summary>
        public string Password
        {
            get { return this._password; }
        }

        #endregion Properties
    }
}
