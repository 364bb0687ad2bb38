using System;
using System.Globalization;

using BrariVan.Core.BOM;
using BrariVan.Core.Configuration;
using BrariVan.Core.Credential;
using BrariVan.Framework.Component;
using BrariVan.Utility.Common.Logging;
using BrariVan.Utility.Filter;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// Base of the Cache component: the contract shared by the local wrapper and the implementation.
    /// </summary>
    public abstract class Cache : IDisposable
    {
        #region Fields

        /// <summary>
        /// Logging category of the Cache service.
        /// </summary>
        protected static readonly LoggingCategory ServiceLoggingCategory = new LoggingCategory("Cache");

        #endregion Fields

        #region Properties

        /// <summary>
        /// Observer notified before and after each cache call.
        /// </summary>
        public abstract AbstractCacheObserver Observer { get; set; }

        /// <summary>
        /// Host serving the cache.
        /// </summary>
        public abstract string Host { get; set; }

        /// <summary>
        /// Port serving the cache.
        /// </summary>
        public abstract int Port { get; set; }

        #endregion Properties

        #region Cache Methods

        /// <summary>
        /// Returns the information describing this instance.
        /// </summary>
        public abstract InstanceInformation GetInstanceInformation();

        /// <summary>
        /// Returns all entities of a cached type.
        /// </summary>
        public abstract IBOMCollection GetEntities(CachedEntityType entityType);

        /// <summary>
        /// Returns the entities of a cached type that the credentials may see.
        /// </summary>
        public abstract IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials);

        /// <summary>
        /// Returns the entities of a cached type that the credentials may see and that match the search parameters.
        /// </summary>
        public abstract IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, FilterParameterCollection searchParameters);

        /// <summary>
        /// Returns one page of the entities of a cached type and their total count.
        /// </summary>
        public abstract IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, out int totalEntityCount);

        /// <summary>
        /// Returns one page of the entities of a cached type matching the search parameters and their total count.
        /// </summary>
        public abstract IBOMCollection GetEntities(CachedEntityType entityType, SecurityCredentials securityCredentials, int pageSize, int pageNumber, FilterParameterCollection searchParameters, out int totalEntityCount);

        /// <summary>
        /// Marks a cached type (or clears the mark) for reloading from the database.
        /// </summary>
        public abstract void SetRefreshCacheFlag(CachedEntityType entityType, bool refreshFlagValue);

        /// <summary>
        /// Releases the cached data.
        /// </summary>
        public abstract void Cleanup();

        /// <summary>
        /// Removes the disk cache when it was written for another culture.
        /// </summary>
        public abstract void VerifyCacheLanguageSettings(string cultureName);

        #endregion Cache Methods

        #region Component Lifecycle

        /// <summary>
        /// Disposes the component.
        /// </summary>
        public abstract void Dispose();

        /// <summary>
        /// Initializes the component with its init data (the credentials).
        /// </summary>
        public abstract void OnInit(object initData);

        /// <summary>
        /// Re-initializes the component.
        /// </summary>
        public abstract void OnReinit(object initData);

        /// <summary>
        /// Called when the component is registered.
        /// </summary>
        public abstract void OnRegister();

        /// <summary>
        /// Called when the component is disposed.
        /// </summary>
        public abstract void OnDispose();

        /// <summary>
        /// Called when the component is released.
        /// </summary>
        public abstract void OnRelease();

        #endregion Component Lifecycle

        #region ConfigurationManager

        /// <summary>
        /// Settings of the "Cache" configuration section.
        /// </summary>
        public static class ConfigurationManager
        {
            private static string GetValue(string parameterName, string attributeName)
            {
                return ConfigurationSection.GetSection("Cache").GetParameter(parameterName).GetAttribute(attributeName).Value;
            }

            /// <summary>
            /// The "General" parameter.
            /// </summary>
            public static class General
            {
                /// <summary>
                /// Minutes between reloads of the non-synchronizable types.
                /// </summary>
                public static int DataRefreshRateInMinutes
                {
                    get { return int.Parse(GetValue("General", "DataRefreshRateInMinutes"), CultureInfo.InvariantCulture); }
                }

                /// <summary>
                /// Minutes between checks of the database change log.
                /// </summary>
                public static int DataSynchronizationRateInMinutes
                {
                    get { return int.Parse(GetValue("General", "DataSynchronizationRateInMinutes"), CultureInfo.InvariantCulture); }
                }

                /// <summary>
                /// Whether the cache is kept on disk and synchronized with the change log.
                /// </summary>
                public static bool EnableDataSynchronization
                {
                    get { return bool.Parse(GetValue("General", "EnableDataSynchronization")); }
                }

                /// <summary>
                /// Change count up to which changes are always applied one by one.
                /// </summary>
                public static int MinimumCountToApplySynchronizationThreshhold
                {
                    get { return int.Parse(GetValue("General", "MinimumCountToApplySynchronizationThreshhold"), CultureInfo.InvariantCulture); }
                }

                /// <summary>
                /// Share of changed entities (percent) past which a type is fully reloaded.
                /// </summary>
                public static int PercentSynchronizationThreshhold
                {
                    get { return int.Parse(GetValue("General", "PercentSynchronizationThreshhold"), CultureInfo.InvariantCulture); }
                }
            }

            /// <summary>
            /// The "DeploymentSpec" parameter.
            /// </summary>
            public static class DeploymentSpec
            {
                /// <summary>
                /// Assembly-qualified name of the implementation class.
                /// </summary>
                public static string ImplementationClass
                {
                    get { return GetValue("DeploymentSpec", "ImplementationClass"); }
                }

                /// <summary>
                /// How implementation instances are created.
                /// </summary>
                public static InstanceCreationStrategyType InstanceCreationStrategy
                {
                    get { return (InstanceCreationStrategyType)Enum.Parse(typeof(InstanceCreationStrategyType), GetValue("DeploymentSpec", "InstanceCreationStrategy")); }
                }

                /// <summary>
                /// Assembly-qualified name of the interceptor class; empty for the default one.
                /// </summary>
                public static string InterceptorClass
                {
                    get { return GetValue("DeploymentSpec", "InterceptorClass"); }
                }
            }
        }

        #endregion ConfigurationManager
    }
}
