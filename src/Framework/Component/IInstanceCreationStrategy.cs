namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Obtains instances of a component's implementation class.
    /// </summary>
    public interface IInstanceCreationStrategy
    {
        /// <summary>
        /// Gets an instance of the class with the given assembly-qualified name.
        /// </summary>
        object GetInstance(string className);
    }
}
