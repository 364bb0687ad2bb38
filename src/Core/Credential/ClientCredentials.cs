using System;

namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Credentials of a user of the client application.
    /// </summary>
    [Serializable]
    public class ClientCredentials : SecurityCredentials
    {
        #region Constructors

        /// <summary>
        /// Creates the credentials of the given user.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        public ClientCredentials(string userName)
            : base(userName)
        {
        }

        #endregion Constructors
    }
}
