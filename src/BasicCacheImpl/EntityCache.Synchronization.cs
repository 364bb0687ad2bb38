using System;
using System.Collections;
using System.Collections.Generic;

using BrariVan.Core.BOM;
using BrariVan.Core.DataAccess;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
   public sealed partial class EntityCache
   {
      #region Synchronization Methods
      /// <summary>
      /// Applies to the cached collection of an entity the changes that the database change log
      /// holds for its primary table since the cached version.
      /// </summary>
      /// <param name="dbSession">Open session used to read the inserted and updated entities.</param>
      /// <param name="entityDescriptor">Descriptor of the cached entity to synchronize.</param>
      /// <returns>The synchronized collection, or null when the changes are past the synchronization
      /// threshholds and the collection must be loaded in full.</returns>
      private IBOMCollection SyncronizeCachedEntityCollection(DBSession dbSession, CachedEntityDescriptor entityDescriptor)
      {
         Stopwatch stopwatch = Stopwatch.Instance;

         // list is the same object as entities, so the removals and additions below change the
         // cached collection in place.
         IBOMCollection entities = this.CacheMap[entityDescriptor.Key];
         IList list = (IList)entities;

         // Rows of { id, D/I/U } changed since the cached version
         int maxDBVersion;
         IList changes = this.SynchronizationQuery.GetSimpleEntityTableChangeSummary(entityDescriptor.PrimaryTableName, entityDescriptor.TableCacheVersion, out maxDBVersion);

         // Past the threshholds, null is returned and the caller must load the whole collection
         // instead.
         if (!this.AreCountsWithinSynchronizationThreshholds(list.Count, changes.Count))
         {
            Log.Timing("Synchronization threshholds passed for {0} : {1} changes of {2} cached entities", entityDescriptor.Key, changes.Count, list.Count);

            return null;
         }

         // Drop the cached entity of each changed id
         List<int> changedIds = new List<int>();

         foreach (object[] change in changes)
         {
            changedIds.Add((int)change[0]);
         }

         // Runs backwards so RemoveAt does not shift entries still to be checked. Every changed id
         // is dropped here, deleted ones included. Only inserts and updates are read back below.
         for (int index = list.Count - 1; index >= 0; index--)
         {
            if (changedIds.Contains(((BOMEntity)list[index]).Id))
            {
               list.RemoveAt(index);
            }
         }

         // Read the inserted and updated entities again
         foreach (object[] change in changes)
         {
            string changeCode = (string)change[1];

            if (changeCode == EntityCache.EntityInsertedIndicator || changeCode == EntityCache.EntityUpdatedIndicator)
            {
               object entity = dbSession.Get(entityDescriptor.CachedEntityType.EntityType, change[0]);

               // An id no longer found in the database is skipped and stays out of the cache.
               if (entity != null)
               {
                  // The entity is detached so the cached object is not tied to this session.
                  dbSession.Detach(new object[] { entity });
                  list.Add(entity);
               }
            }
         }

         // Sort, cache and save as after a full load
         entityDescriptor.TableCacheVersion = this.LastMaxDBVersionChecked;
         this.AddEntitiesToCache(entityDescriptor, entities, true);

         Log.Timing(stopwatch.Stop(), "DB-synchronized {0} changes : {1}", changes.Count, entityDescriptor.Key);

         return entities;
      }
      #endregion Synchronization Methods
   }
}
