using System;

namespace BrariVan.Framework.ErrorHandling
{
    /// <summary>
    /// Base class of the exceptions raised by BrariVan components; carries an <see cref="ErrorCode"/>.
    /// </summary>
    [Serializable]
    public class BaseException : Exception
    {
        #region Fields

        private readonly ErrorCode _errorCode;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Wraps an unexpected exception (code <see cref="ErrorHandling.ErrorCode.Unknown"/>, the inner exception's message).
        /// </summary>
        public BaseException(Exception innerException)
            : this(innerException, ErrorCode.Unknown, innerException.Message)
        {
        }

        /// <summary>
        /// Creates an exception with the given code and message.
        /// </summary>
        public BaseException(ErrorCode errorCode, string message)
            : base(message)
        {
            this._errorCode = errorCode;
        }

        /// <summary>
        /// Wraps an exception with the given code and message.
        /// </summary>
        public BaseException(Exception innerException, ErrorCode errorCode, string message)
            : base(message, innerException)
        {
            this._errorCode = errorCode;
        }

        #endregion Construction

        #region Properties

        /// <summary>
        /// The code of the error.
        /// </summary>
        public ErrorCode ErrorCode
        {
            get { return this._errorCode; }
        }

        #endregion Properties
    }
}
