using BrariVan.Core.Configuration;

namespace BrariVan.Core.Localization
{
    /// <summary>
    /// Hands out localizers.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Returns a localizer for the culture configured in Localization/Default/CultureName.
        /// </summary>
        /// <returns>A localizer holding that culture's labels.</returns>
        public static ILocalizer GetDefaultLocalizer()
        {
            string cultureName = ConfigurationSection.GetSection("Localization").GetParameter("Default").GetAttribute("CultureName").Value;

            return new DatabaseLocalizer(cultureName);
        }
    }
}
