/*
 * Encrypts strings with AES under one fixed key and decrypts them back. Encrypt puts a fresh
 * random IV in front of the ciphertext and base64-encodes both. Decrypt splits the first block of
 * bytes off as the IV and decrypts the rest, so only text from Encrypt round-trips.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace QuameVio
{
    /// <summary>
    /// AES with a key fixed in code; the text is the base64 of a fresh IV followed by the
    /// ciphertext.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// The 32 UTF-8 bytes give a 256-bit AES key.
        /// </summary>
        private static readonly byte[] Key = Encoding.UTF8.GetBytes("Lannodex-Mivilin-Collection-Key!");

        public static string Encrypt(string plainText)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    // The CryptoStream must be disposed before ToArray so the final padded block
                    // is written. With the default padding, a 5-byte text becomes 16 IV bytes plus
                    // 16 ciphertext bytes, which is 44 base64 characters.
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plainBytes = Encoding.UTF8.GetBytes(plainText ?? string.Empty);
                        crypto.Write(plainBytes, 0, plainBytes.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        public static string Decrypt(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                // BlockSize is 128 bits, so the IV is 16 bytes; input shorter than that makes
                // Array.Copy throw.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(cipherBytes, iv, iv.Length);
                aes.IV = iv;
                using (MemoryStream input = new MemoryStream(cipherBytes, iv.Length, cipherBytes.Length - iv.Length))
                using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
