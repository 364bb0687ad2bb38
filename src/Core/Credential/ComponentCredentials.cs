using System;

namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Credentials of an authenticated BrariVan component.
    /// </summary>
    [Serializable]
    public class ComponentCredentials : SecurityCredentials
    {
        #region Constructors

        /// <summary>
        /// Creates the credentials of the given component.
        /// </summary>
        /// <param name="componentName">Name of the component.</param>
        public ComponentCredentials(string componentName)
            : base(componentName)
        {
        }

        #endregion Constructors
    }
}
