using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using BrariVan.Core.DataAccess.Inventory;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;

using BrariVan.Business.Cache;

using BrariVan.Core.BOM;
using BrariVan.Core.BOM.Administration;
using BrariVan.Core.Credential;
using BrariVan.Core.Localization;
using BrariVan.Core.Security;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Encryption;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    /// <summary>
	/// <para>Definition of the BrariVan Cache component implementation class.  This component is responsible for
	/// dealing with all centralized data caching in the client application.  It is designed to support the definition
    /// of different data entities, which can then be cached and refreshed at varying time intervals and/or retrieved 
    /// and used as needed.  The consumer of the Cache need only ask the Cache for the data entity in which it is
    /// interested.  <b>NOTE:</b> it is the responsibility of the client application to see to it that ALL data entities
    /// that it needs are defined and configured in the system configuration XML file in advance of their use when the Cache
    /// related System Configuration Components are initialized.
    /// </para></summary>
    /// <remarks>
    /// <para>Be extremely careful with using the Caching System for persisting entities that you would potentially want to save
    /// back to the database!  Make sure that cached entities can't be saved back by older versions of the client which aren't schema
    /// aware of updated entity data, otherwise the persist will blow-away data.
    /// </para></remarks>
	/// <seealso cref="BrariVan.Business.Cache.Cache">Cache</seealso>
    internal sealed class BasicCacheImpl : BrariVan.Business.Cache.Cache, IComponentImpl, IFrameworkComponent
    {
        #region Constants

        /// <summary>
        /// Both files live in the cache's data folder and persist between runs. The language file
        /// holds only the bare culture name, and the checksum file holds three integer lines.
        /// </summary>
        private const string SecurityProfileChecksumFileName = "SecurityProfileChecksums.dat";
        private const string LanguageSettingFileName = "LanguageSetting.dat";

        /// <summary>
        /// These markers record whether each secured item is denied in the strings that feed the
        /// security profile checksums. Flipping one permission therefore changes the checksum even
        /// when no names change.
        /// </summary>
        private const string SecurityProfileRemovedAccess = "-";
        private const string SecurityProfileUpdatedAccess = "+";

        #endregion Constants

        #region Class Data

        /// <summary>
        /// This field is static, so every instance of this class shares one EntityCache. It is
        /// built from the credentials of whichever instance first reads EntityDataCache, so always
        /// go through that property.
        /// </summary>
        private static EntityCache _entityDataCache;
        private static object EntityDataCacheLock = new object();

        private SecurityCredentials _credentials;
        private bool _isInitialized;
        private InstanceCreationStrategyType _creationStrategyType;
		private AbstractCacheObserver _observer;

        private SecurityCredentials _generatedComponentCredentials;

        /// <summary>
        /// Holds per-thread credentials keyed by thread id. An entry stays until
        /// RemoveClientCredentialsFromContext runs on the same thread.
        /// </summary>
        private Dictionary<int, SecurityCredentials> ThreadingContextMap = new Dictionary<int, SecurityCredentials>();
		private object ContextMapLock = new object();

        #endregion Class Data

        #region Public Methods

        /// <summary>
        /// Builds the shared cache lazily on first use and runs the start-up checks once. The
        /// static lock keeps two threads from both building it.
        /// </summary>
        private EntityCache EntityDataCache
        {
            get
            {
                lock (EntityDataCacheLock)
                {
                    if (_entityDataCache == null)
                    {
                        //instantiate the entity data caching handler and 
                        //start the task of writing specified entities to cache
                        _entityDataCache =
                            new EntityCache(_credentials,
                                            ConfigurationManager.General.DataRefreshRateInMinutes,
                                            ConfigurationManager.General.DataSynchronizationRateInMinutes,
                                            ConfigurationManager.General.EnableDataSynchronization,
                                            ConfigurationManager.General.MinimumCountToApplySynchronizationThreshhold,
                                            ConfigurationManager.General.PercentSynchronizationThreshhold);

                        // _entityDataCache is assigned before these checks because the checks read
                        // EntityDataCache again. The lock is re-entrant on the same thread and the
                        // field is no longer null, so they get the new cache instead of recursing.
                        if (ConfigurationManager.General.EnableDataSynchronization)
                        {
                            //If this is a client acting in standalone mode, look for updates to the security
                            //profile, and remove these entities from the cache if changes occur
                            if (_credentials is ClientCredentials)
                            {
                                // Client credentials trigger only the security profile check, and
                                // component credentials only the language check. Any other
                                // credential type gets neither.
                                VerifyUserSecurityPolicyChanges(_credentials);
                            }

                            //If this is a service instance, verify that the language is the same that's being served
                            //from the cache
                            if (_credentials is ComponentCredentials)
                            {
                                VerifyCacheLanguageSettings(Localization.GetDefaultLocalizer().CultureInfo.Name);
                            }
                        }
                    }
                }

                return _entityDataCache;
            }
        }

        /// <summary>
        /// Retrieves all entities of a specified type from the cache and returns them as a collection.
        /// </summary>
        /// <param name="entityType"></param>
        /// <returns></returns>
        public override IBOMCollection GetEntities(
            CachedEntityType entityType)
        {
            // No credentials are given, so no security filtering is applied and secured entity
            // types come back with every entry.
            return EntityDataCache.GetEntities(entityType);
        }


        /// <summary>
        /// Retrieves all entities of a specified type from the cache and returns them as a collection.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="securityCredentials"></param>
        /// <returns></returns>
        public override IBOMCollection GetEntities(
            CachedEntityType entityType,
            SecurityCredentials securityCredentials)
        {
            return GetEntities(entityType, securityCredentials, null);
        }

        /// <summary>
        /// Retrieves all entities of a specified type from the cache and returns them as a collection.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="securityCredentials"></param>
        /// <param name="searchParameters"></param>
        /// <returns></returns>
        public override IBOMCollection GetEntities(
            CachedEntityType entityType,
            SecurityCredentials securityCredentials,
            FilterParameterCollection searchParameters)
        {
            IBOMCollection entityCollection = EntityDataCache.GetEntities(entityType);

            // Security filtering runs before the search filter, so search parameters only ever see
            // entries the credentials allow.
            if (ShouldFilterEntitiesBySecurityCredentials(entityType))
            {
                entityCollection = FilterBySecurityCredentials(entityType, entityCollection, securityCredentials);
            }

            // Apply the search parameters
            if (searchParameters != null && searchParameters.Count > 0)
            {
                entityCollection = entityCollection.Filter(searchParameters);
            }

            return entityCollection;
        }

        /// <summary>
        /// Retrieves all entities of a specified type from the cache and returns them as a collection,
        /// applying paging based on the specified parameters.  The returned collection will represent
        /// the paged set, and the totalEntityCount will reflect the total count for the requested entity
        /// type given the SecurityCredentials.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="securityCredentials"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <param name="totalEntityCount"></param>
        /// <returns></returns>
        public override IBOMCollection GetEntities(
            CachedEntityType entityType,
            SecurityCredentials securityCredentials,
            int pageSize,
            int pageNumber,
            out int totalEntityCount)
        {
            return GetEntities(entityType, securityCredentials, pageSize, pageNumber, null, out totalEntityCount);
        }

        /// <summary>
        /// Retrieves all entities of a specified type from the cache and returns them as a collection,
        /// applying paging based on the specified parameters.  The returned collection will represent
        /// the paged set, and the totalEntityCount will reflect the total count for the requested entity
        /// type given the SecurityCredentials.
        /// </summary>
        /// <param name="entityType"></param>
        /// <param name="securityCredentials"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumber"></param>
        /// <param name="searchParameters"></param>
        /// <param name="totalEntityCount"></param>
        /// <returns></returns>
        public override IBOMCollection GetEntities(
            CachedEntityType entityType,
            SecurityCredentials securityCredentials,
            int pageSize,
            int pageNumber,
            FilterParameterCollection searchParameters,
            out int totalEntityCount)
        {
            IBOMCollection entityCollection = EntityDataCache.GetEntities(entityType);

            if (ShouldFilterEntitiesBySecurityCredentials(entityType))
            {
                entityCollection = FilterBySecurityCredentials(entityType, entityCollection, securityCredentials);
            }

            // Both filters run before counting, so totalEntityCount covers only the entries this
            // caller may see, across all pages.
            if (searchParameters != null && searchParameters.Count > 0)
            {
                entityCollection = entityCollection.Filter(searchParameters);
            }

            // Number of items including those beyond one page of entities
            totalEntityCount = entityCollection.Count;

            // Return a subset of an entity collection containing a page of entities
            return entityCollection.GetPage(pageSize, pageNumber);
        }

        public override void SetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue)
        {
            // The flag is set on the shared cache, so it applies to every instance, not just this
            // one.
            EntityDataCache.SetEntityRefreshFlag(entityType, refreshFlagValue);
        }

        /// <summary>
        /// Performs a cleanup of internal data structures.
        /// </summary>
        public override void Cleanup()
        {
            // This disposes the static cache shared by all instances of this class.
            EntityDataCache.Dispose();
        }

        /// <summary>
        /// Wipes every cached data file when the stored culture differs from cultureName or no
        /// language file exists yet. This keeps entities loaded under one language from being
        /// served under another. The comparison is ordinal and case-sensitive.
        /// </summary>
        public override void VerifyCacheLanguageSettings(string cultureName)
        {
            string languageSettingFile = Path.Combine(EntityDataCache.DataCacheFolderPath, LanguageSettingFileName);

            if (File.Exists(languageSettingFile))
            {
                string languageSetting = File.ReadAllText(languageSettingFile, Encoding.UTF8);

                if (languageSetting.Equals(cultureName))
                {
                    return;
                }
            }

            // The file is written before the data files are removed, so the next call with the
            // same culture returns early.
            File.WriteAllText(languageSettingFile, cultureName, Encoding.UTF8);

            EntityDataCache.RemoveAllCachedDataFiles();
        }

        /// <summary>
        /// Initialize the component with any initialization data that
        /// needs to be applied on a per-instance basis.
        /// </summary>
        /// <param name="initData"></param>
        public override void OnInit(object initData)
        {
            // Repeat calls are ignored. OnReinit clears this flag so that new initData can take
            // effect.
            if (_isInitialized)
            {
                return;
            }

            // Pick-up any data that was passed-in from BrariVanContext as
            // an 'initData' parameter.  This is so that credentials can be
            // provided to the component when instantiated remotely.
            SecurityCredentials passedCredentials = initData as SecurityCredentials;
            // Anything that is not SecurityCredentials, including null, falls back to credentials
            // generated for this component.
            if (passedCredentials == null)
            {
                // No credentials were passed to the component
                // automatically generate some to use so that the
                // Cache component can still authenticate properly
                _credentials = GetComponentCredentials();
            }
            else
            {
                _credentials = passedCredentials;
            }

            _isInitialized = true;
        }

        /// <summary>
        /// Nothing to do for now.
        /// </summary>
        public override void OnRegister()
        {
        }

        public override void OnDispose()
        {
        }

        public override void OnRelease()
        {
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This must stay in step with ShouldFilterEntitiesBySecurityCredentials. Any other type is
        /// logged and returned unfiltered.
        /// </summary>
        private IBOMCollection FilterBySecurityCredentials(CachedEntityType entityType,
                                                           IBOMCollection entities,
                                                           SecurityCredentials credentials)
        {

            if (entityType == CachedEntityType.DepartmentInfoEntityType)
            {
                return FilterDepartmentInfos(entities, credentials);
            }
            else if (entityType == CachedEntityType.LocationInfoEntityType)
            {
                return FilterLocationInfos(entities, credentials);
            }
            else if (entityType == CachedEntityType.TechnicianInfoEntityType)
            {
                return FilterTechnicianInfos(entities, credentials);
            }

            // We shouldn't be calling this method for non-secured entity types
            Log.Error("ERROR!  Non-secured Entity Type passed to the Filter method: {0}", entityType);
            return entities;
        }

        /// <summary>
        /// Keeps a department unless some role held by the credentials denies it; a deny in any one
        /// role wins over the other roles. Matching compares the lowercased department name with
        /// the exact LocalizedName of the denied item, so "Sales" is dropped when a denied item's
        /// LocalizedName is "sales". Departments with a null name are never returned. On any
        /// failure, including a cast error when entities is not a DepartmentInfoCollection, the
        /// error is logged and whatever was kept so far is returned, which may be empty.
        /// </summary>
        private DepartmentInfoCollection FilterDepartmentInfos(IBOMCollection entities, SecurityCredentials credentials)
        {
            DepartmentInfoCollection retVal = new DepartmentInfoCollection();

            // First, get a set of the names of all inaccessible DepartmentInfo entities
            List<string> deniedDepartmentInfoNames = new List<string>();

            try
            {
                using (Security security = SecurityFactory.GetInstance())
                {
                    SecurityRoleDictionary roleCollection = security.GetRolesForCredentials(credentials);

                    foreach (SecurityRole role in roleCollection.Values)
                    {
                        SecurableDataPermissionDictionary permissions = role.DataPermissions;

                        foreach (SecurableData data in permissions.Keys)
                        {
                            SecurableDataPermission permission = permissions[data];

                            if (data.Field == SecureDataField.DepartmentInfoEntity &&
                                permission == SecurableDataPermission.Deny)
                            {
                                deniedDepartmentInfoNames.Add(data.LocalizedName);
                            }
                        }
                    }

                    DepartmentInfoCollection departments = (DepartmentInfoCollection)entities;
                    foreach (DepartmentInfo department in departments)
                    {
                        // Add the element to the result collection only if the name was not flagged as denied through
                        // a security credentials check
                        if (department.Name != null && !deniedDepartmentInfoNames.Contains(department.Name.ToLower()))
                        {
                            retVal.Add(department);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("ERROR filtering DepartmentInfo instances via credentials: {0}", exception);
            }

            return retVal;
        }

        /// <summary>
        /// Follows the same rules as FilterDepartmentInfos, applied to locations and
        /// LocationInfoEntity permissions.
        /// </summary>
        private LocationInfoCollection FilterLocationInfos(IBOMCollection entities, SecurityCredentials credentials)
        {
            LocationInfoCollection retVal = new LocationInfoCollection();

            // First, get a set of the names of all inaccessible LocationInfo entities
            List<string> deniedLocationInfoNames = new List<string>();

            try
            {
                using (Security security = SecurityFactory.GetInstance())
                {
                    SecurityRoleDictionary roleCollection = security.GetRolesForCredentials(credentials);

                    foreach (SecurityRole role in roleCollection.Values)
                    {
                        SecurableDataPermissionDictionary permissions = role.DataPermissions;

                        foreach (SecurableData data in permissions.Keys)
                        {
                            SecurableDataPermission permission = permissions[data];

                            if (data.Field == SecureDataField.LocationInfoEntity &&
                                permission == SecurableDataPermission.Deny)
                            {
                                deniedLocationInfoNames.Add(data.LocalizedName);
                            }
                        }
                    }

                    LocationInfoCollection locations = (LocationInfoCollection)entities;
                    foreach (LocationInfo location in locations)
                    {
                        // Add the element to the result collection only if the name was not flagged as denied through
                        // a security credentials check
                        if (location.Name != null && !deniedLocationInfoNames.Contains(location.Name.ToLower()))
                        {
                            retVal.Add(location);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("ERROR filtering LocationInfo instances via credentials: {0}", exception);
            }

            return retVal;
        }

        /// <summary>
        /// Follows the same rules as FilterDepartmentInfos, applied to technicians and
        /// TechnicianInfoEntity permissions.
        /// </summary>
        private TechnicianInfoCollection FilterTechnicianInfos(IBOMCollection entities, SecurityCredentials credentials)
        {
            TechnicianInfoCollection retVal = new TechnicianInfoCollection();

            // First, get a set of the names of all inaccessible TechnicianInfo entities
            List<string> deniedTechnicianInfoNames = new List<string>();

            try
            {
                using (Security security = SecurityFactory.GetInstance())
                {
                    SecurityRoleDictionary roleCollection = security.GetRolesForCredentials(credentials);

                    foreach (SecurityRole role in roleCollection.Values)
                    {
                        SecurableDataPermissionDictionary permissions = role.DataPermissions;

                        foreach (SecurableData data in permissions.Keys)
                        {
                            SecurableDataPermission permission = permissions[data];

                            if (data.Field == SecureDataField.TechnicianInfoEntity &&
                                permission == SecurableDataPermission.Deny)
                            {
                                deniedTechnicianInfoNames.Add(data.LocalizedName);
                            }
                        }
                    }

                    TechnicianInfoCollection technicians = (TechnicianInfoCollection)entities;
                    foreach (TechnicianInfo technician in technicians)
                    {
                        // Add the element to the result collection only if the name was not flagged as denied through
                        // a security credentials check
                        if (technician.Name != null && !deniedTechnicianInfoNames.Contains(technician.Name.ToLower()))
                        {
                            retVal.Add(technician);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Error("ERROR filtering TechnicianInfo instances via credentials: {0}", exception);
            }

            return retVal;
        }


        /// <summary>
        /// Adding a type here also needs a branch in FilterBySecurityCredentials. For its cache to
        /// be dropped when policy changes, it also needs handling in
        /// VerifyUserSecurityPolicyChanges and RemoveSecurityBasedCachedEntities.
        /// </summary>
        private bool ShouldFilterEntitiesBySecurityCredentials(CachedEntityType entityType)
        {
            if (entityType == CachedEntityType.DepartmentInfoEntityType ||
                entityType == CachedEntityType.LocationInfoEntityType ||
                entityType == CachedEntityType.TechnicianInfoEntityType)
            {
                // Here is where we can put any entities that will need security credential based filtering
                return true;
            }

            // Default answer is to not attempt filtering via SecurityCredentials
            return false;
        }

        /// <summary>
        /// Detects changes since the last run to the current user's secured technician, department
        /// and location items, and drops only the cached types whose checksum changed. Each
        /// checksum covers the Name, LocalizedName and marker of every item of that field, in
        /// enumeration order. For example, an item with Name "Ann" and LocalizedName "ann" that is
        /// denied contributes "Annann-". The same items enumerated in a different order also count
        /// as a change.
        /// </summary>
        private void VerifyUserSecurityPolicyChanges(SecurityCredentials credentials)
        {
            string securityProfileChecksumFile = Path.Combine(EntityDataCache.DataCacheFolderPath, SecurityProfileChecksumFileName);

            //Generate checksum values for current security policies
            StringBuilder userNames = new StringBuilder();
            StringBuilder deptNames = new StringBuilder();
            StringBuilder locationNames = new StringBuilder();

            try
            {
                using (Security security = SecurityFactory.GetInstance())
                {
                    SecurityRoleDictionary roleCollection = security.GetRolesForCredentials(credentials);

                    foreach (SecurityRole role in roleCollection.Values)
                    {
                        SecurableDataPermissionDictionary permissions = role.DataPermissions;

                        foreach (SecurableData data in permissions.Keys)
                        {
                            // Any permission other than Deny is recorded with the updated-access
                            // marker.
                            string access = SecurityProfileUpdatedAccess;

                            SecurableDataPermission permission = permissions[data];

                            if (permission == SecurableDataPermission.Deny)
                            {
                                access = SecurityProfileRemovedAccess;
                            }

                            // User name, Department name and Location name changes are all we really care about....
                            if (data.Field == SecureDataField.TechnicianInfoEntity)
                            {
                                userNames.Append(data.Name + data.LocalizedName + access);
                            }
                            else if (data.Field == SecureDataField.DepartmentInfoEntity)
                            {
                                deptNames.Append(data.Name + data.LocalizedName + access);
                            }
                            else if (data.Field == SecureDataField.LocationInfoEntity)
                            {
                                locationNames.Append(data.Name + data.LocalizedName + access);
                            }
                        }
                    }
                }


                bool wasSecurityPolicyChanged = false;

                //Generate check sum values for current security settings relevant to the caching entities...
                string userNamesString = userNames.ToString();
                string deptNamesString = deptNames.ToString();
                string locationNamesString = locationNames.ToString();

                int currentUserNamesCheckSum = ChecksumUtility.GetAdler32Value(userNamesString);
                int currentDeptNamesCheckSum = ChecksumUtility.GetAdler32Value(deptNamesString);
                int currentLocationNamesCheckSum = ChecksumUtility.GetAdler32Value(locationNamesString);


                // With no checksum file there is nothing to compare, so all three secured types
                // are dropped and the file is written.
                if (File.Exists(securityProfileChecksumFile))
                {
                    int cachedUserNamesCheckSum = 0;
                    int cachedDeptNamesCheckSum = 0;
                    int cachedLocationNamesCheckSum = 0;

                    //Load the last known set of checksum values from the file
                    using (StreamReader sr = new StreamReader(File.OpenRead(securityProfileChecksumFile)))
                    {
                        // The read order of user, department, location must match the write order
                        // below. A missing or non-numeric line throws and lands in the catch,
                        // which resets everything.
                        cachedUserNamesCheckSum = int.Parse(sr.ReadLine());
                        cachedDeptNamesCheckSum = int.Parse(sr.ReadLine());
                        cachedLocationNamesCheckSum = int.Parse(sr.ReadLine());
                    }

                    //Compare the checksums calculated from the current user's security profile...
                    //If any changes are detected, get ride of the cached data...
                    if (currentUserNamesCheckSum != cachedUserNamesCheckSum)
                    {
                        EntityDataCache.RemoveEntitiesFromCache(CachedEntityType.TechnicianInfoEntityType.CacheKey);
                        wasSecurityPolicyChanged = true;
                    }

                    if (currentDeptNamesCheckSum != cachedDeptNamesCheckSum)
                    {
                        EntityDataCache.RemoveEntitiesFromCache(CachedEntityType.DepartmentInfoEntityType.CacheKey);
                        wasSecurityPolicyChanged = true;
                    }

                    if (currentLocationNamesCheckSum != cachedLocationNamesCheckSum)
                    {
                        EntityDataCache.RemoveEntitiesFromCache(CachedEntityType.LocationInfoEntityType.CacheKey);
                        wasSecurityPolicyChanged = true;
                    }
                }
                else
                {
                    RemoveSecurityBasedCachedEntities();

                    //We should write out the checksums file, because there are no entries to check against
                    wasSecurityPolicyChanged = true;
                }

                //Write out the new checksum values, if any values were detected to be updated...
                if (wasSecurityPolicyChanged)
                {
                    // FileMode.Create truncates the old file. All three current values are written
                    // even when only one changed.
                    using (StreamWriter sw = new StreamWriter(new FileStream(securityProfileChecksumFile, FileMode.Create, FileAccess.Write, FileShare.None)))
                    {
                        sw.WriteLine(currentUserNamesCheckSum);
                        sw.WriteLine(currentDeptNamesCheckSum);
                        sw.WriteLine(currentLocationNamesCheckSum);
                    }
                }
            }
            catch(Exception e)
            {
                // On any failure, including an unreadable checksum file, all secured types are
                // dropped and the file is deleted so the next start rebuilds it from scratch.
                Log.Error(e, "Could not verify security profile checksum values.");

                try
                {
                    RemoveSecurityBasedCachedEntities();

                    File.Delete(securityProfileChecksumFile);
                }
                catch(Exception deleteException)
                {
                    Log.Error(deleteException, "Could not delete security profile checksums file.");
                }
            }
        }

        private void RemoveSecurityBasedCachedEntities()
        {
            EntityDataCache.RemoveEntitiesFromCache(CachedEntityType.TechnicianInfoEntityType.CacheKey);
            EntityDataCache.RemoveEntitiesFromCache(CachedEntityType.DepartmentInfoEntityType.CacheKey);
            EntityDataCache.RemoveEntitiesFromCache(CachedEntityType.LocationInfoEntityType.CacheKey);
        }
        #endregion Private Methods

        #region IComponentImpl Members

        /// <summary>
        /// Get the Creation Strategy used for instances of this component.
        /// This affects how the Framework will handle returning models of this
        /// component.
        /// </summary>
        public InstanceCreationStrategyType CreationStrategyType
        {
            get { return _creationStrategyType; }
            internal set { _creationStrategyType = value; }
        }

        /// <summary>
        /// Re-initialize the component with any initialization data that
        /// needs to be applied on a per-instance basis.
        /// </summary>
        /// <param name="initData"></param>
        public override void OnReinit(object initData)
        {
            Log.InfoForce(ServiceLoggingCategory, "Reinitializing Cache Service...");

            // Clearing the flag lets OnInit take the new credentials. The shared cache that was
            // already built is not recreated here.
            _isInitialized = false;
            this.OnInit(initData);
        }

		/// <summary>
		/// The <see cref="BrariVan.Business.Cache.AbstractCacheObserver"/> that is actually observing the
		/// CachedEntityHandlerThread (primary thread of operation for client-side Cache).
		/// </summary>
		public override AbstractCacheObserver Observer 
		{
			get
			{
				return _observer;
			}
			set
			{
				_observer = value;
			}
		}
		
		/// <summary>
		/// This implementation has no endpoint, so assigned Host and Port values are discarded.
		/// </summary>
		public override string Host
		{
			get
			{
				return "N/A";
			}
			set
			{
			}
		}
		
        public override int Port
        {
			get
			{
				return -1;
			}
			set
			{	
			}
        }

        /// <summary>
        /// Authenticates at most once per instance once a result is stored, and returns the stored
        /// result after that.
        /// </summary>
        internal SecurityCredentials GetComponentCredentials()
        {
            if (_generatedComponentCredentials != null)
            {
                return _generatedComponentCredentials;
            }

            ComponentName name = CreateComponentName();
            
            using (Security security = SecurityFactory.GetInstance())
            {
                _generatedComponentCredentials = security.Authenticate(name);
            }

            return _generatedComponentCredentials;
        }

        internal SecurityCredentials GetClientCredentialsFromContext()
        {
			// Acquire a lock on our threads of execution so that none aliases the context map.
			lock (ContextMapLock)
			{
				// Entries are kept per thread id, so credentials set on one thread are invisible
				// to another. A thread with no entry gets CredentialsNotInContextException.
				int tid = SystemUtility.CurrentThreadId;

                if (ThreadingContextMap.ContainsKey(tid))
                {
                    return ThreadingContextMap[tid];
                }

                throw new CredentialsNotInContextException(CredentialsErrorCode.NoCredentialsInContext);
            }
        }

		internal void SetClientCredentialsInContext(SecurityCredentials credentials)
		{
			// Acquire a lock on our threads of execution so that none aliases the context map.
			lock (ContextMapLock)
			{
                int tid = SystemUtility.CurrentThreadId;

				if (ThreadingContextMap.ContainsKey(tid))
					ThreadingContextMap.Remove(tid);
			
				// Replaces any credentials already stored for this thread.
				ThreadingContextMap[tid] = credentials;
			}
		}

        internal void RemoveClientCredentialsFromContext()
        {
			// Acquire a lock on our threads of execution so that none aliases the context map.
			lock (ContextMapLock)
            {
                int tid = SystemUtility.CurrentThreadId;

                if (ThreadingContextMap.ContainsKey(tid))
                {
                    ThreadingContextMap.Remove(tid);
                }
            }
        }

        /// <summary>
        /// Create a ComponentName for used when authenticating this component to
        /// receive ClientCredentials.
        /// </summary>
        /// <returns></returns>
        private ComponentName CreateComponentName()
        {
            string componentName = "Cache";
            // The password is derived from the fixed component name by ComponentEncryption.
            string componentPassword = ComponentEncryption.CreateComponentPassword(componentName);
            ComponentName name = new ComponentName(componentName, componentPassword);

            return name;
        }

        #endregion
        /// <summary>
        /// Returns serialization information for the current instance.
        /// </summary>
        /// <returns></returns>
		public override InstanceInformation GetInstanceInformation()
        {
            return null;
        }

        #region IDisposable Members
        /// <summary>
        /// Dispose of resources that are present here before shutting down.
        /// Disposing of anything deeper within the Framework will rely on
        /// these methods to clean up properly.
        /// </summary>
        public override void Dispose()
        {
        }
        #endregion
    }
}
