using System;

namespace BrariVan.Core.BOM.Administration
{
    /// <summary>
    /// Collection of <see cref="LocationInfo"/> entities.
    /// </summary>
    [Serializable]
    public class LocationInfoCollection : BOMCollection<LocationInfo>
    {
    }
}
