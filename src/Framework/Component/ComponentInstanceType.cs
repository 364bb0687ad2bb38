namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Where a component instance runs.
    /// </summary>
    public enum ComponentInstanceType
    {
        /// <summary>In the caller's process.</summary>
        Local
    }
}
