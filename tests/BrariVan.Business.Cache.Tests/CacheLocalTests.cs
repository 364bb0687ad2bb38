/*
 * Runs CacheLocal end to end against the seeded test database. Each test calls Start, which seeds
 * once, initializes a CacheLocal for Tester and forces the first read. The test then reads entity
 * types through the GetEntities overloads and checks sorting, role filtering, searching, paging,
 * refresh flags, localization, culture changes, component authentication and observer calls. Every
 * CacheLocal reaches the same implementation, found by reflection through Implementation. As a
 * result, database rows, refresh flags and configuration edits left by one test are seen by the
 * next, and tests filter or restore them. ShutdownTests has its own collection because Cleanup
 * leaves the shared cache unusable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Authentication;
using System.Xml.Linq;

using BrariVan.Business.Cache.BasicCacheImpl;
using BrariVan.Core.BOM;
using BrariVan.Core.BOM.HelpDesk;
using BrariVan.Core.BOM.Inventory;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Core.Security;
using BrariVan.Framework.Component;
using BrariVan.Utility.Encryption;
using BrariVan.Utility.Filter;
using Xunit;

namespace BrariVan.Business.Cache.Tests
{
    /// <summary>
    /// The cache driven through CacheLocal, as the product uses it. The process has one
    /// cache, started for the user "tester" (the role "Restricted" denies him "Secret Lab", "Vault" and "Mallory").
    /// </summary>
    public class CacheLocalTests
    {
        #region Helpers

        /// <summary>
        /// Credentials of the seeded role member "tester". The seed denies this principal three
        /// entities, and his cache files live in the EntityCache.tester folder.
        /// </summary>
        internal static readonly ClientCredentials Tester = new ClientCredentials("tester");

        /// <summary>
        /// Every test starts here. Seeding runs only on the first call of the process, but OnInit
        /// runs each time on a new CacheLocal, so each test begins with an initialized client.
        /// </summary>
        internal static CacheLocal Start()
        {
            TestDatabase.EnsureSeeded();

            CacheLocal cache = new CacheLocal();
            cache.OnInit(Tester);

            // The process-wide entity cache is made for the principal of its first read
            cache.GetEntities(CachedEntityType.WorkOrderStatusInfoEntityType);

            return cache;
        }

        /// <summary>
        /// Reaches the shared BasicCacheImpl through two private fields, CacheLocal._interceptor
        /// and CacheSecure.impl. If either field is renamed, GetField returns null and the test
        /// fails with a NullReferenceException.
        /// </summary>
        private static BasicCacheImpl.BasicCacheImpl Implementation(CacheLocal cache)
        {
            CacheInterceptor interceptor = (CacheInterceptor)typeof(CacheLocal).GetField("_interceptor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cache);

            return (BasicCacheImpl.BasicCacheImpl)typeof(CacheSecure).GetField("impl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(interceptor.SecureDelegator);
        }

        /// <summary>
        /// Reads the Name property of each entity by reflection and keeps the collection's order,
        /// so it works for any entity type that has one. An entity without Name fails with a
        /// NullReferenceException.
        /// </summary>
        internal static string[] Names(IBOMCollection entities)
        {
            return entities.Cast<object>().Select(entity => (string)entity.GetType().GetProperty("Name").GetValue(entity)).ToArray();
        }

        /// <summary>
        /// Builds a search with a single parameter: entities whose property equals the value.
        /// </summary>
        internal static FilterParameterCollection Search(string propertyName, object value)
        {
            FilterParameterCollection searchParameters = new FilterParameterCollection();
            searchParameters.Add(new FilterParameter(propertyName, value));

            return searchParameters;
        }

        #endregion Helpers

        [Fact]
        public void StartTakesItsStrategyAndImplementationFromTheConfigurationAndSharesTheSingleton()
        {
            CacheLocal first = Start();
            CacheLocal second = Start();

            // Other tests insert extra asset types into the shared table, so only names ending in
            // "ware" are compared. The seed gives Hardware and Software, in that sorted order.
            Assert.Equal(new[] { "Hardware", "Software" }, Names(first.GetEntities(CachedEntityType.AssetTypeEntityType)).Where(name => name.EndsWith("ware")));
            // The configured class name is assembly-qualified, so the type's full name needs the
            // assembly suffix before the two can match.
            Assert.Equal(Cache.ConfigurationManager.DeploymentSpec.ImplementationClass, Implementation(first).GetType().FullName + ", BrariVan.Business.Cache");
            // Two CacheLocal instances reach the very same implementation object; this is the
            // shared singleton the test name refers to.
            Assert.Same(Implementation(first), Implementation(second));
        }

        [Fact]
        public void StartWithoutCredentialsAuthenticatesAsTheCacheComponent()
        {
            CacheLocal client = Start();
            CacheLocal component = new CacheLocal();
            // Null credentials make the cache authenticate as the Cache component itself, and
            // OnReinit(null) goes through that path again.
            component.OnInit(null);
            component.OnReinit(null);

            // The credentials are read from the shared implementation, so they reflect the most
            // recent init, here the component's.
            SecurityCredentials credentials = Implementation(component).GetComponentCredentials();
            Assert.IsType<ComponentCredentials>(credentials);
            Assert.Equal("Cache", credentials.PrincipalName);
            Assert.NotEmpty(component.GetEntities(CachedEntityType.AssetTypeEntityType));

            // Puts the shared implementation back under Tester after the component's init, because
            // the tests that follow read as Tester.
            client.OnReinit(Tester);

            using (Security security = SecurityFactory.GetInstance())
            {
                // A wrong password for the Cache component must fail authentication.
                Assert.Throws<AuthenticationException>(() => security.Authenticate(new ComponentName("Cache", "wrong password")));
            }

            // An installation that sets its own key refuses the password made with the shipped one
            XElement passwordKey = ((XDocument)typeof(ConfigurationSection).GetField("_document", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
                .Descendants("Attribute").Single(attribute => (string)attribute.Attribute("Name") == "PasswordKey");
            // The shipped key and the password made with it are captured before the key is edited.
            // ComponentEncryption reads the key from the configuration on every call, so the
            // edited document takes effect at once.
            string shippedKey = passwordKey.Attribute("Value").Value;
            string shippedKeyPassword = ComponentEncryption.CreateComponentPassword("Cache");
            passwordKey.SetAttributeValue("Value", "installation key");

            try
            {
                using (Security security = SecurityFactory.GetInstance())
                {
                    Assert.Throws<AuthenticationException>(() => security.Authenticate(new ComponentName("Cache", shippedKeyPassword)));
                }
            }
            finally
            {
                // Restores the shipped key even when the assertion fails, because the
                // configuration document is static and later tests use it too.
                passwordKey.SetAttributeValue("Value", shippedKey);
            }
        }

        [Fact]
        public void FirstReadLoadsSortedRowsAndLaterReadsServeCopiesFromMemory()
        {
            CacheLocal cache = Start();

            string[] names = Names(cache.GetEntities(CachedEntityType.LocationInfoEntityType));
            // The first read loads from the database and returns the rows sorted by name.
            Assert.Equal(names.OrderBy(name => name), names);
            Assert.Contains("Austin", names);

            // Renames Austin in the database, yet the next read still shows Austin, so it came
            // from memory. Seeding runs once, so the row stays renamed for the rest of the
            // process.
            TestDatabase.Execute("UPDATE dbo.Location SET Name = 'Zurich' WHERE Id = 2");
            IList second = (IList)cache.GetEntities(CachedEntityType.LocationInfoEntityType);
            Assert.Contains("Austin", Names((IBOMCollection)second));

            ((BOMEntity)second[0]).Id = -1;
            Assert.DoesNotContain(-1, cache.GetEntities(CachedEntityType.LocationInfoEntityType).Cast<BOMEntity>().Select(entity => entity.Id));
        }

        [Fact]
        public void SecuredTypesLeaveOutWhatTheCallersRolesDeny()
        {
            CacheLocal cache = Start();
            // A principal in no role, so nothing is denied to him.
            ClientCredentials other = new ClientCredentials("other");

            Assert.DoesNotContain("Secret Lab", Names(cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester)));
            Assert.DoesNotContain("Vault", Names(cache.GetEntities(CachedEntityType.LocationInfoEntityType, Tester)));
            Assert.DoesNotContain("Mallory", Names(cache.GetEntities(CachedEntityType.TechnicianInfoEntityType, Tester)));

            Assert.Contains("Secret Lab", Names(cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, other)));
            Assert.Contains("Vault", Names(cache.GetEntities(CachedEntityType.LocationInfoEntityType, other)));
            Assert.Contains("Mallory", Names(cache.GetEntities(CachedEntityType.TechnicianInfoEntityType, other)));
        }

        [Fact]
        public void SearchOnASecuredTypeReturnsOnlyTheMatchingAllowedEntities()
        {
            CacheLocal cache = Start();

            // Search and role filtering apply together: Secret Lab matches the search but is
            // denied to Tester, so his result is empty, while other finds it.
            Assert.Equal(new[] { "Sales" }, Names(cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester, Search("Name", "Sales"))));
            Assert.Empty(cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester, Search("Name", "Secret Lab")));
            Assert.Equal(new[] { "Secret Lab" }, Names(cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, new ClientCredentials("other"), Search("Name", "Secret Lab"))));
        }

        [Fact]
        public void PagesHoldTheirEntitiesInSortOrderWithTheTotalCount()
        {
            CacheLocal cache = Start();
            int totalEntityCount;

            // Tester sees 7 of the 8 technicians because Mallory is denied. Pages are numbered
            // from 1, so page 2 of size 3 holds the 4th to 6th names in sort order: Dave, Erin and
            // Frank. The total counts all 7 allowed entities, not just the page.
            Assert.Equal(new[] { "Dave", "Erin", "Frank" }, Names(cache.GetEntities(CachedEntityType.TechnicianInfoEntityType, Tester, 3, 2, out totalEntityCount)));
            Assert.Equal(7, totalEntityCount);

            // Page 4 of size 3 would begin at the 10th entity, past the 7 allowed, so the result
            // is empty rather than an error.
            Assert.Empty(cache.GetEntities(CachedEntityType.TechnicianInfoEntityType, Tester, 3, 4, out totalEntityCount));

            // With a search, the total counts only the matches: one technician named Bob.
            Assert.Equal(new[] { "Bob" }, Names(cache.GetEntities(CachedEntityType.TechnicianInfoEntityType, Tester, 3, 1, Search("Name", "Bob"), out totalEntityCount)));
            Assert.Equal(1, totalEntityCount);
        }

        [Fact]
        public void RefreshFlagMakesTheNextReadGoBackToTheDatabase()
        {
            CacheLocal cache = Start();
            // The inserted status stays unseen, because Start already loaded the status list into
            // memory.
            TestDatabase.Execute("INSERT INTO dbo.WorkOrderStatus (Id, Name) VALUES (50, 'Escalated')");
            Assert.DoesNotContain("Escalated", Names(cache.GetEntities(CachedEntityType.WorkOrderStatusInfoEntityType)));

            cache.SetRefreshCacheFlag(CachedEntityType.WorkOrderStatusInfoEntityType, true);

            // Setting the flag is written to the principal's version file, whose trimmed text ends
            // with ":True"; the following read then goes back to the table.
            Assert.EndsWith(":True", File.ReadAllText(TestDatabase.CacheFile("tester", "WorkOrderStatusInfoVersion.dat")).Trim());
            Assert.Contains("Escalated", Names(cache.GetEntities(CachedEntityType.WorkOrderStatusInfoEntityType)));
        }

        [Fact]
        public void NamesAreLocalizedAndStatusesAndNoteCategoriesSortedByThem()
        {
            CacheLocal cache = Start();

            IEnumerable<AssetType> assetTypes = cache.GetEntities(CachedEntityType.AssetTypeEntityType).Cast<AssetType>();
            // Asset type 1 has a label for the current culture, while asset type 2 has none, so
            // its LocalizedName is null.
            Assert.Equal("Computer hardware", assetTypes.Single(assetType => assetType.Id == 1).LocalizedName);
            Assert.Null(assetTypes.Single(assetType => assetType.Id == 2).LocalizedName);

            IEnumerable<WorkOrderStatusInfo> statuses = cache.GetEntities(CachedEntityType.WorkOrderStatusInfoEntityType).Cast<WorkOrderStatusInfo>();
            // Statuses come back as 1, 0, 2, not in id order. Ids above 2, such as the 50 another
            // test inserts, are left out of the comparison.
            Assert.Equal(new[] { 1, 0, 2 }, statuses.Select(status => status.Id).Where(id => id <= 2));

            IEnumerable<WorkOrderNoteCategory> categories = cache.GetEntities(CachedEntityType.TechnicianWorkOrderNoteCategoryEntityType).Cast<WorkOrderNoteCategory>();
            // Only Kind 2 categories are technician note categories. Their order 5, 6, 4 is
            // neither id order nor Description order, which would be Labor, Parts, Travel, giving
            // 5, 4, 6.
            Assert.Equal(new[] { 5, 6, 4 }, categories.Select(category => category.Id));
            // The single Kind 1 category is the only issue-description category.
            Assert.Equal(new[] { 1 }, cache.GetEntities(CachedEntityType.IssueDescriptionWorkOrderNoteCategoryEntityType).Cast<BOMEntity>().Select(category => category.Id));
        }

        [Fact]
        public void NewCultureRemovesTheDiskCacheAndTheSameCultureKeepsIt()
        {
            CacheLocal cache = Start();
            string dataFile = TestDatabase.CacheFile("tester", "LocationInfo.dat");

            // Sets fr-FR first, so the data file written next belongs to that culture. The refresh
            // flag forces a new load, which writes LocationInfo.dat on a pool thread.
            cache.VerifyCacheLanguageSettings("fr-FR");
            cache.SetRefreshCacheFlag(CachedEntityType.LocationInfoEntityType, true);
            cache.GetEntities(CachedEntityType.LocationInfoEntityType);
            TestDatabase.WaitForFile(dataFile);

            // Repeating the culture that is already set leaves the disk cache in place.
            cache.VerifyCacheLanguageSettings("fr-FR");
            Assert.True(File.Exists(dataFile));

            // A different culture deletes the principal's data files.
            cache.VerifyCacheLanguageSettings("de-DE");
            Assert.False(File.Exists(dataFile));
        }

        [Fact]
        public void StartWithClientCredentialsWritesTheChecksumsOfTheUsersPermissions()
        {
            // Start with Tester's credentials writes SecurityProfileChecksums.dat into his folder.
            // The three expected lines follow from the seeded names and denials, so changing the
            // seed changes them.
            Start();

            // Adler-32 of Name + LocalizedName + "-" (denied) for technicians, departments and locations
            Assert.Equal(new[] { "818546190", "1433667480", "453379174" }, File.ReadAllLines(TestDatabase.CacheFile("tester", "SecurityProfileChecksums.dat")));
        }

        [Fact]
        public void ObserverSeesEachCallAndTheLifecycleWorks()
        {
            CacheLocal cache = Start();
            RecordingObserver observer = new RecordingObserver();
            // The observer is set after Start, so only the calls made below are recorded.
            cache.Observer = observer;
            int totalEntityCount;

            // OnRegister, OnRelease and OnReinit add nothing to the list, as the expected sequence
            // shows. The GetEntities overloads are told apart by their parameter counts: 1, 2, 3,
            // 5 and 6.
            cache.OnRegister();
            cache.GetEntities(CachedEntityType.DepartmentInfoEntityType);
            cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester);
            cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester, Search("Name", "Sales"));
            cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester, 2, 1, out totalEntityCount);
            cache.GetEntities(CachedEntityType.DepartmentInfoEntityType, Tester, 2, 1, Search("Name", "Sales"), out totalEntityCount);
            cache.SetRefreshCacheFlag(CachedEntityType.AssetTypeEntityType, false);
            cache.VerifyCacheLanguageSettings("fr-FR");
            cache.OnRelease();
            cache.OnReinit(Tester);

            Assert.Equal(new[] { "PreGetEntities1", "PostGetEntities1", "PreGetEntities2", "PostGetEntities2", "PreGetEntities3", "PostGetEntities3",
                                 "PreGetEntities5", "PostGetEntities5", "PreGetEntities6", "PostGetEntities6", "PreSetRefreshCacheFlag", "PostSetRefreshCacheFlag",
                                 "PreVerifyCacheLanguageSettings", "PostVerifyCacheLanguageSettings" }, observer.Calls);

            // Read after OnRelease and OnReinit, so the instance still reports itself as a local
            // Cache component.
            InstanceInformation information = cache.GetInstanceInformation();
            Assert.Equal("Cache", information.ComponentName);
            Assert.Equal(Cache.ConfigurationManager.DeploymentSpec.ImplementationClass, information.ImplementationClassName);
            Assert.Equal("Local", information.InstanceType);

            // Dispose clears the observer and makes this instance unusable, so the next read
            // throws CacheException.
            cache.Dispose();
            Assert.Null(cache.Observer);
            Assert.Throws<CacheException>(() => cache.GetEntities(CachedEntityType.DepartmentInfoEntityType));
        }
    }

    /// <summary>
    /// Cleanup() empties the process-wide cache for good, so this collection runs last.
    /// </summary>
    [Collection("Shutdown")]
    public class ShutdownTests
    {
        [Fact]
        public void CleanupEmptiesTheCache()
        {
            // Start initializes the shared cache again before Cleanup empties it;
            // ShutdownLastOrderer runs this collection last because the cache cannot be used
            // afterwards.
            CacheLocal cache = CacheLocalTests.Start();
            RecordingObserver observer = new RecordingObserver();
            cache.Observer = observer;

            // Cleanup reaches the observer as a Pre/Post pair and nothing else, and the read after
            // it throws CacheException.
            cache.Cleanup();

            Assert.Equal(new[] { "PreCleanup", "PostCleanup" }, observer.Calls);
            Assert.Throws<CacheException>(() => cache.GetEntities(CachedEntityType.DepartmentInfoEntityType));
        }
    }
}
