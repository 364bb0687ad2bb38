using BrariVan.Core.Credential;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// Observer of the Cache component: called before (Pre) and after (Post) each cache call.
    /// </summary>
    public abstract class AbstractCacheObserver
    {
        #region GetEntities

        /// <summary>
        /// Called before all entities of a cached type are read.
        /// </summary>
        public abstract void PreGetEntities(CachedEntityType entityType);

        /// <summary>
        /// Called after all entities of a cached type are read.
        /// </summary>
        public abstract void PostGetEntities(CachedEntityType entityType);

        /// <summary>
        /// Called before the entities of a cached type are read for credentials.
        /// </summary>
        public abstract void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials);

        /// <summary>
        /// Called after the entities of a cached type are read for credentials.
        /// </summary>
        public abstract void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials);

        /// <summary>
        /// Called before the entities of a cached type are read for credentials and search parameters.
        /// </summary>
        public abstract void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters);

        /// <summary>
        /// Called after the entities of a cached type are read for credentials and search parameters.
        /// </summary>
        public abstract void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters);

        /// <summary>
        /// Called before a page of the entities of a cached type is read.
        /// </summary>
        public abstract void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount);

        /// <summary>
        /// Called after a page of the entities of a cached type is read.
        /// </summary>
        public abstract void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount);

        /// <summary>
        /// Called before a page of the entities of a cached type is read with search parameters.
        /// </summary>
        public abstract void PreGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount);

        /// <summary>
        /// Called after a page of the entities of a cached type is read with search parameters.
        /// </summary>
        public abstract void PostGetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount);

        #endregion GetEntities

        #region Cache Maintenance

        /// <summary>
        /// Called before the refresh flag of a cached type is set.
        /// </summary>
        public abstract void PreSetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue);

        /// <summary>
        /// Called after the refresh flag of a cached type is set.
        /// </summary>
        public abstract void PostSetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue);

        /// <summary>
        /// Called before the cache is cleaned up.
        /// </summary>
        public abstract void PreCleanup();

        /// <summary>
        /// Called after the cache is cleaned up.
        /// </summary>
        public abstract void PostCleanup();

        /// <summary>
        /// Called before the cache language settings are verified.
        /// </summary>
        public abstract void PreVerifyCacheLanguageSettings(string cultureName);

        /// <summary>
        /// Called after the cache language settings are verified.
        /// </summary>
        public abstract void PostVerifyCacheLanguageSettings(string cultureName);

        #endregion Cache Maintenance
    }
}
