/*
 * Encrypts a string to bytes and decrypts such bytes back to the string, using one fixed key and
 * IV held as Base64 text. Both methods build a new RijndaelManaged with those values on every
 * call, so output from EncryptStringToBytes_Aes is read back by DecryptStringFromBytes_Aes with
 * the same key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using UnityEngine;

namespace Utils
{
    /// <summary>
    /// This sample uses a text string and a Rijndael key to
    /// create an encrypted string.  The string can
    /// then be decrypted using the same key value used to encrypt the
    /// data.
    /// </summary>
    public static class AesCryptoUtils
    {
        /// <summary>
        /// The key and IV are decoded from Base64 on every call. The decoded lengths must be valid
        /// key and block sizes, or the assignment throws.
        /// </summary>
        private static string m_aesKey = "xAq+lqJ5EFvMJS8b1hkyKNpK/dDP3cFxQAzwCrGtGey=";
        private static string m_aesIV = "dqlvB3pdaouCYKKMyuhkBg==";

        public static byte[] EncryptStringToBytes_Aes(string plainText)
        {
            // An empty string is rejected with the same exception as null.
            if (plainText == null || plainText.Length <= 0)
            {
                throw new ArgumentNullException("plainText");
            }

            byte[] encrypted;
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Convert.FromBase64String(m_aesKey);
                rijAlg.IV = Convert.FromBase64String(m_aesIV);

                ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        // The StreamWriter encodes the text as UTF-8. Disposing it also disposes
                        // the CryptoStream, which writes the final padded block.
                        using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                        {
                            swEncrypt.Write(plainText);
                        }
                        // The array is read after the writer is disposed so that the final block
                        // is included. MemoryStream.ToArray still works after the stream is
                        // closed.
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }
            return encrypted;
        }

        public static string DecryptStringFromBytes_Aes(byte[] cipherText)
        {
            if (cipherText == null || cipherText.Length == 0)
            {
                throw new ArgumentNullException("cipherText");
            }

            string plainText = null;
            using (RijndaelManaged rijAlg = new RijndaelManaged())
            {
                rijAlg.Key = Convert.FromBase64String(m_aesKey);
                rijAlg.IV = Convert.FromBase64String(m_aesIV);

                ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

                using (MemoryStream msDecrypt = new MemoryStream(cipherText))
                {
                    using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                        {
                            // Reading to the end strips the padding. A wrong key or damaged input
                            // usually makes that step fail with a CryptographicException.
                            plainText = srDecrypt.ReadToEnd();
                        }
                    }
                }
            }
            return plainText;
        }
    }
}
