using System;
using System.Security.Cryptography;

namespace TORLATIA.Util
{
    /// <summary>
    /// The packet cipher: AES in CBC mode keyed by the packet serial, carried as Base64 text.
    /// </summary>
    public static class Encryptor
    {
        public static string EncryptB64(byte[] data, long key)
        {
            using (Aes aes = Create(key))
            {
                return Convert.ToBase64String(aes.EncryptCbc(data, aes.IV));
            }
        }

        public static byte[] DecryptB64(string text, long key)
        {
            using (Aes aes = Create(key))
            {
                return aes.DecryptCbc(Convert.FromBase64String(text), aes.IV);
            }
        }

        private static Aes Create(long key)
        {
            byte[] hash = SHA256.HashData(BitConverter.GetBytes(key));
            Aes aes = Aes.Create();
            aes.Key = hash;
            aes.IV = MD5.HashData(hash);
            return aes;
        }
    }
}
