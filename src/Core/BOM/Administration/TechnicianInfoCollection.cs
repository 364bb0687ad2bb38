using System;

namespace BrariVan.Core.BOM.Administration
{
    /// <summary>
    /// Collection of <see cref="TechnicianInfo"/> entities.
    /// </summary>
    [Serializable]
    public class TechnicianInfoCollection : BOMCollection<TechnicianInfo>
    {
    }
}
