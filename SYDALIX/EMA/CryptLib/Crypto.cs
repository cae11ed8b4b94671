using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EMA.CryptLib
{
    /// <summary>
    /// Encrypts the passwords kept on the device (offline and fingerprint login): AES-256 in CBC mode with a
    /// random IV per value, the key derived from the app's secret with PBKDF2. The result is Base64 of IV + cipher text.
    /// </summary>
    public static class Crypto
    {
        #region Variable declaration

        private const string Secret = "SYDALIX.EMA.CryptLib.LocalCredentials";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("SYDALIX-Salt-2020");
        private const int Iterations = 10000;
        private const int KeySize = 32;
        private const int IvSize = 16;

        /// <summary>
        /// Lazy derives the key once per process, on first use, so the 10000 PBKDF2 iterations are
        /// not paid per call. Changing Secret, Salt, Iterations or KeySize makes every stored value
        /// decrypt to "".
        /// </summary>
        private static readonly Lazy<byte[]> Key = new Lazy<byte[]>(() =>
            Rfc2898DeriveBytes.Pbkdf2(Secret, Salt, Iterations, HashAlgorithmName.SHA256, KeySize));

        #endregion

        /// <summary>
        /// Encrypts the text; null stays null.
        /// </summary>
        public static string Encrypt(string plainText)
        {
            if (plainText == null)
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                aes.Key = Key.Value;
                // A new IV per call means the same password encrypts to different text each time.
                // Values can only be compared after decrypting.
                aes.GenerateIV();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                using (var output = new MemoryStream())
                {
                    // The IV goes first and unencrypted; Decrypt reads it back from the first 16
                    // bytes.
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (var encryptor = aes.CreateEncryptor())
                    using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        var bytes = Encoding.UTF8.GetBytes(plainText);
                        cryptoStream.Write(bytes, 0, bytes.Length);
                        // FlushFinalBlock writes the PKCS7-padded last block before output is
                        // read.
                        cryptoStream.FlushFinalBlock();
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts a text made by Encrypt; an empty text when it cannot be decrypted.
        /// </summary>
        public static string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return string.Empty;
            }
            try
            {
                var data = Convert.FromBase64String(cipherText);
                // Encrypt's output always has at least one cipher block after the 16-byte IV.
                if (data.Length <= IvSize)
                {
                    return string.Empty;
                }
                using (var aes = Aes.Create())
                {
                    aes.Key = Key.Value;
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    var iv = new byte[IvSize];
                    Array.Copy(data, iv, IvSize);
                    aes.IV = iv;
                    using (var decryptor = aes.CreateDecryptor())
                    {
                        var plain = decryptor.TransformFinalBlock(data, IvSize, data.Length - IvSize);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
