using CYLATRA.Utils;
using System;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Provides a service of a few encryption/decryption schemes.
    /// </summary>
    /// <remarks>
    /// Encryption is un-keyed based. The recipient is presumed to know what key was used to encode the data.
    /// </remarks>
    public class DEScoder : IDEScoder
    {
        private readonly string key;
        private readonly string iv;
        private readonly AvailableDesCoders suggestedCoder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        /// <param name="suggestedCoder">The suggested coder to be used for encryption.</param>
        public DEScoder(string key, string iv, AvailableDesCoders suggestedCoder = AvailableDesCoders.Default)
        {
            this.key = key ?? throw new ArgumentNullException(nameof(key));
            this.iv = iv ?? throw new ArgumentNullException(nameof(iv));
            this.suggestedCoder = suggestedCoder;
        }

        /// <summary>
        /// Encrypts a specified text with the suggested coder.
        /// </summary>
        /// <param name="txt">The text to encrypt.</param>
        /// <returns>The encrypted text or null on error.</returns>
        public string Encrypt(string txt)
        {
            if (string.IsNullOrEmpty(txt))
            {
                return "";
            }

            try
            {
                switch (suggestedCoder)
                {
                    case AvailableDesCoders.Default:
                    case AvailableDesCoders.Des:
                        return new DesCoderOld(key, iv).Encrypt(txt);
                    default:
                        return new AesCoder(key).Encrypt(txt);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Trace(GetType(), "Failed to encrypt string of {0} chars: {1}", txt.Length, ex);
                return null;
            }
        }

        /// <summary>
        /// Decrypts a specified string.
        /// </summary>
        /// <param name="code">The coded text.</param>
        /// <returns>The decrypted text or null on error.</returns>
        public string Decrypt(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return "";
            }

            try
            {
                return new AesCoder(key).Decrypt(code) ?? new DesCoderOld(key, iv).Decrypt(code);
            }
            catch (Exception ex)
            {
                Diagnostics.Trace(GetType(), "Failed to decrypt string of {0} chars: {1}", code.Length, ex);
                return null;
            }
        }
    }

    /// <summary>
    /// The different DES-based encryption options
    /// </summary>
    public enum AvailableDesCoders
    {
        /// <remarks>
        /// The des coder.
        /// </remarks>
        Default,
        
        /// <remarks>
        /// The des coder.
        /// </remarks>
        Des,

        /// <remarks>
        /// The aes coder.
        /// </remarks>
        Aes,

        /// <remarks>
        /// The coder of the connector's own stored data: the aes coder.
        /// </remarks>
        Internal = Aes
    }
}
