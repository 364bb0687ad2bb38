using System;
using System.Security.Cryptography;
using System.Text;

namespace BrariVan.Utility.Encryption
{
    /// <summary>
    /// Creates the passwords with which components authenticate themselves.
    /// </summary>
    public static class ComponentEncryption
    {
        private static readonly byte[] ComponentPasswordKey = Encoding.UTF8.GetBytes("BrariVan.Component.Password.Key");

        /// <summary>
        /// Creates the password of the named component: the Base64 HMAC-SHA256 of its UTF-8 name.
        /// </summary>
        public static string CreateComponentPassword(string componentName)
        {
            return Convert.ToBase64String(HMACSHA256.HashData(ComponentPasswordKey, Encoding.UTF8.GetBytes(componentName)));
        }
    }
}
