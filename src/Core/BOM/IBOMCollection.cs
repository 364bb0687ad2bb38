using System.Collections;

using BrariVan.Utility.Filter;

namespace BrariVan.Core.BOM
{
    /// <summary>
    /// A collection of business entities that can be filtered and paged.
    /// </summary>
    public interface IBOMCollection : IEnumerable
    {
        /// <summary>
        /// Number of entities in the collection.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Returns a new collection holding the entities that match every search parameter.
        /// </summary>
        /// <param name="searchParameters">Property names and the values they must equal.</param>
        /// <returns>The matching entities.</returns>
        IBOMCollection Filter(FilterParameterCollection searchParameters);

        /// <summary>
        /// Returns a new collection holding one page of entities.
        /// </summary>
        /// <param name="pageSize">Number of entities per page.</param>
        /// <param name="pageNumber">Page number, starting at 1.</param>
        /// <returns>The entities of that page (empty past the end).</returns>
        IBOMCollection GetPage(int pageSize, int pageNumber);
    }
}
