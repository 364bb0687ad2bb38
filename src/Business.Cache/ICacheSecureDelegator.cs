using System;

using BrariVan.Core.BOM;
using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// Forwards the cache calls of an interceptor to the implementation with the caller's credentials in context.
    /// </summary>
    public interface ICacheSecureDelegator : IDisposable
    {
        /// <summary>
        /// Returns all entities of a cached type.
        /// </summary>
        IBOMCollection GetEntities(SecurityCredentials credentials, CachedEntityType entityType);

        /// <summary>
        /// Returns the entities of a cached type that the security credentials may see.
        /// </summary>
        IBOMCollection GetEntities(SecurityCredentials credentials, CachedEntityType entityType, SecurityCredentials securityCredentials);

        /// <summary>
        /// Returns the entities of a cached type that the security credentials may see and that match the search parameters.
        /// </summary>
        IBOMCollection GetEntities(SecurityCredentials credentials, CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters);

        /// <summary>
        /// Returns one page of the entities of a cached type and their total count.
        /// </summary>
        IBOMCollection GetEntities(SecurityCredentials credentials, CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount);

        /// <summary>
        /// Returns one page of the entities of a cached type matching the search parameters and their total count.
        /// </summary>
        IBOMCollection GetEntities(SecurityCredentials credentials, CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount);

        /// <summary>
        /// Marks a cached type (or clears the mark) for reloading from the database.
        /// </summary>
        void SetRefreshCacheFlag(SecurityCredentials credentials, CachedEntityType entityType, bool refreshFlagValue);

        /// <summary>
        /// Releases the cached data.
        /// </summary>
        void Cleanup(SecurityCredentials credentials);

        /// <summary>
        /// Removes the disk cache when it was written for another culture.
        /// </summary>
        void VerifyCacheLanguageSettings(SecurityCredentials credentials, string cultureName);

        /// <summary>
        /// Returns the information describing the implementation instance.
        /// </summary>
        InstanceInformation GetInstanceInformation();

        /// <summary>
        /// Initializes the delegator.
        /// </summary>
        void OnInit(object initData);

        /// <summary>
        /// Re-initializes the implementation.
        /// </summary>
        void OnReinit(object initData);

        /// <summary>
        /// Registers the implementation.
        /// </summary>
        void OnRegister();

        /// <summary>
        /// Disposes the delegator.
        /// </summary>
        void OnDispose();

        /// <summary>
        /// Releases the implementation.
        /// </summary>
        void OnRelease();
    }
}
