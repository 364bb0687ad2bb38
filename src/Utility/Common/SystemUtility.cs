using System;

namespace BrariVan.Utility.Common
{
    /// <summary>
    /// Facts about the running process.
    /// </summary>
    public static class SystemUtility
    {
        /// <summary>
        /// The managed id of the current thread.
        /// </summary>
        public static int CurrentThreadId
        {
            get { return Environment.CurrentManagedThreadId; }
        }

        /// <summary>
        /// Gets the version of the assembly that defines the object's type.
        /// </summary>
        public static string GetAssemblyVersionAsString(object obj)
        {
            return obj.GetType().Assembly.GetName().Version.ToString();
        }
    }
}
