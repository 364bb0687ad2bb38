/*
 * Adapts BasicCacheImpl to the secure delegator the CacheInterceptor calls. Each cache call takes
 * the caller's credentials as an extra first argument, places them in the impl's context and
 * forwards the call. It removes them in a finally block, so they are cleared even when the call
 * throws. Lifecycle calls are passed on only while impl is set. Dispose disposes impl only when
 * the AlwaysCreate strategy made it, and in every case drops the reference.
 */
using System;
using BrariVan.Core.Credential;
using BrariVan.Core.BOM;
using BrariVan.Framework.Component;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    [global::System.Diagnostics.DebuggerNonUserCode()]
	internal sealed class CacheSecure : ICacheSecureDelegator, IDisposable
	{
        #region Constructors

        internal CacheSecure(BasicCacheImpl impl)
        {
            this.impl = impl;
        }
        #endregion Constructors

        #region CacheLocal Wrapper

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public IBOMCollection GetEntities(
            SecurityCredentials credentials,
            CachedEntityType entityType)
        {
            // Every forwarding method in this region keeps this order: set the client credentials,
            // call impl, remove the credentials in finally.
            try
            {
	            impl.SetClientCredentialsInContext(credentials);
	            return impl.GetEntities(entityType);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public IBOMCollection GetEntities(
            SecurityCredentials credentials, 
            CachedEntityType entityType, 
            SecurityCredentials securityCredentials)
        {
            // Two credentials travel here: credentials goes into the context as the calling
            // client, while securityCredentials is forwarded to impl as an ordinary argument.
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEntities(entityType, securityCredentials);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public IBOMCollection GetEntities(
            SecurityCredentials credentials, 
            CachedEntityType entityType, 
            SecurityCredentials securityCredentials, 
            FilterParameterCollection searchParameters)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEntities(entityType, securityCredentials, searchParameters);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public IBOMCollection GetEntities(
            SecurityCredentials credentials, 
            CachedEntityType entityType, 
            SecurityCredentials securityCredentials, 
            Int32 pageSize, 
            Int32 pageNumber, 
            out Int32 totalEntityCount)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                // impl assigns the out count, and it is passed back unchanged.
                return impl.GetEntities(entityType, securityCredentials, pageSize, pageNumber, out totalEntityCount);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public IBOMCollection GetEntities(
            SecurityCredentials credentials, 
            CachedEntityType entityType, 
            SecurityCredentials securityCredentials, 
            Int32 pageSize, 
            Int32 pageNumber, 
            FilterParameterCollection searchParameters, 
            out Int32 totalEntityCount)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                return impl.GetEntities(entityType, securityCredentials, pageSize, pageNumber, searchParameters, out totalEntityCount);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public void SetRefreshCacheFlag(
            SecurityCredentials credentials, 
            CachedEntityType entityType, 
            Boolean refreshFlagValue)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.SetRefreshCacheFlag(entityType, refreshFlagValue);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public void Cleanup(SecurityCredentials credentials)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.Cleanup();
            }
             finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode()]
        public void VerifyCacheLanguageSettings(
            SecurityCredentials credentials, 
            String cultureName)
        {
            try
            {
                impl.SetClientCredentialsInContext(credentials);
                impl.VerifyCacheLanguageSettings(cultureName);
            }
            finally
            {
                impl.RemoveClientCredentialsFromContext();
            }
        }

        #endregion CacheLocal Wrapper

        #region IService Wrapper

        /// <summary>
        /// Forwarded without setting credentials in the context.
        /// </summary>
        public InstanceInformation GetInstanceInformation()
        {
            return impl.GetInstanceInformation();
        }

        #endregion IService Wrapper

        #region IDispose
        public void Dispose()
        {
            if (impl != null)
            {
                // An AlwaysCreate impl was made for this wrapper alone, so only it is disposed. An
                // instance from another strategy, such as the singleton, stays alive for other
                // callers.
                if (impl.CreationStrategyType == InstanceCreationStrategyType.AlwaysCreate)
                {
                    impl.OnDispose();
                }

                // Clearing the reference makes a repeated Dispose and any later OnReinit,
                // OnRegister or OnRelease do nothing.
                impl = null;
            }
        }
        #endregion IDispose

        #region IComponentDelegator
        /// <summary>
        /// Does nothing: CacheLocal has already fetched, and where its strategy calls for it
        /// initialized, the impl before building this wrapper.
        /// </summary>
        public void OnInit(Object initData)
        {

        }

        public void OnReinit(Object initData)
        {
            if (impl != null)
            {
                impl.OnReinit(initData);
            }
        }

        public void OnRegister()
        {
            if (impl != null)
            {
                impl.OnRegister();
            }
        }

        public void OnDispose()
        {
            // Disposal and the OnDispose lifecycle call share one path.
            Dispose();
        }

        public void OnRelease()
        {
            if (impl != null)
            {
                impl.OnRelease();
            }
        }
        #endregion IComponentDelegator

        private BasicCacheImpl impl;
	}
}
