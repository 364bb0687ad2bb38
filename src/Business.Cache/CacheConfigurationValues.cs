using System;
using System.IO;

using BrariVan.Core.Configuration;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// Cache settings used outside the component class.
    /// </summary>
    public static class CacheConfigurationValues
    {
        /// <summary>
        /// Folder holding the disk cache (Cache/General/ClientDataCacheRootPath, resolved against the application folder).
        /// </summary>
        public static string ClientDataCacheRootPath
        {
            get
            {
                string rootPath = ConfigurationSection.GetSection("Cache").GetParameter("General").GetAttribute("ClientDataCacheRootPath").Value;

                return Path.Combine(AppContext.BaseDirectory, rootPath);
            }
        }
    }
}
