namespace BrariVan.Core.BOM
{
    /// <summary>
    /// A collection that can copy itself.
    /// </summary>
    public interface IClonableCollection
    {
        /// <summary>
        /// Returns a copy of the collection, of the same class.
        /// </summary>
        /// <param name="deep">True to copy the entities as well, false to share them.</param>
        /// <returns>The copy.</returns>
        object Clone(bool deep);
    }
}
