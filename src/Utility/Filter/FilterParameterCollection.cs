using System;
using System.Collections.Generic;

namespace BrariVan.Utility.Filter
{
    /// <summary>
    /// Search parameters that an entity must all match.
    /// </summary>
    [Serializable]
    public sealed class FilterParameterCollection : List<FilterParameter>
    {
    }
}
