using System;

namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Base class of the credentials a caller presents to a BrariVan component.
    /// </summary>
    [Serializable]
    public abstract class SecurityCredentials
    {
        #region Class Data

        private readonly string _principalName;

        #endregion Class Data

        #region Constructors

        /// <summary>
        /// Creates credentials for the given principal.
        /// </summary>
        /// <param name="principalName">Name of the user or component the credentials stand for.</param>
        protected SecurityCredentials(string principalName)
        {
            this._principalName = principalName;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Name of the user or component the credentials stand for.
        /// </summary>
        public string PrincipalName
        {
            get { return this._principalName; }
        }

        #endregion Properties
    }
}
