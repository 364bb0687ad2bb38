using System.Xml.Linq;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// A named parameter of a <see cref="ConfigurationSection"/>.
    /// </summary>
    public sealed class ConfigurationParameter
    {
        #region Fields

        private readonly XElement _element;

        #endregion Fields

        #region Construction

        internal ConfigurationParameter(XElement element)
        {
            this._element = element;
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Gets the attribute with the given name; throws <see cref="System.Collections.Generic.KeyNotFoundException"/> when there is none.
        /// </summary>
        public ConfigurationAttribute GetAttribute(string name)
        {
            XElement attribute = ConfigurationSection.FindNamedChild(this._element, "Attribute", name);
            return new ConfigurationAttribute((string)attribute.Attribute("Value"));
        }

        #endregion Methods
    }
}
