using System.Security.Cryptography;
using System.Text;


namespace BelsaRel.Tools
{
    /// <summary>
    /// Provides routines for encrypting and decrypting data
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// Performs basic encryption/decryption on an input string using the provided key
        /// </summary>
        /// <param name="input"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string XorCipher(string input, string key)
        {
            // An empty key must be caught here, since key[i % key.Length] would otherwise divide
            // by zero.
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(key))
                return input;

            string output = "";
            // The key repeats cyclically; with a 3-character key, input positions 0,1,2,3,4 use
            // key characters 0,1,2,0,1. Running the output through again with the same key
            // restores the input, because XOR undoes itself.
            for (int i = 0; i < input.Length; i++)
                output += ((char)(input[i] ^ key[i % key.Length])).ToString();
            return output;
        }

        /// <summary>
        /// Create a SHA1 Hash from the specified text string
        /// </summary>
        /// <param name="hashSource"></param>
        /// <returns></returns>
        public static string CreateAsciiSha1Hash(string hashSource)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                // ASCII turns every non-ASCII character into '?', so different texts can produce
                // the same hash; null input throws here.
                byte[] bytes = Encoding.ASCII.GetBytes(hashSource);
                byte[] hashBytes = sha1.ComputeHash(bytes);
                return Encryption.ToHexString(hashBytes);
            }
        }

        /// <summary>
        /// Creates an MD5 hash from the text provided
        /// </summary>
        /// <param name="hashSource"></param>
        public static string CreateMd5Hash(string hashSource)
        {
            // Allow null strings to be provided
            if (hashSource == null)
                return null;

            // Create the MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                // UTF-8, unlike the SHA1 method, keeps non-ASCII characters distinct.
                byte[] bytes = Encoding.UTF8.GetBytes(hashSource);
                byte[] hashBytes = md5.ComputeHash(bytes);
                return Encryption.ToHexString(hashBytes);
            }
        }

        /// <summary>
        /// Create a hex string from a byte array
        /// </summary>
        /// <param name="bytes"></param>
        private static string ToHexString(byte[] bytes)
        {
            StringBuilder hexString = new StringBuilder();
            // "x2" gives two lowercase digits per byte, so a 20-byte SHA1 hash becomes 40
            // characters and a 16-byte MD5 hash 32.
            for (int i = 0; i < bytes.Length; i++)
                hexString.Append(bytes[i].ToString("x2"));

            return hexString.ToString();
        }
    }
}
