using System;
using System.Security.Cryptography;
using System.Text;

using BrariVan.Core.Configuration;

namespace BrariVan.Utility.Encryption
{
    /// <summary>
    /// Creates the passwords with which components authenticate themselves.
    /// </summary>
    public static class ComponentEncryption
    {
        /// <summary>
        /// The secret key of the component passwords (Security/ComponentAuthentication/PasswordKey), set per installation.
        /// </summary>
        private static byte[] ComponentPasswordKey
        {
            // Read on every call, so a changed setting applies to the next password; the tests
            // rely on this.
            get { return Encoding.UTF8.GetBytes(ConfigurationSection.GetSection("Security").GetParameter("ComponentAuthentication").GetAttribute("PasswordKey").Value); }
        }

        /// <summary>
        /// Creates the password of the named component: the Base64 HMAC-SHA256 of its UTF-8 name.
        /// </summary>
        public static string CreateComponentPassword(string componentName)
        {
            // The same name and key always give the same password, which is what lets Authenticate
            // check it by recomputing.
            return Convert.ToBase64String(HMACSHA256.HashData(ComponentPasswordKey, Encoding.UTF8.GetBytes(componentName)));
        }
    }
}
