/*
 * Holds per-principal business entity collections in memory and backs them with binary data files
 * and small version files on disk, reloading from the database when an entity is marked for
 * refresh or the database change log shows newer rows for its table. GetEntities is the single
 * read path: it first acts on pending timer flags under the central lock, then under the entity's
 * own lock tries memory, the disk file and finally the database, and it returns a clone passed
 * through localization. The two System.Timers timers only raise flags, so every database check
 * runs lazily inside the next GetEntities call. The version state is the last change-log id plus
 * each entity's table version and refresh flag. It is restored from disk in the constructor and
 * written back after each successful verification. Descriptors are grouped by primary table name,
 * so one changed table marks every entity built from it.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Core.Credential;
using BrariVan.Core.DataAccess;
using BrariVan.Core.BOM;
using BrariVan.Core.Configuration;
using BrariVan.Deployment.Common;



namespace BrariVan.Business.Cache.BasicCacheImpl
{
   public sealed partial class EntityCache
   {
      #region Instance Fields
      /// <summary>
      /// Central lock for acting on the timer flags in GetEntities and for clearing everything in
      /// Dispose; loads of single entities use each descriptor's own Lock instead, so different
      /// entities can load in parallel.
      /// </summary>
      private object _cacheLock = new object();
      /// <summary>
      /// Keyed by descriptor key. A missing key means the entity has not been loaded in this
      /// process or was removed, and GetEntities then tries the data file before the database.
      /// </summary>
      private ConcurrentDictionary<string, IBOMCollection> _cacheMap = new ConcurrentDictionary<string, IBOMCollection>();

      /// <summary>
      /// Used to open database sessions, to pass to the service factory method, and to name the
      /// per-principal cache folder.
      /// </summary>
      private SecurityCredentials _credentials;

      /// <summary>
      /// When false, the constructor sets every entity type to non-synchronizable, and
      /// SaveSynchronizationVersionState returns without writing.
      /// </summary>
      private bool _isSynchronizationEnabled = true;
      /// <summary>
      /// In minutes; zero or less leaves the refresh timer unset.
      /// </summary>
      private int _refreshTimerInterval;
      private int _synchronizationTimerInterval;
      /// <summary>
      /// Both flags start true, so the first GetEntities call marks non-synchronizable entities for
      /// refresh and, with synchronization on, verifies versions at once.
      /// </summary>
      private bool _dataRefreshTimerFlag = true;
      private bool _dataSynchronizationTimerFlag = true;
      /// <summary>
      /// These two thresholds are read by AreCountsWithinSynchronizationThreshholds; a negative
      /// value in either turns the check off.
      /// </summary>
      private int _minimumCountToApplySynchronizationThreshhold;
      private int _percentSynchronizationThreshhold;
      private System.Timers.Timer _cacheRefreshTimer;
      private System.Timers.Timer _cacheSynchronizationTimer;
      #endregion Instance Fields

      #region Constants
      /// <summary>
      /// Signature used to find the static GetInstance(SecurityCredentials) method on a
      /// descriptor's ServiceFactoryType.
      /// </summary>
      private static Type[] ServiceFactoryArgumentType = { typeof(SecurityCredentials) };
      private const string ServiceFactoryMethodName = "GetInstance";
      /// <summary>
      /// Seconds; clone and sort times are logged only above this value.
      /// </summary>
      private const double TimingLoggingThreshhold = 2.0;

      // File cache
      private const string FileDataCacheFolderName = "EntityCache";
      /// <summary>
      /// Name of the file that holds the last change-log id checked, stored as MaxDBVersion.dat in
      /// the cache folder.
      /// </summary>
      private const string CacheVersionFileName = "MaxDBVersion";
      /// <summary>
      /// For an entity key K, the data file is K.dat and the version file is KVersion.dat.
      /// </summary>
      private const string EntityVersionFileNameSuffix = "Version";
      private const string DataCacheFileExtension = ".dat";
      private const string PrincipalNameSeparator = ".";
      /// <summary>
      /// Version files hold "version:refreshFlag" and a newline, e.g. "42:False".
      /// </summary>
      private const string FileVersionSeparator = ":";
      /// <summary>
      /// Each read or write is tried up to 5 times with a 500 ms wait after each IOException, so a
      /// locked file costs about 2.5 seconds before the failure is logged.
      /// </summary>
      private const int FileIORetryCount = 5;
      private const int FileLockWaitMilliseconds = 500;
      /// <summary>
      /// Static, so restoring and saving the version state are serialized across all EntityCache
      /// instances in the process.
      /// </summary>
      private static Object DataCacheFileVersionAccessLock = new Object();

      // Change log
      private const string EntityDeletedIndicator = "D";
      private const string EntityInsertedIndicator = "I";
      private const string EntityUpdatedIndicator = "U";
      #endregion Constants


      private object CacheLock
      {
         get { return _cacheLock; }
      }

      private ConcurrentDictionary<string, IBOMCollection> CacheMap
      {
         get { return _cacheMap; }
      }

      private SecurityCredentials Credentials
      {
         get { return _credentials; }
         set { _credentials = value; }
      }

      private int RefreshTimerInterval
      {
         get { return _refreshTimerInterval; }
         set { _refreshTimerInterval = value; }
      }

      /// <summary>
      /// Read on each call by GetEntities, GetEntitiesFromDatabase and
      /// SaveSynchronizationVersionState, so a later change affects those checks but not the
      /// non-synchronizable settings applied in the constructor.
      /// </summary>
      public bool IsSynchronizationEnabled
      {
         get { return _isSynchronizationEnabled; }
         set { _isSynchronizationEnabled = value; }
      }

      private int SynchronizationTimerInterval
      {
         get { return _synchronizationTimerInterval; }
         set { _synchronizationTimerInterval = value; }
      }

      private bool DataRefreshTimerFlag
      {
         get { return _dataRefreshTimerFlag; }
         set { _dataRefreshTimerFlag = value; }
      }

      private bool DataSynchronizationTimerFlag
      {
         get { return _dataSynchronizationTimerFlag; }
         set { _dataSynchronizationTimerFlag = value; }
      }

      private int MinimumCountToApplySynchronizationThreshhold
      {
         get { return _minimumCountToApplySynchronizationThreshhold; }
         set { _minimumCountToApplySynchronizationThreshhold = value; }
      }

      private int PercentSynchronizationThreshhold
      {
         get { return _percentSynchronizationThreshhold; }
         set { _percentSynchronizationThreshhold = value; }
      }

      #region Constructors
      /// <summary>
      /// Intervals are in minutes. The order of steps matters: descriptors must exist before the
      /// version state is restored or files are removed, because both walk CachedEntityDescriptors,
      /// and the timers start last.
      /// </summary>
      public EntityCache(SecurityCredentials credentials, int refreshTimerInterval, int synchronizationTimerInterval, bool enableSynchronization, int minimumCountToApplySynchronizationThreshhold, int percentSynchronizationThreshhold)
      {
         this.Credentials = credentials;
         this.RefreshTimerInterval = refreshTimerInterval;
         this.MinimumCountToApplySynchronizationThreshhold = minimumCountToApplySynchronizationThreshhold;
         this.PercentSynchronizationThreshhold = percentSynchronizationThreshhold;

         this.IsSynchronizationEnabled = enableSynchronization;

         // Must run first: RestoreSynchronizationVersionState and RemoveAllCachedDataFiles both
         // iterate the descriptors it creates.
         this.SetUpEntitiesDescriptorsMap(enableSynchronization);

         if (this.IsSynchronizationEnabled)
         {
            // Assigned only here, so with synchronization off the interval stays 0 and
            // SetUpCacheTimers creates no synchronization timer.
            this.SynchronizationTimerInterval = synchronizationTimerInterval;

            // Loads the last change-log id and each synchronizable entity's version and refresh
            // flag from disk, so a restart can reuse data files that are still valid.
            this.RestoreSynchronizationVersionState();

            Log.Timing("Data synchronization is enabled with minimum count={0}, percent threshhold={1}%", this.MinimumCountToApplySynchronizationThreshhold, this.PercentSynchronizationThreshhold);
         }
         else
         {
            // With synchronization off, any files left from an earlier run are deleted so that
            // stale versions cannot be read later.
            this.RemoveAllCachedDataFiles();

            Log.WarnForce("Data synchronization is disabled!");
         }


         this.SetUpCacheTimers();
      }
      #endregion Constructors


      #region CachedEntities Retrieval/Update Methods
      /// <summary>
      /// Returns null for a null type, or when the database load fails. Otherwise it returns a
      /// clone of the cached collection, localized when enabled, so callers never hold the instance
      /// kept in CacheMap.
      /// </summary>
      public IBOMCollection GetEntities(CachedEntityType entityType)
      {
         if (entityType == null)
         {
            // Return if the entity parameter is not specified
            return null;
         }


         Stopwatch stopwatch = Stopwatch.Instance;
         IBOMCollection entities = null;

         // Retrieve the cached entity type
         string entityKey = entityType.CacheKey;
         CachedEntityDescriptor entityDescriptor = this.CachedEntityDescriptors[entityKey];


         // Set refresh flags
         if (this.DataSynchronizationTimerFlag || this.DataRefreshTimerFlag)
         {
            lock (this.CacheLock)
            {
               if (this.DataRefreshTimerFlag)
               {
                  // Non-synchronizable entities are simply reloaded after every refresh interval,
                  // since they have no change-log version to compare.
                  this.MarkNonSynchronizableEntitiesForRefresh();

                  this.DataRefreshTimerFlag = false;
               }

               if (this.IsSynchronizationEnabled && this.DataSynchronizationTimerFlag)
               {
                  // Runs before the entity load below, so any refresh marks it sets apply to this
                  // same call.
                  this.VerifySynchronizationVersionState();

                  this.DataSynchronizationTimerFlag = false;
               }
            }
         }

         // Synchronize the cached entities retrieval loads
         lock (entityDescriptor.Lock)
         {
            bool wasDataLoadedFromDisk = false;

            // For non-synchronizable entities, a refresh mark forces a database load; otherwise
            // memory is used, with the data file read only on first access.
            if (!entityDescriptor.IsSynchronizable)
            {
               // This is not a synchronizable entity

               if (entityDescriptor.IsMarkedForRefresh)
               {
                  entities = null;
               }
               else
               {
                  // The file is read only when memory has no copy, so a loaded collection is never
                  // replaced by the older disk version.
                  if ((!this.CacheMap.ContainsKey(entityKey)) && this.IsDataFileOnDisk(entityKey))
                  {
                     // Initial load from disk
                     wasDataLoadedFromDisk = this.LoadEntityCachedDataFile(entityDescriptor);
                  }

                  entities = this.GetEntitiesFromCache(entityDescriptor, wasDataLoadedFromDisk);
               }
            }
            else
            {
               // This is a synchronizable entity

               List<CachedEntityDescriptor> entityDescriptors = this.GetDescriptorsForTableName(entityDescriptor.PrimaryTableName);

               if (entityDescriptors != null)
               {
                  foreach (CachedEntityDescriptor descriptor in entityDescriptors)
                  {
                     string descriptorKey = descriptor.Key;

                     if ((!this.CacheMap.ContainsKey(descriptorKey)) && this.IsDataFileOnDisk(descriptorKey))
                     {
                        // Initial load from disk
                        wasDataLoadedFromDisk = this.LoadEntityCachedDataFile(descriptor);
                     }

                     if (descriptor.Key == entityDescriptor.Key)
                     {
                        if (entityDescriptor.IsMarkedForRefresh)
                        {
                           entities = null;
                        }
                        else
                        {
                           entities = this.GetEntitiesFromCache(entityDescriptor, wasDataLoadedFromDisk);
                        }
                     }
                  }
               }
            }

            // Null here means the entity is marked for refresh, has no copy in memory or on disk,
            // or its file could not be read.
            if (entities == null)
            {
               // Retrieve entities from database (this also puts them in the cache)
               entities = this.GetEntitiesFromDatabase(entityDescriptor);
            }
         }

         // Clone entities if necessary
         if (entities != null && entities is IClonableCollection)
         {
            // Clone entities before returning (prevents stale data, locks, and/or concurrent modifications)
            stopwatch.Start();

            entities = (IBOMCollection)((IClonableCollection)entities).Clone(true);

            // The clone time is logged only when it exceeds TimingLoggingThreshhold seconds.
            if (Log.IsTimingLoggingEnabled && stopwatch.Stop().ElapsedSeconds(true) > TimingLoggingThreshhold)
            {
               Log.Timing(stopwatch, "Cloned {0} : {1}", ((IList)entities).Count, entityDescriptor.Key);
            }
         }


         // Localize entities if necessary
         IBOMCollection localizedEntities = this.Localize(entities, entityType);

         return localizedEntities;
      }


      /// <summary>
      /// Returns the collection unchanged unless the deployment setting is on and a localizer
      /// exists for the entity type.
      /// </summary>
      private IBOMCollection Localize(IBOMCollection collection, CachedEntityType entityType)
      {
         if (DeploymentValues.IsBrariVanWebClientDataCacheDirectoryEnabled)
         {
            CachedEntityLocalizer localizer = CachedEntityLocalizerFactory.GetCachedEntityLocalizer(entityType);

            if (localizer != null)
            {
               collection = localizer.LocalizeCollection(collection);
            }
         }

         return collection;
      }


      /// <summary>
      /// Returns the collection in CacheMap, or null when the key is absent. Entering the
      /// descriptor lock again is allowed because the caller already holds it on this thread. The
      /// memory-read log is skipped after a disk load, since LoadEntityCachedDataFile has already
      /// logged a disk read.
      /// </summary>
      private IBOMCollection GetEntitiesFromCache(CachedEntityDescriptor entityDescriptor, bool wasDataLoadedFromDisk)
      {
         Stopwatch stopwatch = Stopwatch.Instance;
         IBOMCollection entities = null;
         string entityKey = entityDescriptor.Key;


         // Synchronize the cached entities retrieval loads
         lock (entityDescriptor.Lock)
         {
            if (this.CacheMap.ContainsKey(entityKey))
            {
               entities = this.CacheMap[entityKey];
            }


            // Report read performance
            if (entities != null && !wasDataLoadedFromDisk)
            {
               IList list = (IList)entities;

               Log.Timing(stopwatch.Stop(), "Memory-read {0} : {1}", list.Count, entityDescriptor.Key);
            }
         }

         return entities;
      }


      /// <summary>
      /// Returns true when the file deserialized and the collection was placed in CacheMap; on
      /// false nothing is cached, so GetEntitiesFromCache yields null and the database is used.
      /// </summary>
      private bool LoadEntityCachedDataFile(CachedEntityDescriptor entityDescriptor)
      {
         Stopwatch stopwatch = Stopwatch.Instance;

         // Load collection from disk
         IBOMCollection entities = this.ReadEntityDataFile(entityDescriptor);

         if (entities != null)
         {
            // False: the data came from this file, so it is not written back, and the restored
            // IsMarkedForRefresh flag is kept.
            this.AddEntitiesToCache(entityDescriptor, entities, false);

            // Report read performance
            IList list = (IList)entities;

            Log.Timing(stopwatch.Stop(), "Disk-read {0} : {1}", list.Count, entityDescriptor.Key);

            return true;
         }
         else
         {
            Log.Error("Could not read entity data cached file: {0}", this.GetDataFilePath(entityDescriptor.Key));
            return false;
         }
      }


      /// <summary>
      /// Opens a session, evicts provider caches for the entity type, and tries an incremental sync
      /// when a copy is already in memory, falling back to a full load. TargetInvocationException
      /// reaches the caller; any other failure is logged and null is returned. The session is
      /// closed in finally.
      /// </summary>
      private IBOMCollection GetEntitiesFromDatabase(CachedEntityDescriptor entityDescriptor)
      {
         // Read the full set of data from the database
         IBOMCollection entities = null;
         string entityKey = entityDescriptor.Key;


         // Synchronize the cached entities retrieval loads
         lock (entityDescriptor.Lock)
         {
            DBSession dbSession = DBSession.OpenNew(this.Credentials);

            try
            {
               // The using statement reassigns dbSession to the connected session, so finally
               // closes that session.
               using (dbSession = dbSession.Connect())
               {
                  // Evict the corresponding data from all .NET cache data providers to force refresh of stale data
                  DBSession.EvictFromProviderCache(entityDescriptor.CachedEntityType.EntityType);

                  // An incremental sync needs an in-memory copy to update; a null result from it
                  // falls through to the full load below.
                  if (this.IsSynchronizationEnabled && entityDescriptor.IsSynchronizable && this.CacheMap.ContainsKey(entityKey))
                  {
                     // Synchronize this entity against data present in database
                     entities = this.SyncronizeCachedEntityCollection(dbSession, entityDescriptor);
                  }

                  if (entities == null)
                  {
                     // Full load of the entity collection from the database
                     entities = this.RetrieveFullEntityCollection(dbSession, entityDescriptor);
                  }
               }
            }
            catch (TargetInvocationException)
            {
               throw;
            }
            catch (Exception ex)
            {
               Log.Error(ex, "Could not retrieve from database entities of type: {0}", entityDescriptor.Key);
               entities = null;
            }
            finally
            {
               if (dbSession != null)
               {
                  dbSession.Close();
               }
            }
         }

         return entities;
      }


      /// <summary>
      /// Resolves the service object and method by reflection on first use and stores both on the
      /// descriptor for later calls. It then invokes the method with the session, detaches the
      /// results, stamps the version and caches the collection with persistence.
      /// </summary>
      private IBOMCollection RetrieveFullEntityCollection(DBSession dbSession, CachedEntityDescriptor entityDescriptor)
      {
         Stopwatch stopwatch = Stopwatch.Instance;

         // Read the full set of data from the database into memory
         IBOMCollection entities = null;

         object retrieverObject = entityDescriptor.RetrieverObject;
         MethodInfo retrieverMethod = entityDescriptor.RetrieverMethod;

         // Resolved once per descriptor; later full loads reuse the stored object and method.
         if (retrieverObject == null || retrieverMethod == null)
         {
            // Use reflection to call the corresponding BFacadeService method
            MethodInfo creatorMethod = entityDescriptor.ServiceFactoryType.GetMethod(EntityCache.ServiceFactoryMethodName, EntityCache.ServiceFactoryArgumentType);
            object[] objectValues = { this.Credentials };
            retrieverObject = creatorMethod.Invoke(null, objectValues);

            // Find the correct overloaded service method to call for the given table
            Type[] methodParameters = { dbSession.GetType() };   // DBSession
            // Needs a public instance method with the descriptor's ServiceMethodName that takes
            // exactly the session's runtime type.
            retrieverMethod = retrieverObject.GetType().GetMethod(entityDescriptor.ServiceMethodName, methodParameters);

            if (retrieverMethod == null)
            {
               throw new TargetInvocationException("Could not reflectively find method: " + entityDescriptor.ServiceMethodName, null);
            }

            entityDescriptor.RetrieverMethod = retrieverMethod;
            entityDescriptor.RetrieverObject = retrieverObject;
         }
         

         // Retrieve all data for the given table
         entities = (IBOMCollection)retrieverMethod.Invoke(retrieverObject, new object[] { dbSession });
         IList list = (IList)entities;

         // Detach all entities to stop tracking by NHibernate
         dbSession.Detach(list);

         // Add to main cache and save to file
         entityDescriptor.TableCacheVersion = this.LastMaxDBVersionChecked;
         this.AddEntitiesToCache(entityDescriptor, entities, true);


         Log.Timing(stopwatch.Stop(), "DB-read {0} : {1}", list.Count, entityDescriptor.Key);

         return entities;
      }


      /// <summary>
      /// Throws on a null collection. It sorts in place when a sort property is set and the
      /// collection is sortable, then replaces any existing entry. With persistToDisk it clears the
      /// refresh mark, and for synchronizable entities it starts writing the data file.
      /// </summary>
      private void AddEntitiesToCache(CachedEntityDescriptor entityDescriptor, IBOMCollection retrievedCollection, bool persistToDisk)
      {
         // Place and sort the collection in the cache
         if (retrievedCollection == null)
         {
            throw new Exception("Attempting to cache null collection value for entity: " + entityDescriptor.Key);
         }


         if (ValueUtility.IsNotEmptyOrNullString(entityDescriptor.SortPropertyName) && retrievedCollection is ISortableCollection)
         {
            Stopwatch stopwatch = Stopwatch.Instance;
            ISortableCollection sortableCollection = (ISortableCollection)retrievedCollection;

            sortableCollection.ApplySort(entityDescriptor.SortPropertyName, entityDescriptor.SortDirection);

            if (Log.IsTimingLoggingEnabled && stopwatch.Stop().ElapsedSeconds(true) > TimingLoggingThreshhold)
            {
               Log.Timing(stopwatch, "Sorted {0} : {1}", ((IList)retrievedCollection).Count, entityDescriptor.Key);
            }
         }
         CacheMap[entityDescriptor.Key] = retrievedCollection;


         // Write entity collection to disk
         if (persistToDisk)
         {
            // Clearing the mark is what keeps the next GetEntities call from going back to the
            // database.
            entityDescriptor.IsMarkedForRefresh = false;

            if (entityDescriptor.IsSynchronizable)
            {
               // Only synchronizable entities are written to disk; the write is handed to
               // EntityDataFileWriter.BeginWrite.
               this.BeginSaveEntityDataFile(entityDescriptor, retrievedCollection);
            }
         }
      }


      /// <summary>
      /// Unknown keys are ignored.
      /// </summary>
      public void RemoveEntitiesFromCache(string entityKey)
      {
         if (this.CachedEntityDescriptors.ContainsKey(entityKey))
         {
            CachedEntityDescriptor entityDescriptor = this.CachedEntityDescriptors[entityKey];

            this.RemoveEntitiesFromCache(entityDescriptor);
         }
      }

      /// <summary>
      /// Drops the in-memory copy and both disk files, then marks the entity so the next
      /// GetEntities call reloads it from the database. The descriptor lock is not taken here.
      /// </summary>
      private void RemoveEntitiesFromCache(CachedEntityDescriptor entityDescriptor)
      {
         if (entityDescriptor == null)
         {
            return;
         }

         // Remove collection from cache
         this.CacheMap.TryRemove(entityDescriptor.Key, out _);

         // Remove files from disk
         this.RemoveEntityCachedFiles(entityDescriptor.Key);

         // Mark the cached entity as needing to be refreshed
         entityDescriptor.IsMarkedForRefresh = true;
      }

      /// <summary>
      /// Used by VerifySynchronizationVersionState when the database change-log id has moved
      /// backwards.
      /// </summary>
      public void ClearAllCachedData()
      {
         foreach (CachedEntityDescriptor entityDescriptor in this.CachedEntityDescriptors.Values)
         {
            this.RemoveEntitiesFromCache(entityDescriptor);
         }
      }
      #endregion CachedEntities Retrieval/Update Methods


      #region CachedEntities Reload Methods
      public void SetEntityRefreshFlag(CachedEntityType entityType, bool refreshFlagValue)
      {
         if (entityType == null)
         {
            return;
         }


         string entityKey = entityType.CacheKey;
         CachedEntityDescriptor entityDescriptor = this.CachedEntityDescriptors[entityKey];

         this.SetEntityRefreshFlag(entityDescriptor, refreshFlagValue);
      }

      /// <summary>
      /// Applies the flag to every descriptor sharing the primary table and writes each version
      /// file at once, so the mark also survives a restart. Only the given descriptor's lock is
      /// held.
      /// </summary>
      private void SetEntityRefreshFlag(CachedEntityDescriptor entityDescriptor, bool refreshFlagValue)
      {
         if (entityDescriptor == null)
         {
            return;
         }

         // Synchronize the cached entities retrieval loads
         lock (entityDescriptor.Lock)
         {
            List<CachedEntityDescriptor> entityDescriptors = this.GetDescriptorsForTableName(entityDescriptor.PrimaryTableName);

            foreach (CachedEntityDescriptor descriptor in entityDescriptors)
            {
               descriptor.IsMarkedForRefresh = refreshFlagValue;

               this.SaveEntityVersionFile(descriptor);
            }
         }
      }
      #endregion CachedEntities Reload Methods


      #region Timer Methods
      /// <summary>
      /// Minutes are converted to milliseconds, e.g. 15 becomes 15*60*1000 = 900000.
      /// System.Timers.Timer repeats by default, and its Elapsed handlers run on thread-pool
      /// threads.
      /// </summary>
      private void SetUpCacheTimers()
      {
         // Set up refresh timer
         if (this.RefreshTimerInterval > 0)
         {
            this._cacheRefreshTimer = new System.Timers.Timer();
            this._cacheRefreshTimer.Elapsed += new ElapsedEventHandler(this.DataRefreshTimerEventRaised);
            this._cacheRefreshTimer.Interval = this.RefreshTimerInterval * 60 * 1000;      // Interval is in milliseconds
            this._cacheRefreshTimer.Start();

            Log.Timing("Data refresh timer started. Interval = {0} minute(s)", this.RefreshTimerInterval);
         }
         else
         {
            Log.WarnForce("Data refresh timer was not configured.");
         }

         // Set up synchronization timer
         if (this.SynchronizationTimerInterval > 0)
         {
            this._cacheSynchronizationTimer = new System.Timers.Timer();
            this._cacheSynchronizationTimer.Elapsed += new ElapsedEventHandler(this.DataSynchronizationTimerEventRaised);
            this._cacheSynchronizationTimer.Interval = this.SynchronizationTimerInterval * 60 * 1000;      // Interval is in milliseconds
            this._cacheSynchronizationTimer.Start();

            Log.Timing("Data synchronization timer started. Interval = {0} minute(s)", this.SynchronizationTimerInterval);
         }
         else
         {
            Log.WarnForce("Data synchronization timer was not configured.");
         }
      }

      /// <summary>
      /// Only raises the flag; the change-log check runs in the next GetEntities call under
      /// CacheLock, not on the timer thread.
      /// </summary>
      private void DataSynchronizationTimerEventRaised(object sender, ElapsedEventArgs e)
      {
         this.DataSynchronizationTimerFlag = true;

         Log.Timing("Data synchronization flag set!");
      }

      /// <summary>
      /// Only raises the flag; the next GetEntities call marks non-synchronizable entities for
      /// refresh.
      /// </summary>
      private void DataRefreshTimerEventRaised(object sender, ElapsedEventArgs e)
      {
         this.DataRefreshTimerFlag = true;

         Log.Timing("Data refresh flag set!");
      }
      #endregion Timer Methods


      #region Dispose Code
      /// <summary>
      /// The timers are disposed first so no more flags are raised, then memory and both descriptor
      /// maps are cleared under CacheLock. Files on disk are left in place.
      /// </summary>
      public void Dispose()
      {
         this._cacheRefreshTimer?.Dispose();
         this._cacheSynchronizationTimer?.Dispose();

         // Attempt to get a lock on the central cache lock
         lock (this.CacheLock)
         {
            this.CacheMap.Clear();

            this.TableNameToDescriptorsMap.Clear();

            this.CachedEntityDescriptors.Clear();
         }
      }
      #endregion  Dispose Code


      #region Cached Entity Descriptors
      /// <summary>
      /// Created on first use and filled by SetUpEntitiesDescriptorsMap in the constructor.
      /// </summary>
      internal CachedEntityDescriptorDictionary CachedEntityDescriptors
      {
         get
         {
            if (this._dataCacheDescriptors == null)
            {
               this._dataCacheDescriptors = new CachedEntityDescriptorDictionary();
            }

            return this._dataCacheDescriptors;
         }
      }
      private CachedEntityDescriptorDictionary _dataCacheDescriptors;


      /// <summary>
      /// Maps primary table name to its descriptors, so a change reported for one table can mark
      /// every entity built from it.
      /// </summary>
      private Dictionary<string, List<CachedEntityDescriptor>> TableNameToDescriptorsMap
      {
         get
         {
            if (this._tableNameToDescriptorsMap == null)
            {
               this._tableNameToDescriptorsMap = new Dictionary<string, List<CachedEntityDescriptor>>();
            }

            return this._tableNameToDescriptorsMap;
         }
      }
      private Dictionary<string, List<CachedEntityDescriptor>> _tableNameToDescriptorsMap;


      /// <summary>
      /// With synchronization off, IsSynchronizable is set to false on each CachedEntityType before
      /// its descriptor is created.
      /// </summary>
      private void SetUpEntitiesDescriptorsMap(bool enableSynchronization)
      {
         List<CachedEntityType> entityDescriptors = CachedEntityType.AllCachedEntityTypes;

         foreach (CachedEntityType entityDescriptor in entityDescriptors)
         {
            if (!enableSynchronization)
            {
               // Disable synchronization
               entityDescriptor.IsSynchronizable = false;
            }


            this.CreateCachedEntityDescriptor(entityDescriptor);
         }
      }


      private void CreateCachedEntityDescriptor(CachedEntityType cachedEntityType)
      {
         // Create entity cache descriptor containing metadata and update checks
         CachedEntityDescriptor entityDescriptor = this.CachedEntityDescriptors.Add(cachedEntityType);

         // Relate table names to entity cache descriptors
         this.AddTableNameToDescriptorsMapEntry(entityDescriptor);
      }


      /// <summary>
      /// Stores the name exactly as PrimaryTableName gives it, appending to the list when the name
      /// already exists.
      /// </summary>
      private void AddTableNameToDescriptorsMapEntry(CachedEntityDescriptor cachedEntityDescriptor)
      {
         // Relate table names to entity cache descriptors for faster rendering of list of descriptors based on table names for cache checks
         string tableName = cachedEntityDescriptor.PrimaryTableName;

         if (this.TableNameToDescriptorsMap.ContainsKey(tableName))
         {
            // Add to existing list of cache descriptors
            List<CachedEntityDescriptor> entityDescriptors = this.TableNameToDescriptorsMap[tableName];
            entityDescriptors.Add(cachedEntityDescriptor);
         }
         else
         {
            // Create a new list of cache descriptors
            List<CachedEntityDescriptor> entityDescriptors = new List<CachedEntityDescriptor>();
            entityDescriptors.Add(cachedEntityDescriptor);
            this.TableNameToDescriptorsMap.Add(tableName, entityDescriptors);
         }
      }


      /// <summary>
      /// Returns null for a null or empty name or a name with no entry. The lookup upper-cases the
      /// name while entries are stored as given, so a match requires PrimaryTableName to already be
      /// upper case.
      /// </summary>
      private List<CachedEntityDescriptor> GetDescriptorsForTableName(string tableName)
      {
         if (ValueUtility.IsEmptyOrNullString(tableName))
         {
            return null;
         }

         tableName = tableName.ToUpper();

         if (this.TableNameToDescriptorsMap.ContainsKey(tableName))
         {
            return this.TableNameToDescriptorsMap[tableName];
         }

         return null;
      }
      #endregion Cached Entity Descriptors


      #region Data Cache File Paths
      /// <summary>
      /// Built once as ClientDataCacheRootPath/EntityCache.&lt;PrincipalName&gt; and created if
      /// absent, so each principal gets its own set of files.
      /// </summary>
      public string DataCacheFolderPath
      {
         get
         {
            if (this._dataCacheFolderPath == null)
            {
               this._dataCacheFolderPath = Path.Combine(CacheConfigurationValues.ClientDataCacheRootPath, EntityCache.FileDataCacheFolderName + EntityCache.PrincipalNameSeparator + this.Credentials.PrincipalName);

               if (!Directory.Exists(this._dataCacheFolderPath))
               {
                  Directory.CreateDirectory(this._dataCacheFolderPath);
               }
            }

            return this._dataCacheFolderPath;
         }
      }
      private string _dataCacheFolderPath = null;

      /// <summary>
      /// The MaxDBVersion.dat file inside DataCacheFolderPath, built once.
      /// </summary>
      public string MaxDBVersionFilePath
      {
         get
         {
            if (this._maxDBVersionFilePath == null)
            {
               this._maxDBVersionFilePath = Path.Combine(this.DataCacheFolderPath, EntityCache.CacheVersionFileName + EntityCache.DataCacheFileExtension);
            }

            return this._maxDBVersionFilePath;
         }
      }
      private string _maxDBVersionFilePath = null;

      /// <summary>
      /// Last change-log id verified against the database. A value of 0 at restore means the state
      /// is unknown, and every cached file is then removed.
      /// </summary>
      private int LastMaxDBVersionChecked
      {
         get { return this._lastMaxDBVersionChecked; }
         set { this._lastMaxDBVersionChecked = value; }
      }
      private int _lastMaxDBVersionChecked = 0;
      #endregion Data Cache File Paths


      #region Version Control Methods
      private bool IsDataFileOnDisk(string entityKey)
      {
         string filePath = this.GetDataFilePath(entityKey);
         return File.Exists(filePath);
      }


      private string GetDataFilePath(string entityKey)
      {
         return Path.Combine(this.DataCacheFolderPath, entityKey + EntityCache.DataCacheFileExtension);
      }

      private string GetVersionFilePath(string entityKey)
      {
         return Path.Combine(this.DataCacheFolderPath, entityKey + EntityCache.EntityVersionFileNameSuffix + EntityCache.DataCacheFileExtension);
      }


      /// <summary>
      /// A missing or unreadable MaxDBVersion file reads as 0, so all files are deleted and the
      /// method returns early, leaving the descriptors' refresh state as it was. Otherwise each
      /// synchronizable entity takes its version and refresh flag from its own version file.
      /// </summary>
      private void RestoreSynchronizationVersionState()
      {
         lock (DataCacheFileVersionAccessLock)
         {
            Log.Timing("Restoring cache version state...");

            Stopwatch stopwatch = Stopwatch.Instance;
            bool refreshFlagValue;

            // Read max DB version
            refreshFlagValue = true;
            // The out parameter writes straight into the field, so LastMaxDBVersionChecked is set
            // even on the early return.
            this.ReadVersionFile(this.MaxDBVersionFilePath, out this._lastMaxDBVersionChecked, out refreshFlagValue);

            // Check version number for validity
            if (this._lastMaxDBVersionChecked == 0)
            {
               // Reset all files
               Log.Timing("The MaxDBVersion in local file is '0'. Full entities refresh will by applied.");

               // Remove all old files since Protocol change log cannot be read
               this.RemoveAllCachedDataFiles();

               return;
            }


            // Read cached entities version files
            foreach (CachedEntityDescriptor entityDescriptor in this.CachedEntityDescriptors.Values)
            {
               if (entityDescriptor.IsSynchronizable)
               {
                  int entityVersion = 0;
                  refreshFlagValue = true;
                  string entityVersionFilePath = this.GetVersionFilePath(entityDescriptor.Key);

                  this.ReadVersionFile(entityVersionFilePath, out entityVersion, out refreshFlagValue);

                  entityDescriptor.TableCacheVersion = entityVersion;

                  // A version file saying no refresh is needed is not trusted without its data
                  // file; for example, "57:False" with no K.dat still marks K.
                  if ((!refreshFlagValue) && (!this.IsDataFileOnDisk(entityDescriptor.Key)))
                  {
                     // Entity needs to be reloaded from database since data file is missing
                     refreshFlagValue = true;
                  }

                  entityDescriptor.IsMarkedForRefresh = refreshFlagValue;


                  // Entities with version 0 (no or unreadable version file) are not logged.
                  if (entityDescriptor.TableCacheVersion > 0)
                  {
                     Log.Timing("    {0} [{1}, {2}]", entityDescriptor.Key, entityVersion, refreshFlagValue);
                  }
               }
            }


            Log.Timing(stopwatch.Stop(), "Restored cache version state with MaxDBVersion = {0}", this.LastMaxDBVersionChecked);
         }
      }

      /// <summary>
      /// Writes the max version with the flag false, then one version file per synchronizable
      /// entity, all under the static version lock.
      /// </summary>
      private void SaveSynchronizationVersionState()
      {
         if (!this.IsSynchronizationEnabled)
         {
            return;
         }


         lock (DataCacheFileVersionAccessLock)
         {
            // Write max DB version
            WriteVersionFile(this.MaxDBVersionFilePath, this.LastMaxDBVersionChecked, false);

            // Save cached entities version files
            foreach (CachedEntityDescriptor entityDescriptor in this.CachedEntityDescriptors.Values)
            {
               if (entityDescriptor.IsSynchronizable)
               {
                  this.SaveEntityVersionFile(entityDescriptor);
               }
            }
         }
      }

      /// <summary>
      /// Writes the entity's current TableCacheVersion and IsMarkedForRefresh to its version file.
      /// </summary>
      private void SaveEntityVersionFile(CachedEntityDescriptor entityDescriptor)
      {
         string versionFilePath = this.GetVersionFilePath(entityDescriptor.Key);

         this.WriteVersionFile(versionFilePath, entityDescriptor.TableCacheVersion, entityDescriptor.IsMarkedForRefresh);
      }


      /// <summary>
      /// Defaults to 0 and true when the file is missing or any error escapes the retry loop.
      /// "42:False\r\n" splits on ':' into at most two parts, and Boolean.TryParse ignores the
      /// trailing whitespace. A failed TryParse is only logged, yet it still sets its output to 0
      /// or to false.
      /// </summary>
      private void ReadVersionFile(string filePath, out int versionNumber, out bool refreshFlagValue)
      {
         versionNumber = 0;
         refreshFlagValue = true;

         if (!File.Exists(filePath))
         {
            return;
         }

         try
         {
            bool operationSucceeded = false;
            int retryCount = EntityCache.FileIORetryCount;
            Exception lastException = null;

            for (; retryCount > 0; retryCount--)
            {
               try
               {
                  string lineText = File.ReadAllText(filePath);
                  // A file with no ':' yields one part, so reading textValues[1] throws
                  // IndexOutOfRangeException; that is not retried, and the outer catch restores 0
                  // and true.
                  string[] textValues = lineText.Split(EntityCache.FileVersionSeparator.ToCharArray(), 2, StringSplitOptions.RemoveEmptyEntries);

                  if (!Int32.TryParse(textValues[0], out versionNumber))
                  {
                     Log.Error("Could not parse line '{0}' read from file: {1}", lineText, filePath);
                  }

                  if (!Boolean.TryParse(textValues[1], out refreshFlagValue))
                  {
                     Log.Error("Could not parse line '{0}' read from file: {1}", lineText, filePath);
                  }


                  operationSucceeded = true;
                  break;
               }
               catch (IOException ex)
               {
                  lastException = ex;

                  // Joining the current thread with a timeout simply blocks it for
                  // FileLockWaitMilliseconds before the next attempt.
                  Thread.CurrentThread.Join(EntityCache.FileLockWaitMilliseconds);
               }
            }

            // All attempts ended in IOException: the last one is rethrown to the catch below,
            // which resets the defaults.
            if (!operationSucceeded)
            {
               throw lastException;
            }
         }
         catch (Exception ex)
         {
            Log.Error("Could not read entity version file: {0} - Reason: {1}", filePath, ex.GetType().Name);

            versionNumber = 0;
            refreshFlagValue = true;
         }
      }

      /// <summary>
      /// Writes e.g. version 42 and flag true as "42:True" and a newline. A missing directory is
      /// created and costs one of the attempts. Failures are only logged, never thrown.
      /// </summary>
      private void WriteVersionFile(string filePath, int versionNumber, bool refreshFlagValue)
      {
         try
         {
            bool operationSucceeded = false;
            int retryCount = EntityCache.FileIORetryCount;
            Exception lastException = null;

            for (; retryCount > 0; retryCount--)
            {
               try
               {
                  string data = versionNumber + EntityCache.FileVersionSeparator + refreshFlagValue + Environment.NewLine;

                  File.WriteAllText(filePath, data);

                  operationSucceeded = true;
                  break;
               }
               catch (DirectoryNotFoundException)
               {
                  // Create the version file directory
                  FileInfo versionFileInfo = new FileInfo(filePath);

                  Directory.CreateDirectory(versionFileInfo.Directory.FullName);
               }
               catch (IOException ex)
               {
                  lastException = ex;

                  Thread.CurrentThread.Join(EntityCache.FileLockWaitMilliseconds);
               }
            }

            if (!operationSucceeded)
            {
               throw lastException;
            }
         }
         catch (Exception ex)
         {
            Log.Error("Could not write entity version file: {0} - Reason: {1}", filePath, ex.GetType().Name);
         }
      }
      #endregion Version Control Methods


      #region Data File Methods
      /// <summary>
      /// Deserializes the collection with BinaryFormatter and returns null when the file is missing
      /// or reading fails. Only IOException is retried; other errors, such as a failed
      /// deserialization, are logged at once.
      /// </summary>
      private IBOMCollection ReadEntityDataFile(CachedEntityDescriptor entityDescriptor)
      {
         string filePath = this.GetDataFilePath(entityDescriptor.Key);

         if (!File.Exists(filePath))
         {
            // There is no data file on disk
            return null;
         }

         IBOMCollection entityCollection = null;

         try
         {
            IFormatter formatter = new BinaryFormatter();
            bool operationSucceeded = false;
            int retryCount = EntityCache.FileIORetryCount;
            Exception lastException = null;

            for (; retryCount > 0; retryCount--)
            {
               try
               {
                  // FileShare.None makes a concurrent reader or writer get an IOException, which
                  // sends this thread into the retry wait.
                  using (FileStream filestream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                  {
                     entityCollection = (IBOMCollection)formatter.Deserialize(filestream);
                  }

                  operationSucceeded = true;
                  break;
               }
               catch (IOException ex)
               {
                  lastException = ex;

                  Thread.CurrentThread.Join(EntityCache.FileLockWaitMilliseconds);
               }
            }

            if (!operationSucceeded)
            {
               throw lastException;
            }
         }
         catch (Exception ex)
         {
            Log.Error("Could not read entity data file: {0} - Reason: {1}", filePath, ex.GetType().Name);
         }

         return entityCollection;
      }

      /// <summary>
      /// Writes the data file first and the version file only after it succeeds, so a version file
      /// is not refreshed for data that failed to save. Failures are logged, not thrown.
      /// </summary>
      internal void SaveEntityDataFile(CachedEntityDescriptor entityDescriptor, IBOMCollection dataCollection)
      {
         if (dataCollection == null)
         {
            return;
         }


         string filePath = this.GetDataFilePath(entityDescriptor.Key);

         try
         {
            IFormatter formatter = new BinaryFormatter();
            bool operationSucceeded = false;
            int retryCount = EntityCache.FileIORetryCount;
            // Starts non-null because attempts that end in DirectoryNotFoundException do not set
            // it, and the throw below still needs an exception.
            Exception lastException = new Exception("Could not access entity cache file.");

            for (; retryCount > 0; retryCount--)
            {
               try
               {
                  // Attempt to serialize the entities into a file
                  using (FileStream filestream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                  {
                     formatter.Serialize(filestream, dataCollection);
                     filestream.Flush();
                  }


                  operationSucceeded = true;
                  break;
               }
               catch (DirectoryNotFoundException)
               {
                  // Create the entity data directory
                  FileInfo fileInfo = new FileInfo(filePath);

                  Directory.CreateDirectory(fileInfo.Directory.FullName);
               }
               catch (IOException ex)
               {
                  lastException = ex;

                  Thread.CurrentThread.Join(EntityCache.FileLockWaitMilliseconds);
               }
            }

            // Save version file
            if (operationSucceeded)
            {
               string versionFilePath = this.GetVersionFilePath(entityDescriptor.Key);

               // Records the same TableCacheVersion and refresh flag that the saved data was
               // stamped with.
               this.WriteVersionFile(versionFilePath, entityDescriptor.TableCacheVersion, entityDescriptor.IsMarkedForRefresh);
            }
            else
            {
               throw lastException;
            }
         }
         catch (Exception ex)
         {
            Log.Error("Could not write entity data file: {0} - Reason: {1}", filePath, ex.Message);
         }
      }

      /// <summary>
      /// Null collections are ignored; otherwise the cache, descriptor and collection are passed to
      /// an EntityDataFileWriter and its BeginWrite is called.
      /// </summary>
      internal void BeginSaveEntityDataFile(CachedEntityDescriptor entityDescriptor, IBOMCollection dataCollection)
      {
         if (dataCollection == null)
         {
            return;
         }

         EntityDataFileWriter writer = new EntityDataFileWriter(this, entityDescriptor, dataCollection);
         writer.BeginWrite();
      }


      /// <summary>
      /// File.Delete raises no error for a missing file, so these removals can run whether or not
      /// the files exist.
      /// </summary>
      private void RemoveMaxDBVersionFile()
      {
         File.Delete(this.MaxDBVersionFilePath);
      }

      private void RemoveEntityDataFile(string entityKey)
      {
         string filePath = this.GetDataFilePath(entityKey);

         File.Delete(filePath);
      }

      private void RemoveEntityVersionFile(string entityKey)
      {
         string filePath = this.GetVersionFilePath(entityKey);

         File.Delete(filePath);
      }


      /// <summary>
      /// Removes both the data file and the version file for one key; the in-memory copy and
      /// refresh mark are untouched.
      /// </summary>
      public void RemoveEntityCachedFiles(string entityKey)
      {
         // Data file
         this.RemoveEntityDataFile(entityKey);

         // Version file
         this.RemoveEntityVersionFile(entityKey);
      }

      /// <summary>
      /// Deletes the MaxDBVersion file and the data and version files of every known descriptor;
      /// files for keys with no descriptor remain.
      /// </summary>
      public void RemoveAllCachedDataFiles()
      {
         // Version file
         this.RemoveMaxDBVersionFile();

         // Data files
         foreach (CachedEntityDescriptor entityDescriptor in this.CachedEntityDescriptors.Values)
         {
            this.RemoveEntityCachedFiles(entityDescriptor.Key);
         }
      }
      #endregion Data File Methods


      #region Synchronization Methods
      /// <summary>
      /// Created on first use; supplies the change-log queries that
      /// VerifySynchronizationVersionState relies on.
      /// </summary>
      internal SynchronizationQuery SynchronizationQuery
      {
         get
         {
            if (this._synchronizationQuery == null)
            {
               this._synchronizationQuery = new SynchronizationQuery();
            }

            return this._synchronizationQuery;
         }
      }
      private SynchronizationQuery _synchronizationQuery = null;


      /// <summary>
      /// Called when the refresh timer flag is seen, so each non-synchronizable entity reloads on
      /// its next request.
      /// </summary>
      private void MarkNonSynchronizableEntitiesForRefresh()
      {
         Log.Timing("Marking non-synchronizable entities for refresh...");

         foreach (CachedEntityDescriptor entityDescriptor in this.CachedEntityDescriptors.Values)
         {
            if (!entityDescriptor.IsSynchronizable)
            {
               entityDescriptor.IsMarkedForRefresh = true;

               Log.Timing("    Refresh : {0}", entityDescriptor.Key);
            }
         }
      }


      /// <summary>
      /// Reads the latest change-log id; a lower id than the stored one clears all cached data.
      /// Otherwise it asks for each unmarked synchronizable table's newest change since the stored
      /// id. Example: stored 100, latest 150, table change at 130: a descriptor at version 100 is
      /// marked, one at 140 is kept. On any failure the original id is restored and nothing is
      /// saved.
      /// </summary>
      private void VerifySynchronizationVersionState()
      {
         int originalMaxDBVersion = this.LastMaxDBVersionChecked;
         List<string> tableNameList = new List<string>();
         Stopwatch stopwatch = Stopwatch.Instance;

         try
         {
            Log.Timing("Verifying synchronization version state...");

            int latestMaxDBVersion = this.SynchronizationQuery.GetMaxDBChangeLogId();

            // Check if daily rebuild has occurred, which would invalidate all safe-to-synchronize entities (since IDs are reset)
            if (this.LastMaxDBVersionChecked > latestMaxDBVersion)
            {
               Log.WarnForce("Cache version = {0}, latest version = {1}. Invalidating all cached entities...", this.LastMaxDBVersionChecked, latestMaxDBVersion);

               this.ClearAllCachedData();
            }
            else
            {
               // Refresh version numbers from database
               foreach (CachedEntityDescriptor entityDescriptor in this.CachedEntityDescriptors.Values)
               {
                  if (entityDescriptor.IsSynchronizable)
                  {
                     if (!entityDescriptor.IsMarkedForRefresh)
                     {
                        // Each table is queried once even when several descriptors share it.
                        if (!tableNameList.Contains(entityDescriptor.PrimaryTableName))
                        {
                           tableNameList.Add(entityDescriptor.PrimaryTableName);
                        }
                     }
                  }
               }
            }


            if (tableNameList.Count > 0)
            {
               int maxDBVersion = 0;
               // Each row is an object array holding the table name and the highest change-log id
               // for that table since the stored id.
               IList tableNewVersionNumberList = this.SynchronizationQuery.GetMaxDBVersionForTables(this.LastMaxDBVersionChecked, tableNameList, out maxDBVersion);


               // Get the list of table names whose entities were modified in the timespan between cache versions
               foreach (object[] values in tableNewVersionNumberList)
               {
                  string tableName = (string)values[0];
                  int tableNewVersionNumber = (int)values[1];   // Max version

                  List<CachedEntityDescriptor> entityDescriptors = this.GetDescriptorsForTableName(tableName);

                  if (entityDescriptors != null)
                  {
                     foreach (CachedEntityDescriptor entityDescriptor in entityDescriptors)
                     {
                        if (entityDescriptor.TableCacheVersion < tableNewVersionNumber)
                        {
                           this.SetEntityRefreshFlag(entityDescriptor, true);

                           Log.Timing("   *Refresh : {0} [TableCacheVersion={1}, LastTableUpdateVersion={2}]", entityDescriptor.Key, entityDescriptor.TableCacheVersion, tableNewVersionNumber);
                        }
                     }
                  }
                  else
                  {
                     Log.Error("Table-to-descriptors map does not contain an entry for table: {0}", tableName);
                  }
               }
            }
            

            // Update to current version
            this.LastMaxDBVersionChecked = latestMaxDBVersion;
            // Persisted after advancing, so after a restart the next verification starts from this
            // id.
            this.SaveSynchronizationVersionState();

            Log.Timing(stopwatch.Stop(), "Verified synchronization version state: Original = {0}, Latest = {1}", originalMaxDBVersion, latestMaxDBVersion);
         }
         catch (Exception ex)
         {
            Log.Error(ex, "Could not complete cache version state verification.");

            // Keeping the old id means the next verification covers the same range again.
            this.LastMaxDBVersionChecked = originalMaxDBVersion;
         }
      }


      /// <summary>
      /// Negative settings, nothing to process, or a cache no larger than the minimum all give
      /// true; processing at least the cached count gives false. Otherwise the percentage is
      /// truncated: min 50, percent 20, 200 cached with 30 to process gives 15% (true), with 50
      /// gives 25% (false).
      /// </summary>
      private bool AreCountsWithinSynchronizationThreshholds(int numberOfCachedEntities, int numberOfEntitiesToProcess)
      {
         if (this.MinimumCountToApplySynchronizationThreshhold < 0 || this.PercentSynchronizationThreshhold < 0)
         {
            return true;
         }

         if (numberOfEntitiesToProcess == 0 || numberOfCachedEntities <= this.MinimumCountToApplySynchronizationThreshhold)
         {
            return true;
         }

         if (numberOfCachedEntities == 0 || (numberOfEntitiesToProcess >= numberOfCachedEntities))
         {
            return false;
         }


         int percentageOfEntitiesToProcess = numberOfEntitiesToProcess * 100 / numberOfCachedEntities;

         return (percentageOfEntitiesToProcess <= this.PercentSynchronizationThreshhold);
      }
      #endregion Synchronization Methods
   }
}
