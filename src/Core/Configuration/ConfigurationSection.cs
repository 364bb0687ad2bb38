using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BrariVan.Core.Configuration
{
    /// <summary>
    /// A named section of the system configuration file BrariVan.config (found beside the assembly, loaded once).
    /// </summary>
    public sealed class ConfigurationSection
    {
        #region Fields

        private static readonly XDocument _document = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "BrariVan.config"));

        private readonly XElement _element;

        #endregion Fields

        #region Construction

        private ConfigurationSection(XElement element)
        {
            this._element = element;
        }

        #endregion Construction

        #region Methods

        /// <summary>
        /// Gets the section with the given name; throws <see cref="KeyNotFoundException"/> when there is none.
        /// </summary>
        public static ConfigurationSection GetSection(string name)
        {
            return new ConfigurationSection(FindNamedChild(_document.Root, "Section", name));
        }

        /// <summary>
        /// Gets the parameter with the given name; throws <see cref="KeyNotFoundException"/> when there is none.
        /// </summary>
        public ConfigurationParameter GetParameter(string name)
        {
            return new ConfigurationParameter(FindNamedChild(this._element, "Parameter", name));
        }

        /// <summary>
        /// Finds the child element of the given kind whose Name attribute equals the given name.
        /// </summary>
        internal static XElement FindNamedChild(XElement parent, string kind, string name)
        {
            XElement child = parent.Elements(kind).FirstOrDefault(e => (string)e.Attribute("Name") == name);

            if (child == null)
            {
                throw new KeyNotFoundException("Configuration " + kind + " not found: " + name);
            }
            return child;
        }

        #endregion Methods
    }
}
