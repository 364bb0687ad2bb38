using System;

namespace BrariVan.Framework.Component
{
    /// <summary>
    /// Creates a new instance on every call.
    /// </summary>
    public sealed class AlwaysCreateInstanceCreationStrategy : IInstanceCreationStrategy
    {
        #region IInstanceCreationStrategy Members

        /// <summary>
        /// Creates a new instance of the class with the given assembly-qualified name.
        /// </summary>
        public object GetInstance(string className)
        {
            return Activator.CreateInstance(Type.GetType(className, true));
        }

        #endregion IInstanceCreationStrategy Members
    }
}
