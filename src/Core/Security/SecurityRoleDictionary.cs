using System.Collections.Generic;

namespace BrariVan.Core.Security
{
    /// <summary>
    /// Security roles keyed by role name.
    /// </summary>
    public class SecurityRoleDictionary : Dictionary<string, SecurityRole>
    {
    }
}
