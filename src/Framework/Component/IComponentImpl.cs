namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Marks the implementation class of a component.
    /// </summary>
    public interface IComponentImpl
    {
    }
}
