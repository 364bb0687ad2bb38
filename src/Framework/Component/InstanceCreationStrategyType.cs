namespace BrariVan.Framework.Component
{
    /// <summary>
    /// How instances of a component's implementation class are obtained.
    /// </summary>
    public enum InstanceCreationStrategyType
    {
        /// <summary>One instance for the whole process.</summary>
        Singleton,

        /// <summary>A new instance each time.</summary>
        AlwaysCreate
    }
}
