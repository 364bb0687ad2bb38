/*
 * Support for the cache tests: seeds the database once per process, runs SQL over the data access
 * layer's configured Search connection, locates each principal's cache files and waits for files
 * written in the background. The assembly attributes turn off parallel runs, because all tests
 * share one database, one cache folder and one process-wide cache. They also install
 * ShutdownLastOrderer, so the Shutdown collection runs after every other collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using BrariVan.Business.Cache;
using BrariVan.Core.DataAccess;
using Npgsql;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("BrariVan.Business.Cache.Tests.ShutdownLastOrderer", "BrariVan.Business.Cache.Tests")]

namespace BrariVan.Business.Cache.Tests
{
    /// <summary>
    /// The database that db/setup.sh makes, seeded once per test process, and the cache's folders.
    /// </summary>
    internal static class TestDatabase
    {
        #region Fields

        /// <summary>
        /// Guards the check-and-set of _isSeeded when several threads call EnsureSeeded.
        /// </summary>
        private static readonly object SeedLock = new object();
        private static bool _isSeeded;

        /// <summary>
        /// Truncates every seeded table before inserting, so a database left by an earlier process
        /// returns to the same rows. dbo.DBChangeLog is not in the list and keeps its rows and ids.
        /// </summary>
        private const string SeedSql = @"
            TRUNCATE dbo.AssetType, dbo.WorkOrderStatus, dbo.WorkOrderNoteCategory, dbo.Department, dbo.Location, dbo.Technician,
                     dbo.SecurityRoleDataPermission, dbo.SecurityRoleMember, dbo.SecurityRole, dbo.Label;
            INSERT INTO dbo.AssetType (Id, Name) VALUES (1, 'Hardware'), (2, 'Software');
            INSERT INTO dbo.WorkOrderStatus (Id, Name) VALUES (0, 'Open'), (1, 'Closed'), (2, 'Pending');
            INSERT INTO dbo.WorkOrderNoteCategory (Id, Description, Kind) VALUES (1, 'Symptom', 1), (4, 'Parts', 2), (5, 'Labor', 2), (6, 'Travel', 2);
            INSERT INTO dbo.Department (Id, Name) VALUES (1, 'Sales'), (2, 'Support'), (3, 'Secret Lab');
            INSERT INTO dbo.Location (Id, Name) VALUES (1, 'Boston'), (2, 'Austin'), (3, 'Vault');
            INSERT INTO dbo.Technician (Id, Name) VALUES (1, 'Alice'), (2, 'Bob'), (3, 'Carol'), (4, 'Dave'), (5, 'Erin'), (6, 'Frank'), (7, 'Grace'), (8, 'Mallory');
            INSERT INTO dbo.SecurityRole (RoleId, Name) VALUES (1, 'Restricted');
            INSERT INTO dbo.SecurityRoleMember (RoleId, PrincipalName) VALUES (1, 'tester');
            INSERT INTO dbo.SecurityRoleDataPermission (RoleId, Field, DataName, Permission) VALUES
                (1, 'DepartmentInfoEntity', 'Secret Lab', 'Deny'), (1, 'LocationInfoEntity', 'Vault', 'Deny'), (1, 'TechnicianInfoEntity', 'Mallory', 'Deny');
            INSERT INTO dbo.Label (LabelId, CultureName, Text) VALUES (5510, 'en-US', 'Computer hardware'), (5772, 'en-US', 'Zeta'),
                (5773, 'en-US', 'Alpha'), (5774, 'en-US', 'Mid'), (5822, 'en-US', 'Unstarted'), (5823, 'en-US', 'Done'), (5824, 'en-US', 'Waiting');";

        #endregion Fields

        #region Methods

        /// <summary>
        /// Seeds the tables (the change-log triggers on) and empties the cache's folders, once per process,
        /// before the first cache of the process reads them.
        /// </summary>
        public static void EnsureSeeded()
        {
            lock (SeedLock)
            {
                if (!_isSeeded)
                {
                    // Removes cache files left by an earlier process, so the first cache cannot
                    // start from old data.
                    if (Directory.Exists(CacheConfigurationValues.ClientDataCacheRootPath))
                    {
                        Directory.Delete(CacheConfigurationValues.ClientDataCacheRootPath, true);
                    }

                    // The flag is set only after the SQL succeeds, so a failed seed is tried again
                    // on the next call.
                    Execute(SeedSql);
                    _isSeeded = true;
                }
            }
        }

        /// <summary>
        /// Runs SQL against the cache's database.
        /// </summary>
        public static void Execute(string sql)
        {
            // Opens a new connection for each call, so every statement batch runs on its own
            // connection.
            using (NpgsqlConnection connection = new NpgsqlConnection(DataAccess.ConfigurationManager.ConnectionInformationConfiguration.Search.ConnectionString))
            {
                connection.Open();

                using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
                {
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// The path of a file in the cache folder of a principal.
        /// </summary>
        public static string CacheFile(string principalName, string fileName)
        {
            // Each principal has its own EntityCache.<name> folder, which is why tests that must
            // not share files use different principal names.
            return Path.Combine(CacheConfigurationValues.ClientDataCacheRootPath, "EntityCache." + principalName, fileName);
        }

        /// <summary>
        /// Waits for a file that a pool thread writes.
        /// </summary>
        public static void WaitForFile(string path)
        {
            // Polls every 100 ms for at most 100 attempts, about 10 seconds in all.
            for (int attempt = 0; attempt < 100 && !File.Exists(path); attempt++)
            {
                Thread.Sleep(100);
            }

            // Fails with the path as the message if the file never appeared.
            Assert.True(File.Exists(path), path);
            // Waits a further 200 ms once the file exists, so the caller does not act on it the
            // moment it is created.
            Thread.Sleep(200);
        }

        #endregion Methods
    }

    /// <summary>
    /// Runs the "Shutdown" collection last: Cleanup() empties the process-wide cache for good.
    /// </summary>
    public sealed class ShutdownLastOrderer : ITestCollectionOrderer
    {
        /// <summary>
        /// OrderBy is a stable sort. Collections whose display name ends in Shutdown get key 1 and
        /// move last; all others get key 0 and keep their order.
        /// </summary>
        public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
        {
            return testCollections.OrderBy(collection => collection.DisplayName.EndsWith("Shutdown") ? 1 : 0).ToList();
        }
    }
}
