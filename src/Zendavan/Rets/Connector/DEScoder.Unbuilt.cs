using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
	/// <summary>
	/// Encrypts and decrypts text with DES into ASCII strings.
	/// </summary>
	public class DEScoder : IDEScoder
	{
		private DES des;

		/// <summary>
		/// Initializes the coder with given key and initialization vector (IV)
		/// </summary>
		/// <param name="key">ASCII string of size 8 representing encyption key</param>
		/// <param name="IV">ASCII string of size 8 representing initialization vector</param>
		public DEScoder (string key, string IV) 
		{
			des = new DESCryptoServiceProvider();

			// Key and IV are cut or padded with commas to exactly 8 characters, the DES key and
			// block size. For example, "abc" becomes "abc,,,,,".
			des.Key = Encoding.ASCII.GetBytes (key.PadRight (8, ',').Substring (0, 8));
			des.IV  = Encoding.ASCII.GetBytes(IV.PadRight (8, ',').Substring (0, 8));
		}

		/// <summary>
		/// Encrypts the text into a string to contain only ASCII characters
		/// The processed text also text has some added randomized padding.
		/// </summary>
		/// <param name="txt">ASCII or binary text to process</param>
		/// <returns>Encrypted ASCII string</returns>
		public String Encrypt (string txt) 
		{
			string result;
			// Decrypt splits on tabs and accepts only these markers around field 2. Text
			// containing a tab therefore does not come back intact, and non-ASCII characters are
			// lost in the ASCII encoding.
			byte[] txtb  = Encoding.ASCII.GetBytes("\t:--\t" + txt + "\t--:\t");
			byte[] resultb;

			MemoryStream  mstr   = new MemoryStream();
			CryptoStream  cstr   = new CryptoStream(mstr, des.CreateEncryptor(), CryptoStreamMode.Write);

			cstr.Write(txtb, 0, txtb.Length);
			// Closing the CryptoStream writes the final padded block. MemoryStream.ToArray still
			// works after the stream is closed.
			cstr.Close();
			mstr.Close();
			resultb = mstr.ToArray();
			result = Convert.ToBase64String(resultb);
			if (result.Length > 10 && result.Substring (result.Length-2) == "==") {
				// Since we add a random padding to the text, the result of Base64 often 
				// ends with a series of equal signs. Let try to compress that into
				// a single substitution character
				char padChar = result [result.Length-3];
				int i;

				for (i = result.Length-3; i > 0 && result [i] == padChar; --i)
					;
				// There may be two equal signs at the end (can not exceed that)
				i += 2;


				// At least 5 characters are kept, and the run is replaced only when more than 5
				// characters would be dropped. For example, "ABCDEFGHxxxxxxxx==" becomes
				// "ABCDEFGHx+7+".
				if (i < 5)
					// Truncation is less than 5 chars, we do nor bother
					i = 5;
				if (result.Length - i > 5) {
					result = result.Substring (0, i) + "+" + (result.Length - i - 2) 
						+ "+";
					Diagnostics.Trace (GetType(), "Truncated the encrypted text {0}", result);
				}
			}
			return result;
		}

		/// <summary>
		/// Decrypts the ASCII encrypted pad the the original text
		/// </summary>
		/// <param name="code"></param>
		/// <returns>Decrypted text</returns>
		public string Decrypt(string code)
		{
			string result = null;

			try {
				// Null or empty input returns null. Any exception below also yields null rather
				// than propagating.
				if (code == null || code == "")
					return (null);

				string chunk = code;

				// This reverses the "+count+" suffix from Encrypt, with a count of up to five
				// digits. For example, "ABCDEFGHx+7+" becomes "ABCDEFGHx", then seven 'x', then
				// "==".
				if (chunk.Length > 8 && chunk [chunk.Length-1] == '+') {
					for (int i = chunk.Length-2; i > chunk.Length-8; --i) {
						if (chunk [i] == '+') {
							++i;
							int blanks = 0;
							if (Int32.TryParse (chunk.Substring (i, chunk.Length-i-1),
								out blanks)) {
								chunk = chunk.Substring (0, i-1) + new string (chunk [i-2], 
									blanks) + "==";
							}
							break;
						}
					}
				}

				byte[] buffb = Convert.FromBase64String (chunk);
				byte[] decb  = null;

				MemoryStream mstr = new MemoryStream();
				CryptoStream cstr = new CryptoStream(mstr, des.CreateDecryptor(),
					CryptoStreamMode.Write);

				cstr.Write (buffb, 0, buffb.Length);
				cstr.Flush();
				// The buffer is taken before closing, so bytes already decrypted can still be
				// parsed if closing throws CryptographicException.
				decb = mstr.GetBuffer();
				try {
					cstr.Close();
					mstr.Close();
					decb = mstr.ToArray();
				}
				catch (CryptographicException) {
					// Ignore
				}
				catch (Exception e) {
					Diagnostics.Trace (GetType(), "Failed to close decrypted stream: {0}", e);
				}
				Diagnostics.Trace (GetType(), "Parsing a decrypted string");
				string[] decs = Encoding.ASCII.GetString (decb).Split ('\t');
				// A fifth field is required, and the closing "\t--:\t" always supplies one.
				if (decs.Length > 4 && decs [1] == ":--" && decs [3] == "--:") {
					result = decs [2];
					Diagnostics.Trace (GetType(), "Decryption succeeded");
				}
				else {
					StringBuilder msg = new StringBuilder ("Failed to decrypt string ");
					// The trace shows only the ends of long input and the field lengths, never the
					// decrypted text.
					if (code.Length < 15)
						msg.Append (code);
					else
						msg.Append (code.Substring (0, 5)).Append ("...").Append (
							code.Substring (code.Length-5, 5));
					msg.Append (": [");
					for (int i = 0; i < decs.Length; ++i) {
						switch (decs [i]) {
							case ":--" : msg.Append (":--,"); break;
							case "--:" : msg.Append ("--:,"); break;
							default    : msg.Append (decs [i].Length).Append (",");
								break;
						}
					}
					msg.Remove (msg.Length-1, 1).Append ("]");
					Diagnostics.Trace (GetType(), msg);
				}
			} catch (Exception e) {
				Diagnostics.Trace (GetType(), "Failed to decrypt string of {0} chars: {1}",
					code.Length, e);
				result = null;
			}
			return (result);
		}
	}
}
