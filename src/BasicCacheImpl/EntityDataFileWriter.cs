/*
 * Saves a cached entity collection to its data files on a thread-pool thread, so the caller does
 * not wait for the write. The writer carries the cache, descriptor and collection as state.
 * BeginWrite queues BeginWriteWorker with the writer itself as the argument, and the worker reads
 * everything back from it.
 */
using System;
using System.Threading;

using BrariVan.Core.BOM;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    internal class EntityDataFileWriter
    {
        #region Fields

        private EntityCache   _entityCacheInstance;
        private CachedEntityDescriptor  _entityDescriptor;
        /// <summary>
        /// Held by reference, so changes made to the collection before the worker runs are part of
        /// what gets written.
        /// </summary>
        private IBOMCollection _entityCollection;

        #endregion //Fields

        #region ObjectState

        public EntityCache EntityCacheInstance
        {
            get { return _entityCacheInstance;  }
            set { _entityCacheInstance = value; }
        }

        internal CachedEntityDescriptor EntityDescriptor
        {
            get { return _entityDescriptor;  }
            set { _entityDescriptor = value; }
        }

        public IBOMCollection  EntityCollection
        {
            get { return _entityCollection;  }
            set { _entityCollection = value; }
        }

        #endregion //ObjectState

        #region Construction
        
        public EntityDataFileWriter(EntityCache entityCacheInstance, CachedEntityDescriptor entityDescriptor, IBOMCollection entityCollection)
        {
            this.EntityCacheInstance = entityCacheInstance;
            this.EntityDescriptor    = entityDescriptor;
            this.EntityCollection    = entityCollection;
        }

        #endregion //Construction

        #region Methods

        public void BeginWrite()
        {
            // Returns at once; completion and failure show up only in the log.
            ThreadPool.QueueUserWorkItem(BeginWriteWorker, this);
        }

        public static void BeginWriteWorker(Object entityDataFileWriter)
        {
            EntityDataFileWriter writer = (EntityDataFileWriter)entityDataFileWriter;

			try
			{
				 Stopwatch stopWatch = Stopwatch.Instance;
                 writer.EntityCacheInstance.SaveEntityDataFile(writer.EntityDescriptor, writer.EntityCollection);
				 Stopwatch totalTime = stopWatch.Stop();
				 Log.Timing(totalTime, "Wrote data and version files for: {0}", writer.EntityDescriptor.Key);
            }
            catch (Exception ex)
            {
                // Errors are caught here because an unhandled exception on a thread-pool thread
                // ends the process. After logging, the cache is asked to remove the files for this
                // descriptor's key.
                Log.Error(ex, "Could not write entity data and version files.");
                writer.EntityCacheInstance.RemoveEntityCachedFiles(writer.EntityDescriptor.Key);
            }
        }
        #endregion //Methods
    }
}
