using System;
using System.Security.Cryptography;
using System.Text;

namespace Crypt
{
    /// <summary>
    /// Encryption and hashing for security files: AES-256-CBC keyed by the SHA-256 of the key,
    /// an HMAC-SHA256 in the header's hash field, and SHA-256 hex strings for passwords. Encrypt
    /// and Decrypt keep their result until Get copies it out.
    /// </summary>
    public class Crypt
    {
        private const int HeaderLength = 128;
        private const int HashOffset = 4;
        private const int HashLength = 32;
        private const int IvLength = 16;

        private Byte[] result;

        private static Aes createAes(string key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (SHA256 sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
            return aes;
        }

        /// <summary>
        /// Writes a random IV followed by the ciphertext. Returns the length kept, negative on failure.
        /// </summary>
        public int Encrypt(Byte[] data, string key)
        {
            try
            {
                using (Aes aes = createAes(key))
                {
                    aes.GenerateIV();
                    Byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length);
                    result = new Byte[IvLength + cipher.Length];
                    Array.Copy(aes.IV, result, IvLength);
                    Array.Copy(cipher, 0, result, IvLength, cipher.Length);
                    return result.Length;
                }
            }
            catch (Exception)
            {
                result = null;
                return -1;
            }
        }

        /// <summary>
        /// Returns the plain length kept, or -1 when the data is too short, not whole blocks, or its
        /// padding is wrong, which is what a wrong key gives.
        /// </summary>
        public int Decrypt(Byte[] data, string key)
        {
            result = null;
            if (data == null || data.Length < IvLength * 2 || data.Length % IvLength != 0)
            {
                return -1;
            }
            try
            {
                using (Aes aes = createAes(key))
                {
                    Byte[] iv = new Byte[IvLength];
                    Array.Copy(data, iv, IvLength);
                    aes.IV = iv;
                    result = aes.CreateDecryptor().TransformFinalBlock(data, IvLength, data.Length - IvLength);
                    return result.Length;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public bool Get(Byte[] buffer, int size)
        {
            if (result == null || result.Length != size)
            {
                return false;
            }
            Array.Copy(result, buffer, size);
            return true;
        }

        public void Clear()
        {
            result = null;
        }

        private static Byte[] computeHashCode(Byte[] data, string key)
        {
            Byte[] target = (Byte[])data.Clone();
            Array.Clear(target, HashOffset, HashLength);
            using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return hmac.ComputeHash(target);
            }
        }

        /// <summary>
        /// Writes the HMAC of data, with its hash field zeroed, into that field.
        /// </summary>
        public void UpdateHashCode(Byte[] data, string key)
        {
            Array.Copy(computeHashCode(data, key), 0, data, HashOffset, HashLength);
        }

        public bool CheckHashCode(Byte[] data, string key)
        {
            if (data == null || data.Length < HeaderLength)
            {
                return false;
            }
            Byte[] hash = computeHashCode(data, key);
            for (int i = 0; i < HashLength; i++)
            {
                if (hash[i] != data[HashOffset + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Fills hash with the first len characters, as ASCII, of the lowercase hex SHA-256 of the
        /// password.
        /// </summary>
        public void GetHash(Byte[] hash, string password, int len)
        {
            using (SHA256 sha = SHA256.Create())
            {
                StringBuilder hex = new StringBuilder();
                foreach (Byte b in sha.ComputeHash(Encoding.UTF8.GetBytes(password)))
                {
                    hex.Append(b.ToString("x2"));
                }
                Encoding.ASCII.GetBytes(hex.ToString(), 0, len, hash, 0);
            }
        }
    }
}
