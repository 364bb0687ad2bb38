using System;

namespace BrariVan.Core.Credential
{
    /// <summary>
    /// Thrown when the credentials of the current call cannot be found in the context.
    /// </summary>
    public class CredentialsNotInContextException : Exception
    {
        #region Class Data

        private readonly CredentialsErrorCode _errorCode;

        #endregion Class Data

        #region Constructors

        /// <summary>
        /// Creates the exception for the given reason.
        /// </summary>
        /// <param name="errorCode">Why the credentials are missing.</param>
        public CredentialsNotInContextException(CredentialsErrorCode errorCode)
            : base("Credentials not in context: " + errorCode)
        {
            this._errorCode = errorCode;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Why the credentials are missing.
        /// </summary>
        public CredentialsErrorCode ErrorCode
        {
            get { return this._errorCode; }
        }

        #endregion Properties
    }
}
