using System.ComponentModel;

namespace BrariVan.Core.BOM
{
    /// <summary>
    /// A collection that can sort its entities in place.
    /// </summary>
    public interface ISortableCollection
    {
        /// <summary>
        /// Sorts the entities in place by the value of a property.
        /// </summary>
        /// <param name="propertyName">Name of the entity property to sort by.</param>
        /// <param name="direction">Sort direction.</param>
        void ApplySort(string propertyName, ListSortDirection direction);
    }
}
