/*
 * Checks how EntityCache brings a disk-cached type up to date on a later run. Each Run builds a
 * new EntityCache for a principal whose folder it shares with that principal's earlier runs, so a
 * second Run starts from the data file the first one wrote. Rows change in the database between
 * runs, either with the change-log triggers on or, through InsertWithoutChangeLog, with them off.
 * This lets a test tell an incremental update from a full reload. Each test uses its own principal
 * and its own ids, since the database is seeded once and shared.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using BrariVan.Business.Cache.BasicCacheImpl;
using BrariVan.Core.BOM;
using BrariVan.Core.Credential;
using Xunit;

namespace BrariVan.Business.Cache.Tests
{
    /// <summary>
    /// Two EntityCache instances over one folder stand for two runs of the program.
    /// </summary>
    public class SynchronizationTests
    {
        #region Helpers

        /// <summary>
        /// minimumCount and percent pass through as the two reload thresholds that the theory
        /// varies; the remaining arguments are the same for every test.
        /// </summary>
        private static EntityCache Run(string principalName, int minimumCount, int percent)
        {
            TestDatabase.EnsureSeeded();

            return new EntityCache(new ClientCredentials(principalName), 0, 0, true, minimumCount, percent);
        }

        private static IBOMCollection FirstRun(string principalName, int minimumCount, int percent)
        {
            // Reads the synchronizable type, then waits for its data file, which a pool thread
            // writes, so the next Run finds it.
            IBOMCollection entities = Run(principalName, minimumCount, percent).GetEntities(CachedEntityType.AssetTypeInfoEntityType);
            TestDatabase.WaitForFile(TestDatabase.CacheFile(principalName, "AssetTypeInfo.dat"));

            return entities;
        }

        private static void InsertWithoutChangeLog(int id, string name)
        {
            // User triggers are disabled around the insert, so the row gets no change-log entry
            // and only a full reload can bring it into the cache.
            TestDatabase.Execute("ALTER TABLE dbo.AssetType DISABLE TRIGGER USER; INSERT INTO dbo.AssetType (Id, Name) VALUES (" + id + ", '" + name + "'); ALTER TABLE dbo.AssetType ENABLE TRIGGER USER");
        }

        private static Dictionary<int, string> ById(IBOMCollection entities)
        {
            // Pairs names with entities by position. A duplicate id would make ToDictionary throw.
            return CacheLocalTests.Names(entities).Zip(entities.Cast<BOMEntity>(), (name, entity) => new KeyValuePair<int, string>(entity.Id, name)).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        #endregion Helpers

        [Fact]
        public void SecondRunReadsASynchronizableTypeFromItsDataFile()
        {
            Assert.Contains("Hardware", CacheLocalTests.Names(FirstRun("disk", 10, 25)));
            InsertWithoutChangeLog(201, "Unlogged");

            // A new instance for the same principal reads AssetTypeInfo.dat. Row 201 has no
            // change-log entry and could only arrive through a database load, so its absence shows
            // the file was used.
            IBOMCollection second = Run("disk", 10, 25).GetEntities(CachedEntityType.AssetTypeInfoEntityType);

            Assert.Contains("Hardware", CacheLocalTests.Names(second));
            Assert.False(ById(second).ContainsKey(201));
        }

        [Theory]
        [InlineData("incremental", 210, -1, false)]
        [InlineData("threshold", 220, 0, true)]
        public void SecondRunAppliesTheLoggedChangesOrReloadsPastTheThreshholds(string principalName, int id, int threshhold, bool isReloaded)
        {
            TestDatabase.EnsureSeeded();
            TestDatabase.Execute("INSERT INTO dbo.AssetType (Id, Name) VALUES (" + id + ", 'Before update'), (" + (id + 1) + ", 'Deleted')");
            // With -1 for both thresholds, the logged insert, update and delete are applied from
            // the change log and the unlogged row stays unseen. With 0, the changes pass the
            // thresholds and the type is reloaded, so the unlogged row appears as well.
            FirstRun(principalName, threshhold, threshhold);

            TestDatabase.Execute("INSERT INTO dbo.AssetType (Id, Name) VALUES (" + (id + 2) + ", 'Inserted'); UPDATE dbo.AssetType SET Name = 'Updated' WHERE Id = " + id + "; DELETE FROM dbo.AssetType WHERE Id = " + (id + 1));
            InsertWithoutChangeLog(id + 3, "Unlogged");

            IBOMCollection second = Run(principalName, threshhold, threshhold).GetEntities(CachedEntityType.AssetTypeInfoEntityType);
            Dictionary<int, string> names = ById(second);

            Assert.Equal("Updated", names[id]);
            Assert.False(names.ContainsKey(id + 1));
            Assert.Equal("Inserted", names[id + 2]);
            Assert.Equal(isReloaded, names.ContainsKey(id + 3));
            // After the changes are merged, the result is still sorted by name.
            Assert.Equal(names.Values.OrderBy(name => name), CacheLocalTests.Names(second));
        }

        [Fact]
        public void ChangeLogIdBelowTheCachedOneClearsTheCacheAndItsFiles()
        {
            EntityCache first = Run("rebuild", 10, 25);
            first.GetEntities(CachedEntityType.AssetTypeEntityType);
            first.GetEntities(CachedEntityType.AssetTypeInfoEntityType);
            TestDatabase.WaitForFile(TestDatabase.CacheFile("rebuild", "AssetType.dat"));
            TestDatabase.WaitForFile(TestDatabase.CacheFile("rebuild", "AssetTypeInfo.dat"));

            // The daily rebuild restarts the change-log ids
            TestDatabase.Execute("TRUNCATE dbo.DBChangeLog RESTART IDENTITY; INSERT INTO dbo.AssetType (Id, Name) VALUES (231, 'After rebuild')");

            // The truncate restarted the change-log ids, so the current maximum is lower than the
            // one the first run stored. The second run therefore drops the cache and its files:
            // the new row appears, and AssetType.dat, not read in this run, is gone.
            IBOMCollection second = Run("rebuild", 10, 25).GetEntities(CachedEntityType.AssetTypeInfoEntityType);

            Assert.Contains("After rebuild", CacheLocalTests.Names(second));
            Assert.False(File.Exists(TestDatabase.CacheFile("rebuild", "AssetType.dat")));
        }

        [Fact]
        public void ChangeLogQueriesReportIdsCodesAndVersions()
        {
            TestDatabase.EnsureSeeded();
            SynchronizationQuery query = new SynchronizationQuery();
            // Ids below are relative to this maximum, because other tests, including one that
            // truncates the log, leave it at an unknown value.
            int before = query.GetMaxDBChangeLogId();

            TestDatabase.Execute("INSERT INTO dbo.Location (Id, Name) VALUES (901, 'Deleted'), (902, 'Inserted'); UPDATE dbo.Location SET Name = 'Updated' WHERE Id = 902; " +
                                 "DELETE FROM dbo.Location WHERE Id = 901; UPDATE dbo.Department SET Name = Name WHERE Id = 1");
            int maxDBVersion;

            // One log row per changed row: inserting 901 and 902 gives before+1 and +2, updating
            // 902 gives +3, deleting 901 gives +4, and the department update, logged although the
            // name is unchanged, gives +5.
            Assert.Equal(before + 5, query.GetMaxDBChangeLogId());

            IList summary = query.GetSimpleEntityTableChangeSummary("LOCATION", before, out maxDBVersion);
            // Changes since before are summarized per row: 902, inserted then updated, is reported
            // as I, and 901, inserted then deleted, as D.
            Assert.Equal(new[] { "902 I", "901 D" }, summary.Cast<object[]>().Select(values => values[0] + " " + values[1]));
            // The out version is the overall log maximum, before+5, although the last location
            // change is before+4.
            Assert.Equal(before + 5, maxDBVersion);

            IList tables = query.GetMaxDBVersionForTables(before + 1, new List<string> { "LOCATION", "DEPARTMENT", "TECHNICIAN" }, out maxDBVersion);
            // TECHNICIAN had no changes and is absent, and each listed table carries its latest
            // log id. The rows are sorted before comparing.
            Assert.Equal(new[] { "DEPARTMENT " + (before + 5), "LOCATION " + (before + 4) }, tables.Cast<object[]>().Select(values => values[0] + " " + values[1]).OrderBy(text => text));
            Assert.Equal(before + 5, maxDBVersion);
        }
    }
}
