/*
 * Encrypts text with DES into a compact Base64 string and decrypts such strings back, returning
 * null when the result cannot be read. Both directions share the one DES instance built in the
 * constructor from the key and IV. Encrypt wraps the text in tab-delimited markers and may replace
 * a long run of one repeated character before the trailing "==" with a "+count+" suffix. Decrypt
 * first expands that suffix, then decrypts, and accepts the output only when the markers are
 * found.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CYLATRA.Utils;

// ReSharper disable once CheckNamespace

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Provides a service of the DES encryption/decryption scheme.
    /// Uses the old DES-based encryption/decryption protocol.
    /// </summary>
    public class DesCoderOld : IDEScoder
    {
        /// <summary>
        /// Built once per instance; Encrypt and Decrypt each create a fresh transform from it.
        /// </summary>
        private readonly DES des;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="iv">The iv.</param>
        public DesCoderOld(string key, string iv)
        {
            // DES needs an 8-byte key and IV, so each string is padded with commas and cut to 8
            // chars, e.g. "abc" becomes "abc,,,,,"; Encoding.ASCII turns any non-ASCII char into
            // '?'.
            des = new DESCryptoServiceProvider { Key = Encoding.ASCII.GetBytes(key.PadRight(8, ',').Substring(0, 8)), IV = Encoding.ASCII.GetBytes(iv.PadRight(8, ',').Substring(0, 8)) };
        }

        /// <summary>
        /// Encrypts a specified text.
        /// </summary>
        /// <param name="txt">The text to encrypt.</param>
        /// <returns>The encrypted text.</returns>
        public string Encrypt(string txt)
        {
            // Decrypt checks for these markers to tell a correct decryption from garbage; split on
            // tabs, the wrapped text gives five tokens with the text at index 2.
            var strPlain = Encoding.ASCII.GetBytes("\t:--\t" + txt + "\t--:\t");
            byte[] bdCrypted;
            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cs.Write(strPlain, 0, strPlain.Length);
                    // Closing the crypto stream writes the final padded block, so ToArray must
                    // come after it; MemoryStream.ToArray still works after Close.
                    cs.Close();
                    ms.Close();
                    bdCrypted = ms.ToArray();
                }
            }

            var coded = Convert.ToBase64String(bdCrypted);

            // Strip trailing "==" to save space
            if (coded.Length > 10 && coded.Substring(coded.Length - 2) == "==")
            {
                // Example: a 24-char code whose indices 15 to 21 are 'A', with 'B' at 14 and "=="
                // at the end, stops the loop at 14. lenCode becomes 16, which keeps one 'A', and
                // the result is the first 16 chars plus "+6+".
                var chFill = coded[coded.Length - 3];
                int lenCode;
                for (lenCode = coded.Length - 3; lenCode > 0 && coded[lenCode] == chFill; lenCode--)
                {
                }
                lenCode += 2;
                if (lenCode < 5)
                {
                    lenCode = 5;
                }
                // Shortening happens only when more than five characters would be dropped.
                if (coded.Length - lenCode > 5)
                {
                    coded = coded.Substring(0, lenCode) + "+" + (coded.Length - lenCode - 2) + "+";
                    Diagnostics.Trace(GetType(), "Truncated the encrypted text {0}", coded);
                }
            }

            return coded;
        }

        /// <summary>
        /// Decrypts a specified string.
        /// </summary>
        /// <param name="code">The coded text.</param>
        /// <returns>The decrypted text or null on error.</returns>
        public string Decrypt(string code)
        {
            string plain = null;
            var str = code;
            try
            {
                if (string.IsNullOrEmpty(code))
                {
                    return null;
                }

                // Reverse encrypted colset
                if (str.Length > 8 && str[str.Length - 1] == '+')
                {
                    // Only the six characters before the final '+' are searched for the opening
                    // '+', so the count can have at most five digits.
                    for (var j = str.Length - 2; j > str.Length - 8; j--)
                    {
                        if (str[j] != '+')
                        {
                            continue;
                        }

                        j++;
                        if (!int.TryParse(str.Substring(j, str.Length - j - 1), out var count))
                        {
                            break;
                        }

                        // str[j - 2] is the fill char kept before the '+'. In the example, 16
                        // chars plus six 'A' plus "==" restore the 24-char string.
                        str = str.Substring(0, j - 1) + new string(str[j - 2], count) + "==";
                        break;
                    }
                }
                var bdEncrypted = Convert.FromBase64String(str);

                byte[] bdDecrypted;
                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bdEncrypted, 0, bdEncrypted.Length);
                        cs.Flush();
                        // The buffer is taken before Close. If Close throws a
                        // CryptographicException while finishing the last block, these bytes are
                        // parsed instead, and the marker check decides the outcome.
                        bdDecrypted = ms.GetBuffer();
                        try
                        {
                            cs.Close();
                            ms.Close();
                            bdDecrypted = ms.ToArray();
                        }
                        catch (CryptographicException)
                        {
                            // ignore
                        }
                        catch (Exception ex)
                        {
                            Diagnostics.Trace(GetType(), "Failed to close decrypted stream: {0}", ex);
                        }
                    }
                }

                Diagnostics.Trace(GetType(), "Parsing a decrypted string");
                var tokens = Encoding.ASCII.GetString(bdDecrypted).Split('\t');
                // Plain text is recovered only when it holds no tab, since a tab splits it into
                // more tokens and moves the closing marker past index 3.
                if (tokens.Length > 4 && tokens[1] == ":--" && tokens[3] == "--:")
                {
                    plain = tokens[2];
                    Diagnostics.Trace(GetType(), "Decryption succeeded");
                }
                else
                {
                    var buffer = new StringBuilder("Failed to decrypt string ");
                    // Longer codes are logged as their first and last five chars only.
                    if (code.Length < 15)
                    {
                        buffer.Append(code);
                    }
                    else
                    {
                        buffer.Append(code.Substring(0, 5)).Append("...").Append(code.Substring(code.Length - 5, 5));
                    }
                    buffer.Append(": [");
                    for (var i = 0; i < tokens.Length; i++)
                    {
                        switch (tokens[i])
                        {
                            case ":--":
                                buffer.Append(":--,");
                                break;
                            case "--:":
                                buffer.Append("--:,");
                                break;
                            default:
                                // Tokens other than the markers are logged only by length, so
                                // decrypted content is not written to the trace.
                                buffer.Append(tokens[i].Length).Append(",");
                                break;
                        }
                    }

                    buffer.Remove(buffer.Length - 1, 1).Append("]");
                    Diagnostics.Trace(GetType(), buffer);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Trace(GetType(), "Failed to decrypt string of {0} chars: {1}", code.Length, ex);
                // Any exception, including bad Base64 or a bad count, yields null.
                plain = null;
            }

            return plain;
        }
    }
}
