/*
 * Opens a local cache for one user's credentials, initializes it with them, then prints four
 * queries: every asset type, the departments the user may see, the first page of technicians with
 * the total count, and the locations named Boston. The using block disposes the cache when the
 * queries end.
 */
using System;

using BrariVan.Business.Cache.BasicCacheImpl;
using BrariVan.Core.BOM;
using BrariVan.Core.Credential;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache.Example
{
    /// <summary>
    /// Starts the cache for a user of the client application and prints what it serves him.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            ClientCredentials user = new ClientCredentials("jsmith");

            using (CacheLocal cache = new CacheLocal())
            {
                // The credentials are the init data, so this call comes before any query.
                cache.OnInit(user);

                Print("Asset types", cache.GetEntities(CachedEntityType.AssetTypeEntityType));
                Print("Departments that jsmith may see", cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, user));

                int totalEntityCount;
                // Three entities per page, pages counted from 1; the out value counts all matching
                // technicians, not just this page.
                IBOMCollection technicians = cache.GetEntities(CachedEntityType.TechnicianInfoEntityType, user, 3, 1, out totalEntityCount);
                Print("Technicians, page 1 (" + totalEntityCount + " in all)", technicians);

                FilterParameterCollection searchParameters = new FilterParameterCollection();
                searchParameters.Add(new FilterParameter("Name", "Boston"));
                Print("Locations named Boston", cache.GetEntities(CachedEntityType.LocationInfoEntityType, user, searchParameters));
            }
        }

        private static void Print(string title, IBOMCollection entities)
        {
            Console.WriteLine(title + ":");

            foreach (object entity in entities)
            {
                // Each entity's class needs a public Name property, read by reflection.
                Console.WriteLine("  " + entity.GetType().GetProperty("Name").GetValue(entity));
            }
        }
    }
}
