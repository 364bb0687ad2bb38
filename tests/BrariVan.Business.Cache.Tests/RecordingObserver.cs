/*
 * Test observer that appends a fixed tag to Calls for each hook it overrides, so a test can
 * compare the exact sequence of hooks the cache invokes. The GetEntities tags end with the
 * parameter count of their overload, counting the out parameter, which gives 1, 2, 3, 5 and 6 for
 * the five overloads. Hooks not overridden here add nothing to the list.
 */
using System.Collections.Generic;

using BrariVan.Core.Credential;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache.Tests
{
    /// <summary>
    /// Records each observer call; GetEntities calls with the number of their parameters.
    /// </summary>
    internal sealed class RecordingObserver : AbstractCacheObserver
    {
        /// <summary>
        /// Public so tests read it directly. It grows in call order and nothing here clears it.
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        public override void PreGetEntities(CachedEntityType entityType) { this.Calls.Add("PreGetEntities1"); }
        public override void PostGetEntities(CachedEntityType entityType) { this.Calls.Add("PostGetEntities1"); }
        public override void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials) { this.Calls.Add("PreGetEntities2"); }
        public override void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials) { this.Calls.Add("PostGetEntities2"); }
        public override void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters) { this.Calls.Add("PreGetEntities3"); }
        public override void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters) { this.Calls.Add("PostGetEntities3"); }
        /// <summary>
        /// An out parameter must be assigned before the method returns, so this hook and the other
        /// paged ones write 0 besides recording their tag.
        /// </summary>
        public override void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount) { totalEntityCount = 0; this.Calls.Add("PreGetEntities5"); }
        public override void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount) { totalEntityCount = 0; this.Calls.Add("PostGetEntities5"); }
        public override void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount) { totalEntityCount = 0; this.Calls.Add("PreGetEntities6"); }
        public override void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount) { totalEntityCount = 0; this.Calls.Add("PostGetEntities6"); }
        /// <summary>
        /// The refresh, cleanup and culture hooks record only their name and not their arguments,
        /// so tests check which hooks ran and in what order.
        /// </summary>
        public override void PreSetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue) { this.Calls.Add("PreSetRefreshCacheFlag"); }
        public override void PostSetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue) { this.Calls.Add("PostSetRefreshCacheFlag"); }
        public override void PreCleanup() { this.Calls.Add("PreCleanup"); }
        public override void PostCleanup() { this.Calls.Add("PostCleanup"); }
        public override void PreVerifyCacheLanguageSettings(string cultureName) { this.Calls.Add("PreVerifyCacheLanguageSettings"); }
        public override void PostVerifyCacheLanguageSettings(string cultureName) { this.Calls.Add("PostVerifyCacheLanguageSettings"); }
    }
}
