using System;

using BrariVan.Framework.ErrorHandling;

namespace BrariVan.Business.Cache
{
    /// <summary>
    /// Error raised by the Cache component.
    /// </summary>
    [Serializable]
    public class CacheException : BaseException
    {
        /// <summary>
        /// Wraps an unexpected exception.
        /// </summary>
        public CacheException(Exception innerException)
            : base(innerException)
        {
        }

        /// <summary>
        /// Wraps an exception with an error code and a message.
        /// </summary>
        public CacheException(Exception innerException, ErrorCode errorCode, string message)
            : base(innerException, errorCode, message)
        {
        }

        /// <summary>
        /// Creates an exception with an error code and a message.
        /// </summary>
        public CacheException(ErrorCode errorCode, string message)
            : base(errorCode, message)
        {
        }
    }
}
