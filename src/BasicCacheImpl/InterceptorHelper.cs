/*
 * Creates the CacheInterceptor that CacheLocal puts at the head of its call chain. The interceptor
 * type named in the deployment spec is resolved once under a double-checked lock and kept in
 * static fields. Every call then creates a new instance of that type, or a plain CacheInterceptor
 * when none is configured.
 */
using System;

using BrariVan.Utility.Common;
using BrariVan.Framework.ErrorHandling;
using BrariVan.Business.Cache;

namespace BrariVan.Business.Cache.BasicCacheImpl
{
    [global::System.Diagnostics.DebuggerNonUserCode()]
    static class InterceptorHelper
    {
        #region Fields
        private static object _interceptorCreationLock              = new object();
        private static Type _interceptorClassReflectedType     = null;
        private static bool _interceptorClassInitialized            = false;
        #endregion Fields

        #region Static Methods

        /// <summary>
        /// Gets an instance of an interceptor with implementation specific filtering and behavior
        /// </summary>
        /// <returns>Concrete instance of CacheInterceptor</returns>
        public static CacheInterceptor GetInterceptorInstance()
        {
            CacheInterceptor interceptorInstance = null;

            // does the cache have a filtering interceptor defined
            if (_interceptorClassInitialized == false)
            {
                lock (_interceptorCreationLock)
                {
                    if (_interceptorClassInitialized == false)
                    {
                        try
                        {
                            string interceptorClass = Cache.ConfigurationManager.DeploymentSpec.InterceptorClass;

                            // An empty or null setting leaves the type null, which selects the
                            // default interceptor. Since the name goes through Type.GetType, it
                            // must be assembly-qualified unless the type lives in this assembly or
                            // mscorlib.
                            if (ValueUtility.IsNotEmptyOrNullString(interceptorClass))
                            {
                                _interceptorClassReflectedType = Type.GetType(interceptorClass);

                                if (_interceptorClassReflectedType == null)
                                {
                                    throw new CacheException(ErrorCode.ComponentInitializationError, "Service Interceptor type: " + interceptorClass);
                                }
                            }

                            // Stays false when resolution throws, so the next call tries again.
                            _interceptorClassInitialized = true;
                        }
                        catch (BaseException)
                        {
                            throw;
                        }
                        catch (Exception e)
                        {
                            throw new CacheException(e, ErrorCode.ComponentInitializationError, "Service Interceptor");
                        }
                    }
                }
            }

            if (_interceptorClassReflectedType != null)
            {
                // This runs outside the try. A type without a public parameterless constructor, or
                // one not derived from CacheInterceptor, therefore throws without being wrapped in
                // CacheException.
                interceptorInstance = (CacheInterceptor)Activator.CreateInstance(_interceptorClassReflectedType);
            }
            else
            {
                interceptorInstance = new CacheInterceptor();
            }

            return interceptorInstance;
        }
        #endregion Static Methods

    }
}
