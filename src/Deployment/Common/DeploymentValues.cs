using BrariVan.Core.Configuration;

namespace BrariVan.Deployment.Common
{
    /// <summary>
    /// Deployment settings (the Deployment configuration section).
    /// </summary>
    public static class DeploymentValues
    {
        /// <summary>
        /// True when entities are localized for the web client's data cache directory (Deployment/WebClient).
        /// </summary>
        public static bool IsBrariVanWebClientDataCacheDirectoryEnabled
        {
            get { return bool.Parse(ConfigurationSection.GetSection("Deployment").GetParameter("WebClient").GetAttribute("IsBrariVanWebClientDataCacheDirectoryEnabled").Value); }
        }
    }
}
