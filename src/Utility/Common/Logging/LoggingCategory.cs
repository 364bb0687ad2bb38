namespace BrariVan.Utility.Common.Logging
{
    /// <summary>
    /// A named category of log lines.
    /// </summary>
    public sealed class LoggingCategory
    {
        #region Fields

        private readonly string _name;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Creates the category with the given name.
        /// </summary>
        public LoggingCategory(string name)
        {
            this._name = name;
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The category's name.
        /// </summary>
        public string Name
        {
            get { return this._name; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Returns the category's name.
        /// </summary>
        public override string ToString()
        {
            return this._name;
        }

        #endregion Methods
    }
}
