/*
 * Acts as the in-process front end of the cache component. Each public cache call is passed to a
 * CacheInterceptor, whose secure delegator is a CacheSecure wrapping a BasicCacheImpl. OnInit must
 * run first: it stores the credentials and builds that chain. It picks the BasicCacheImpl through
 * an instance creation strategy that is read from configuration once and kept in static fields
 * shared by every CacheLocal. OnRegister, OnDispose, OnRelease and singleton re-initialization
 * take one static lock, so these steps are serialized across all instances.
 */
using System;

using BrariVan.Business.Cache;
using BrariVan.Business.Cache.BasicCacheImpl;
using BrariVan.Core.Configuration;
using BrariVan.Core.BOM;
using BrariVan.Core.Credential;
using BrariVan.Deployment.Common;
using BrariVan.Framework.Component;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Utility.Common;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    /// <summary>
    /// Debuggers step over this class's code by default.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode()]
    public sealed class CacheLocal : Cache
    {
        #region Fields

        /// <summary>
        /// One lock shared by every instance; it guards the static strategy fields as well as the
        /// lifecycle calls.
        /// </summary>
        private static object ObjectLock = new object();

        /// <summary>
        /// Implementation class name from the deployment spec, set on first initialization and
        /// passed to the strategy's GetInstance on every later call.
        /// </summary>
        private static string ImplementationClassName;
        /// <summary>
        /// Static warn-once switches: after a failed dispose or release has been logged, later
        /// failures stay silent until a successful call sets the switch back to true. They are
        /// shared by all instances.
        /// </summary>
        private static Boolean _logOnDisposeError  = true;
        private static Boolean _logOnReleaseError = true;

        /// <summary>
        /// Built lazily by GetInstanceInformation and then returned to every instance.
        /// </summary>
        private static InstanceInformation InstanceInfo;

        /// <summary>
        /// Strategy that hands out BasicCacheImpl instances; IsCreationStrategyInitialized turns
        /// true only after CreationStrategy and ImplementationClassName have been loaded.
        /// </summary>
        private static IInstanceCreationStrategy CreationStrategy;
        private static Boolean IsCreationStrategyInitialized = false;

        /// <summary>
        /// Set by Dispose(bool), so a second Dispose or the finalizer does nothing.
        /// </summary>
        private Boolean _disposed;
        /// <summary>
        /// Credentials from OnInit, passed to the interceptor and to BasicCacheImpl.OnInit, and
        /// reused by OnReinit.
        /// </summary>
        private SecurityCredentials _credentials;
        /// <summary>
        /// Head of the call chain: null until OnInit and again after OnDispose. A wrapper call made
        /// then hits the null reference and surfaces as a CacheException.
        /// </summary>
        private CacheInterceptor _interceptor;
        private AbstractCacheObserver _observer;

        /// <summary>
        /// Filled on first read of ImplementationAssemblyVersion and kept per instance.
        /// </summary>
        private string _implementationAssemblyVersion;
        #endregion Fields

        #region Properties

        public override AbstractCacheObserver Observer
        {
            get
            {
                return _observer;
            }
            set
            {
                _observer = value;
            }
        }
        
        /// <summary>
        /// Always the local machine name; the setter ignores its value.
        /// </summary>
        public override string Host
        {
            get
            {
                return Environment.MachineName;
            }

            set
            {}
        }

        /// <summary>
        /// Fixed at -1; the setter ignores its value.
        /// </summary>
        public override int Port
        {
            get
            {
                return -1;
            }
            
            set
            {}
        }

        /// <summary>
        /// InstanceInfo is static, so the first caller's class name and assembly version fill the
        /// description every instance returns. ImplementationClassName is set during OnInit, so a
        /// call before any OnInit caches a null class name.
        /// </summary>
        public override InstanceInformation GetInstanceInformation()
        {
            if (InstanceInfo == null)
            {
                InstanceInfo = new InstanceInformation(
                    "N/A", "Cache", "Component", "N/A", "localhost", "N/A", "N/A", //Don't localize
                    ImplementationClassName,
                    ComponentInstanceType.Local.ToString(),
                    this.ImplementationAssemblyVersion);
            }

            return InstanceInfo;
        }

        private string ImplementationAssemblyVersion
        {
            get
            {
                if (_implementationAssemblyVersion == null)
                {
                    _implementationAssemblyVersion = SystemUtility.GetAssemblyVersionAsString(this);
                }
                return _implementationAssemblyVersion;
            }
        }
        #endregion Properties

        #region Construction

        public CacheLocal() { }

        #region Basic Optimized Disposal

        ~CacheLocal() 
        {
                this.Dispose(false);
        }

        #endregion //Basic Optimized Disposal

        #endregion Construction

        #region CacheLocal Impl Wrapper

        /// <summary>
        /// All wrapper methods follow the same steps: optional observer Pre hook, interceptor call,
        /// optional Post hook, trace out. If any step throws, TraceOut is skipped.
        /// BaseException-derived errors pass unchanged, and anything else is wrapped in a
        /// CacheException.
        /// </summary>
        public override IBOMCollection GetEntities(CachedEntityType entityType)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreGetEntities(entityType);
                }

                IBOMCollection entities = _interceptor.GetEntities(entityType);

                if (this.Observer != null)
                {
                    this.Observer.PostGetEntities(entityType);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
                return entities;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        public override IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreGetEntities(entityType, securityCredentials);
                }

                IBOMCollection entities = _interceptor.GetEntities(entityType, securityCredentials);

                if (this.Observer != null)
                {
                    this.Observer.PostGetEntities(entityType, securityCredentials);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
                return entities;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        public override IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreGetEntities(entityType, securityCredentials, searchParameters);
                }

                IBOMCollection entities = _interceptor.GetEntities(entityType, securityCredentials, searchParameters);

                if (this.Observer != null)
                {
                    this.Observer.PostGetEntities(entityType, securityCredentials, searchParameters);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
                return entities;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        /// <summary>
        /// totalEntityCount is an out argument in all three calls, so each one assigns it. With an
        /// observer set, the caller receives the value PostGetEntities writes, not the
        /// interceptor's.
        /// </summary>
        public override IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, Int32 pageSize, Int32 pageNumber, out Int32 totalEntityCount)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreGetEntities(entityType, securityCredentials, pageSize, pageNumber, out totalEntityCount);
                }

                IBOMCollection entities = _interceptor.GetEntities(entityType, securityCredentials, pageSize, pageNumber, out totalEntityCount);

                if (this.Observer != null)
                {
                    this.Observer.PostGetEntities(entityType, securityCredentials, pageSize, pageNumber, out totalEntityCount);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
                return entities;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        /// <summary>
        /// Same out-argument order as the paged overload above: when an observer is present, its
        /// Post hook writes the final count.
        /// </summary>
        public override IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, 
                                                     Int32 pageSize, Int32 pageNumber, FilterParameterCollection searchParameters, out Int32 totalEntityCount)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreGetEntities(entityType, securityCredentials, pageSize, pageNumber, searchParameters, out totalEntityCount);
                }

                IBOMCollection entities = _interceptor.GetEntities(entityType, securityCredentials, pageSize, pageNumber, searchParameters, out totalEntityCount);

                if (this.Observer != null)
                {
                    this.Observer.PostGetEntities(entityType, securityCredentials, pageSize, pageNumber, searchParameters, out totalEntityCount);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
                return entities;
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        public override void SetRefreshCacheFlag(CachedEntityType entityType, Boolean refreshFlagValue)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreSetRefreshCacheFlag(entityType, refreshFlagValue);
                }

                _interceptor.SetRefreshCacheFlag(entityType, refreshFlagValue);

                if (this.Observer != null)
                {
                    this.Observer.PostSetRefreshCacheFlag(entityType, refreshFlagValue);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        public override void Cleanup()
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreCleanup();
                }

                _interceptor.Cleanup();

                if (this.Observer != null)
                {
                    this.Observer.PostCleanup();
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        public override void VerifyCacheLanguageSettings(String cultureName)
        {
            try
            {
                Stopwatch ServiceTime = Log.TraceIn(ServiceLoggingCategory);
                if (this.Observer != null)
                {
                    this.Observer.PreVerifyCacheLanguageSettings(cultureName);
                }
                
                _interceptor.VerifyCacheLanguageSettings(cultureName);

                if (this.Observer != null)
                {
                    this.Observer.PostVerifyCacheLanguageSettings(cultureName);
                }
                Log.TraceOut(ServiceLoggingCategory, ServiceTime);
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CacheException(e);
            }
        }

        #endregion CacheLocal Impl Wrapper       

        #region IDisposable

        /// <summary>
        /// Client-called dispose method
        /// </summary>
        public override void Dispose()
        {
            // Runs the shared disposal path, then stops the finalizer from repeating it.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Actual dispose method
        /// </summary>
        /// <param name="disposeManagedResources">
        ///     True to clean managed and unmanaged resources, 
        ///     false to clean only unmanaged resources.
        /// </param>
        private void Dispose(Boolean disposeManagedResources)
        {
            if(this._disposed)
            {
	            return;
            }

            // Disposal goes through OnDispose, so it detaches the interceptor and observer under
            // the static lock, whether it comes from Dispose or from the finalizer.
            this.OnDispose();
            this._disposed = true;
        }
        #endregion IDisposable

        #region IComponentDelegator

        public override void OnInit(Object initData)
        {
            // The cast runs before the try, so initData that is not SecurityCredentials throws
            // InvalidCastException without being wrapped. Null passes the cast.
            _credentials = (SecurityCredentials)initData;

            try
            {
                this.InitializeInterceptorInstance();
            }
            catch (BaseException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any non-framework failure while building the chain is reported as a component
                // initialization error for CacheLocal.
                throw new CacheException(e, ErrorCode.ComponentInitializationError, "CacheLocal");
            }
        }

        public override void OnReinit(Object initData)
        {
            // Re-initialize the Singleton, if applicable
            if (IsCreationStrategyInitialized && CreationStrategy is SingletonInstanceCreationStrategy)
            {
                // Only a loaded singleton is re-initialized, and it receives the credentials
                // stored by this instance's OnInit, not initData. Other strategies make this call
                // do nothing.
                lock (ObjectLock)
                {
                    BasicCacheImpl basicCacheImpl = (BasicCacheImpl)CreationStrategy.GetInstance(ImplementationClassName);
                    basicCacheImpl.OnReinit(_credentials);
                }
            }
        }

        /// <summary>
        /// Initializes the service
        /// </summary>
        private void InitializeInterceptorInstance()
        {
            // Builds the chain interceptor, then CacheSecure, then BasicCacheImpl. The interceptor
            // is initialized with the credentials before CacheSecure is attached as its secure
            // delegator.
            BasicCacheImpl basicCacheImpl = this.GetImplementationInstance();

            ICacheSecureDelegator cacheSecure = new CacheSecure(basicCacheImpl);
            // Each CacheLocal gets its own new interceptor instance.
            _interceptor = InterceptorHelper.GetInterceptorInstance();
            _interceptor.OnInit(_credentials);

            _interceptor.SecureDelegator = cacheSecure;
        }

        private BasicCacheImpl GetImplementationInstance()
        {
            BasicCacheImpl basicCacheImpl = null;

            // Read on every call and written onto the returned instance at the end.
            InstanceCreationStrategyType instanceCreationStrategyType = ConfigurationManager.DeploymentSpec.InstanceCreationStrategy;

            // Double-checked lock: the unlocked test skips the lock once the strategy is loaded,
            // and the locked test keeps two first callers from both loading it.
            if (IsCreationStrategyInitialized == false)
            {
                lock (ObjectLock)
                {
                    if (IsCreationStrategyInitialized == false)
                    {
                        ImplementationClassName = ConfigurationManager.DeploymentSpec.ImplementationClass;
                        ConfigurationSection componentFrameworkConfigurationSection = RampComponentConfiguration.GetComponentFrameworkConfigurationSection();
                        // The parameter name is the enum name plus InstanceCreationStrategy, so
                        // AlwaysCreate looks up AlwaysCreateInstanceCreationStrategy. Its Class
                        // attribute holds a type name that Type.GetType resolves and Activator
                        // instantiates. An unresolved name gives a null type, Activator then
                        // throws, and OnInit wraps that as a CacheException.
                        string icsClass = componentFrameworkConfigurationSection.GetParameter(Enum.GetName(typeof(InstanceCreationStrategyType), instanceCreationStrategyType) + "InstanceCreationStrategy").GetAttribute("Class").Value;
                        Type strategyClass = Type.GetType(icsClass);

                        CreationStrategy = (IInstanceCreationStrategy)Activator.CreateInstance(strategyClass);

                        Log.Debug(ServiceLoggingCategory, "Using " + CreationStrategy + " to obtain instance of BasicCacheImpl");
                    }

                    // A strategy that could not be created stops initialization with
                    // ComponentInitializationError.
                    if (CreationStrategy == null)
                    {
                        throw new CacheException(ErrorCode.ComponentInitializationError, "Cache Strategy");
                    }

                    // A singleton is fetched and initialized here, under the lock. Later callers
                    // get it through GetInstance below without another OnInit.
                    if (CreationStrategy is SingletonInstanceCreationStrategy)
                    {
                        basicCacheImpl = (BasicCacheImpl)CreationStrategy.GetInstance(ImplementationClassName);
                        basicCacheImpl.OnInit(_credentials);
                    }

                    // Set last, so other threads skip the locked block only once the strategy and
                    // class name are in place.
                    IsCreationStrategyInitialized = true;
                }
            }

            // Any call that did not just initialize a singleton asks the strategy for an instance.
            // Only AlwaysCreate instances, new on each call, get OnInit here; instances from other
            // strategies get none.
            if (basicCacheImpl == null)
            {
                basicCacheImpl = (BasicCacheImpl)CreationStrategy.GetInstance(ImplementationClassName);

                if (CreationStrategy is AlwaysCreateInstanceCreationStrategy)
                {
                    basicCacheImpl.OnInit(_credentials);
                }
            }

            // CacheSecure.Dispose reads this to decide whether to dispose the instance.
            basicCacheImpl.CreationStrategyType = instanceCreationStrategyType;

            return basicCacheImpl;
        }

        public override void OnRegister()
        {
            lock (ObjectLock)
            {
                try
                {
                    _interceptor.OnRegister();
                }
                catch (BaseException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new CacheException(e);
                }
            }
        }

        /// <summary>
        /// The finally block clears the interceptor and observer even when the interceptor's
        /// dispose fails. For example, if three instances fail in a row, only the first logs a
        /// warning; the next successful dispose re-arms logging.
        /// </summary>
        public override void OnDispose()
        {
            lock (ObjectLock)
            {
                try
                {
                    try
                    {
                        if (_interceptor != null)
                        {
                            _interceptor.OnDispose();
                        }
                        _logOnDisposeError = true;
                    }
                    catch (Exception e)
                    {
                        if (_logOnDisposeError == true)
                        {
                            Log.Warn(ServiceLoggingCategory, "Problems disposing Local Wrapper. Details: " + e.Message);
                            _logOnDisposeError = false;
                        }
                    }
                }
                finally
                {
                    _interceptor = null;
                    this.Observer = null;
                }
            }
        }

        /// <summary>
        /// Unlike OnDispose, this keeps the interceptor reference; failures are swallowed after at
        /// most one warning, using the same warn-once switch scheme.
        /// </summary>
        public override void OnRelease()
        {
            lock (ObjectLock)
            {
                try
                {
                    if (_interceptor != null)
                    {
                        _interceptor.OnRelease();
                    }
                    _logOnReleaseError = true;
                }
                catch (Exception e)
                {
                    if (_logOnReleaseError == true)
                    {
                        Log.Warn(ServiceLoggingCategory, "Problems releasing Local Wrapper. Details: " + e.Message);
                        _logOnReleaseError = false;
                    }
                }
            }
        }

        #endregion IComponentDelegator
    }
}
