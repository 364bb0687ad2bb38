using System.Collections.Generic;

namespace BrariVan.Core.Security
{
    /// <summary>
    /// The data permissions of a role, keyed by the secured data.
    /// </summary>
    public class SecurableDataPermissionDictionary : Dictionary<SecurableData, SecurableDataPermission>
    {
    }
}
