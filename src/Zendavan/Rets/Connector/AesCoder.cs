using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Provides a service of the AES encryption/decryption scheme.
    /// </summary>
    /// <remarks>
    /// Encryption is un-keyed based. The recipient is presumed to know what key was used to encode the data.
    /// </remarks>
    public class AesCoder : IDEScoder
    {
        /// <summary>
        /// The key text is kept as given; each call turns it into the AES key through GetBytes.
        /// </summary>
        private readonly string key;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">The key.</param>
        public AesCoder(string key)
        {
            this.key = key ?? throw new ArgumentNullException(nameof(key));
        }

        /// <summary>
        /// Encrypts a specified text.
        /// </summary>
        /// <param name="txt">The text to encrypt.</param>
        /// <returns>The encrypted text.</returns>
        public string Encrypt(string txt)
        {
            // UTF-32 must match the decoding in Decrypt. It takes four bytes per char.
            var txtBytes = Encoding.UTF32.GetBytes(txt);
            var aes = new AesCryptoServiceProvider();
            // The largest legal AES key size, 256 bits, gives a 32-byte key made by repeating the
            // key text.
            aes.Key = GetBytes(aes.LegalKeySizes[0].MaxSize, key);
            // A fresh random IV on each call makes equal texts encrypt differently. The IV goes
            // into the output for Decrypt.
            aes.GenerateIV();

            using (var ms = new MemoryStream())
            {
                // Layout before Base64: one IV length byte, the IV (16 bytes for AES), then the
                // ciphertext. The "!A" prefix marks this format.
                ms.Write(new[] { (byte)aes.IV.Length }, 0, 1);
                ms.Write(aes.IV, 0, aes.IV.Length);
                using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(txtBytes, 0, txtBytes.Length);
                    // Closing the crypto stream writes the final padded block. ToArray still works
                    // on a closed MemoryStream.
                    cs.Close();
                    ms.Close();
                    return "!A" + Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Decrypts a specified string.
        /// </summary>
        /// <param name="code">The encrypted text.</param>
        /// <returns>The decrypted text or null if attempt to decrypt with this algorithm has failed.</returns>
        public string Decrypt(string code)
        {
            // Text without the "!A" prefix returns null, meaning this format does not apply.
            if (!code.StartsWith("!A"))
            {
                return null;
            }

            var txtEncryptedBytes = Convert.FromBase64String(code.SubString(2));
            // This is the length byte written by Encrypt. The ciphertext starts after the IV.
            var ivLength = (int)txtEncryptedBytes[0];
            var iv = new byte[ivLength];
            Array.Copy(txtEncryptedBytes, 1, iv, 0, ivLength);
            var offset = 1 + ivLength;

            var aes = new AesCryptoServiceProvider();
            // The key must be derived exactly as in Encrypt.
            aes.Key = GetBytes(aes.LegalKeySizes[0].MaxSize, key);
            aes.IV = iv;

            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(txtEncryptedBytes, offset, txtEncryptedBytes.Length - offset);
                    cs.Flush();
                    cs.Close();
                    ms.Close();
                    var txtDecryptedBytes = ms.GetBuffer();
                    return Encoding.UTF32.GetString(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Returns length/8 bytes by cycling through word, keeping only the low 8 bits of each
        /// char. With length 256 and word "abc" the result is 32 bytes: a,b,c,a,b,c,... A null or
        /// empty word throws.
        /// </summary>
        private static byte[] GetBytes(int length, string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                throw new ArgumentNullException(nameof(word));
            }
            length >>= 3; // bit to byte factor
            var result = new byte[length];
            for (int i = 0, j = 0; i < length; i++)
            {
                result[i] = (byte)word[j++];
                if (j >= word.Length)
                {
                    j = 0;
                }
            }
            return result;
        }
    }
}
