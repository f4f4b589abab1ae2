using System;
using System.Security.Cryptography;
using System.Text;

namespace RallaLix.Model.utils
{
    public static class Crypt
    {
        /// <summary>
        /// AES with a key and IV derived from key; the result is Base64.
        /// </summary>
        public static string Encrypt_Symmetric(string text, string key)
        {
            using (SymmetricAlgorithm aes = CreateAlgorithm(key))
            using (ICryptoTransform transform = aes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string Decrypt_Symmetric(string text, string key)
        {
            using (SymmetricAlgorithm aes = CreateAlgorithm(key))
            using (ICryptoTransform transform = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// SHA-1 of the UTF-8 text as lower-case hex.
        /// </summary>
        public static string GetHash_SHA1(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                return StringUtils.FromByteArrayToX2(sha.ComputeHash(Encoding.UTF8.GetBytes(text)));
            }
        }

        private static SymmetricAlgorithm CreateAlgorithm(string key)
        {
            SymmetricAlgorithm aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
            using (MD5 md5 = MD5.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }
    }
}
