using BrariVan.Core.BOM;
using BrariVan.Core.Credential;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// Default interceptor between the local wrapper and the secure delegator: it passes every call on
    /// with the credentials it was initialized with. A configured interceptor class derives from it.
    /// </summary>
    public class CacheInterceptor
    {
        #region Fields

        private SecurityCredentials _credentials;
        private ICacheSecureDelegator _secureDelegator;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Delegator that the calls are passed to.
        /// </summary>
        public ICacheSecureDelegator SecureDelegator
        {
            get
            {
                return this._secureDelegator;
            }
            set
            {
                this._secureDelegator = value;
            }
        }

        #endregion Properties

        #region Interceptor Methods

        /// <summary>
        /// Keeps the credentials passed as init data.
        /// </summary>
        public virtual void OnInit(object initData)
        {
            this._credentials = initData as SecurityCredentials;
        }

        /// <summary>
        /// Returns all entities of a cached type.
        /// </summary>
        public virtual IBOMCollection GetEntities(CachedEntityType entityType)
        {
            return this.SecureDelegator.GetEntities(this._credentials, entityType);
        }

        /// <summary>
        /// Returns the entities of a cached type that the security credentials may see.
        /// </summary>
        public virtual IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials)
        {
            return this.SecureDelegator.GetEntities(this._credentials, entityType, securityCredentials);
        }

        /// <summary>
        /// Returns the entities of a cached type that the security credentials may see and that match the search parameters.
        /// </summary>
        public virtual IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters)
        {
            return this.SecureDelegator.GetEntities(this._credentials, entityType, securityCredentials, searchParameters);
        }

        /// <summary>
        /// Returns one page of the entities of a cached type and their total count.
        /// </summary>
        public virtual IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount)
        {
            return this.SecureDelegator.GetEntities(this._credentials, entityType, securityCredentials, pageSize, pageNumber, out totalEntityCount);
        }

        /// <summary>
        /// Returns one page of the entities of a cached type matching the search parameters and their total count.
        /// </summary>
        public virtual IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount)
        {
            return this.SecureDelegator.GetEntities(this._credentials, entityType, securityCredentials, pageSize, pageNumber, searchParameters, out totalEntityCount);
        }

        /// <summary>
        /// Marks a cached type (or clears the mark) for reloading from the database.
        /// </summary>
        public virtual void SetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue)
        {
            this.SecureDelegator.SetRefreshCacheFlag(this._credentials, entityType, refreshFlagValue);
        }

        /// <summary>
        /// Releases the cached data.
        /// </summary>
        public virtual void Cleanup()
        {
            this.SecureDelegator.Cleanup(this._credentials);
        }

        /// <summary>
        /// Removes the disk cache when it was written for another culture.
        /// </summary>
        public virtual void VerifyCacheLanguageSettings(string cultureName)
        {
            this.SecureDelegator.VerifyCacheLanguageSettings(this._credentials, cultureName);
        }

        /// <summary>
        /// Registers the implementation.
        /// </summary>
        public virtual void OnRegister()
        {
            this.SecureDelegator.OnRegister();
        }

        /// <summary>
        /// Disposes the delegator.
        /// </summary>
        public virtual void OnDispose()
        {
            this.SecureDelegator.OnDispose();
        }

        /// <summary>
        /// Releases the implementation.
        /// </summary>
        public virtual void OnRelease()
        {
            this.SecureDelegator.OnRelease();
        }

        #endregion Interceptor Methods
    }
}
