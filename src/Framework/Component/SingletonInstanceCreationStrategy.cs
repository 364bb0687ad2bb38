using System;
using System.Collections.Generic;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Creates one instance per class name for the whole process and returns it on every call.
    /// </summary>
    public sealed class SingletonInstanceCreationStrategy : IInstanceCreationStrategy
    {
        #region Fields

        private static readonly Dictionary<string, object> _instances = new Dictionary<string, object>();
        private static readonly object _instancesLock = new object();

        #endregion Fields

        #region IInstanceCreationStrategy Members

        /// <summary>
        /// Gets the process-wide instance of the class with the given assembly-qualified name, creating it the first time.
        /// </summary>
        public object GetInstance(string className)
        {
            lock (_instancesLock)
            {
                object instance;

                if (!_instances.TryGetValue(className, out instance))
                {
                    instance = Activator.CreateInstance(Type.GetType(className, true));
                    _instances[className] = instance;
                }
                return instance;
            }
        }

        #endregion IInstanceCreationStrategy Members
    }
}
