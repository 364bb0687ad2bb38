namespace BrariVan.Core.Security
{
    /// <summary>
    /// A named item of a <see cref="SecureDataField"/> that permissions are given on.
    /// </summary>
    public class SecurableData
    {
        #region Class Data

        private readonly SecureDataField _field;
        private readonly string _name;

        #endregion Class Data

        #region Constructors

        /// <summary>
        /// Creates the securable data item.
        /// </summary>
        /// <param name="field">Kind of the data.</param>
        /// <param name="name">Name of the item.</param>
        public SecurableData(SecureDataField field, string name)
        {
            this._field = field;
            this._name = name;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Kind of the data.
        /// </summary>
        public SecureDataField Field
        {
            get { return this._field; }
        }

        /// <summary>
        /// Name of the item.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        /// <summary>
        /// Name of the item in lower case, as entity names are compared against it.
        /// </summary>
        public string LocalizedName
        {
            get { return this._name.ToLower(); }
        }

        #endregion Properties
    }
}
