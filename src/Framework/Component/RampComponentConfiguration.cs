using BrariVan.Core.Configuration;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Access to the component framework's configuration.
    /// </summary>
    public static class RampComponentConfiguration
    {
        /// <summary>
        /// Gets the "ComponentFramework" configuration section (the instance creation strategy classes).
        /// </summary>
        public static ConfigurationSection GetComponentFrameworkConfigurationSection()
        {
            return ConfigurationSection.GetSection("ComponentFramework");
        }
    }
}
