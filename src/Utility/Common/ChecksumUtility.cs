using System.Text;

namespace BrariVan.Utility.Common
{
    /// <summary>
    /// Checksums of texts.
    /// </summary>
    public static class ChecksumUtility
    {
        private const uint Adler32Modulus = 65521;

        /// <summary>
        /// Gets the Adler-32 checksum of the text's UTF-8 bytes.
        /// </summary>
        public static int GetAdler32Value(string text)
        {
            uint a = 1;
            uint b = 0;

            foreach (byte value in Encoding.UTF8.GetBytes(text))
            {
                a = (a + value) % Adler32Modulus;
                b = (b + a) % Adler32Modulus;
            }
            return unchecked((int)((b << 16) | a));
        }
    }
}
