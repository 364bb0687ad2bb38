namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Marks a class managed by the component framework.
    /// </summary>
    public interface IFrameworkComponent
    {
    }
}
