using System;

namespace BrariVan.Core.BOM.Administration
{
    /// <summary>
    /// Collection of <see cref="DepartmentInfo"/> entities.
    /// </summary>
    [Serializable]
    public class DepartmentInfoCollection : BOMCollection<DepartmentInfo>
    {
    }
}
