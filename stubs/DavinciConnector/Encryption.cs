// Stands in for the server connector library's encryption helper (DavinciConnector.Encryption):
// AES with the app's shared key, used by FilePersistence.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DavinciConnector
{
    public static partial class Encryption
    {
        /// <summary>
        /// "0a1B..." to its bytes. Throws on an odd length or a non-hex character.
        /// </summary>
        public static byte[] StringToByteArray(string hex)
        {
            if (hex == null)
            {
                throw new ArgumentNullException("hex");
            }
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("Hex string has an odd length");
            }
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// AES-CBC with a random IV written in front of the cipher text. A key that is not 16, 24
        /// or 32 bytes long is hashed to 32 bytes.
        /// </summary>
        public static byte[] Encrypt(byte[] plain, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = NormaliseKey(key);
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                        output.Write(cipher, 0, cipher.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        /// <summary>
        /// Reverses Encrypt. Throws CryptographicException on a wrong key or damaged data.
        /// </summary>
        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = NormaliseKey(key);
                int ivLength = aes.BlockSize / 8;
                if (data == null || data.Length < ivLength)
                {
                    throw new CryptographicException("Encrypted data is too short");
                }
                byte[] iv = new byte[ivLength];
                Array.Copy(data, iv, ivLength);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                }
            }
        }

        public static byte[] EncryptString(string text, byte[] key)
        {
            return Encrypt(Encoding.UTF8.GetBytes(text), key);
        }

        public static string DecryptString(byte[] data, byte[] key)
        {
            return Encoding.UTF8.GetString(Decrypt(data, key));
        }

        private static byte[] NormaliseKey(byte[] key)
        {
            if (key != null && (key.Length == 16 || key.Length == 24 || key.Length == 32))
            {
                return key;
            }
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(key ?? new byte[0]);
            }
        }
    }
}
