using System;

namespace BrariVan.Utility.Common
{
    /// <summary>
    /// Checks on values.
    /// </summary>
    public static class ValueUtility
    {
        /// <summary>
        /// True when the text is null or empty.
        /// </summary>
        public static bool IsEmptyOrNullString(string text)
        {
            return string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// True when the text is neither null nor empty.
        /// </summary>
        public static bool IsNotEmptyOrNullString(string text)
        {
            return !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> naming the argument when the value is null.
        /// </summary>
        public static void AssertNotNullObject(string name, object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
