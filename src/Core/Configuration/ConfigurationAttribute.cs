namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// A named attribute of a <see cref="ConfigurationParameter"/>, holding one setting's value.
    /// </summary>
    public sealed class ConfigurationAttribute
    {
        #region Fields

        private readonly string _value;

        #endregion Fields

        #region Construction

        internal ConfigurationAttribute(string value)
        {
            this._value = value;
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The setting's value as written in the configuration file.
        /// </summary>
        public string Value
        {
            get { return this._value; }
        }

        #endregion Properties
    }
}
