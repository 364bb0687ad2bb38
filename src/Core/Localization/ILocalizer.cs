using System.Globalization;

namespace BrariVan.Core.Localization
{
    /// <summary>
    /// Gives the texts of labels in one culture.
    /// </summary>
    public interface ILocalizer
    {
        /// <summary>
        /// The culture of the texts.
        /// </summary>
        CultureInfo CultureInfo { get; }

        /// <summary>
        /// Returns the text of a label in the localizer's culture.
        /// </summary>
        /// <param name="labelId">Id of the label.</param>
        /// <returns>The text, or null when the label has none in this culture.</returns>
        string GetLabelLocalized(int labelId);
    }
}
