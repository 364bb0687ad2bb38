using System;

namespace BrariVan.Utility.Filter
{
    /// <summary>
    /// A search parameter: the value an entity property must equal.
    /// </summary>
    [Serializable]
    public sealed class FilterParameter
    {
        #region Instance Fields
        private string _propertyName;
        private object _value;
        #endregion Instance Fields

        #region Constructors
        /// <summary>
        /// Creates a search parameter.
        /// </summary>
        /// <param name="propertyName">Name of the entity property.</param>
        /// <param name="value">Value the property must equal.</param>
        public FilterParameter(string propertyName, object value)
        {
            this._propertyName = propertyName;
            this._value = value;
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// Name of the entity property.
        /// </summary>
        public string PropertyName
        {
            get { return this._propertyName; }
        }

        /// <summary>
        /// Value the property must equal.
        /// </summary>
        public object Value
        {
            get { return this._value; }
        }
        #endregion Properties
    }
}
