/*
 * Splits a multipart HTTP body into parts, each with parsed headers, a body byte array and an
 * optional error text, and builds file names for saved parts from a template. Boundary pulls the
 * boundary token out of a Content-Type value and adds a leading CRLF and two dashes. GetParts
 * searches the raw bytes for that marker with Find, skips to the end of each boundary line, and
 * gives each span up to the next marker to the parsing constructor. Problems are stored as Error
 * text on a part rather than thrown. GetFilenameEx expands {…} placeholders and replaces
 * characters not allowed in paths.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Collections;

using CYLATRA.Utils;


namespace Zendavan.Rets.Client
{
    public class MultipartPart
    {
		private WebHeaderCollection _Headers;
		private byte[] _Body;
		private string? _Error;

		public WebHeaderCollection Headers
		{
			get { return this._Headers; }
		}

		public byte[] Body
		{
			get { return this._Body; }
			set { this._Body = value; }
		}

		public string? Error
		{
			get { return this._Error; }
			set { this._Error = value; }
		}

		/// <summary>
		/// Byte-by-byte search that returns the first index at or after start where what matches,
		/// or -1.
		/// </summary>
		private static int Find(byte[] where, byte[] what, int start)
		{
			for(; start<where.Length-what.Length; start++)
			{
				bool found = true;
				for(int i=0; i<what.Length; i++)
				{
					if( where[start+i] != what[i] )
					{
						found = false;
						break;
					}	
				}
				if( found ) return start;
			}
			return -1;
		}
		private static int Find(byte[] where, string what, int start)
		{
			return Find(where, Encoding.ASCII.GetBytes(what), start);
		}

		internal MultipartPart(byte[] source, int start, int end)
		{
			this._Error = null;
			// The header block ends at the first blank line (CRLFCRLF) after start. If that line
			// is missing or lies past end, the whole span is read as headers and the body is
			// empty.
			int header_end = Find(source, "\r\n\r\n", start);
			if( header_end<start || header_end>=end )
			{
				this._Error = "Incorrect multipart format";
				header_end = end;
				this._Body = new byte[0];
            }
            else
			{
				// Example: start 10, header_end 40 and end 100 give 100 − 40 − 4 = 56 body bytes,
				// copied from offset 44.
				int body_size = end - header_end - 4;
				this._Body = new byte[body_size];
				Array.Copy(source, header_end+4, this._Body, 0, body_size);
			}

			this._Headers = new WebHeaderCollection();
			// Lines are split on LF and then trimmed, which drops the CR. Each line is split only
			// at its first colon, so values may contain colons.
			string[] headers = Encoding.ASCII.GetString(source, start, header_end-start).Split('\n');
			foreach(string header in headers)
			{
				string[] hdrval = header.Trim().Split(new char[] { ':' }, 2);
				if( hdrval.Length != 2 )
				{
					// Each bad line overwrites _Error, so only the last header problem is kept;
					// good headers are still added.
					this._Error = "Incorrect header format: " + header;
				}	
				else try
					{
						this._Headers.Add(hdrval[0], hdrval[1]);
					}
					catch(Exception ex)
					{
						this._Error = "Unacceptable header: " + ex.Message;
					}
			}
        }

        /// <summary>
        /// Holds the whole input with an error text and no headers.
        /// </summary>
        internal MultipartPart(byte[] source, string? error)
		{
			this._Error = error;
			this._Body = source;
			this._Headers = new WebHeaderCollection();
        }

		/// <summary>
		/// Holds headers and body as given, with no error; used when the content is not multipart.
		/// </summary>
		internal MultipartPart(WebHeaderCollection headers, byte[] body)
		{
			this._Headers = headers;
			this.Body = body;
			this.Error = null;
        }

		/// <summary>
		/// Searches a lowercased copy but cuts the token from the original, so the token keeps its
		/// case. A quoted value ends at the closing quote, and an unquoted one ends at ';' or at
		/// the end of the string. Example: multipart/mixed; boundary="abc" gives "\r\n--abc". A
		/// match at index 0, or a quote that is never closed, leaves end at 0 or -1 and gives null.
		/// </summary>
		public static string? Boundary(string type)
		{
            int end = 0;
            int at = type.ToLower().IndexOf( "boundary=\"", StringComparison.Ordinal );
			if( at>0 )
			{
				end = type.IndexOf("\"", (at+=10), StringComparison.Ordinal);
            }
            else
			if( (at=type.ToLower().IndexOf( "boundary=", StringComparison.Ordinal))>0)
			{
				at += 9;
				if((end=type.IndexOf(';', at))<0)
					end = type.Length;
			}

            if ( end>0 )
			{
                return "\r\n--" + type.Substring(at, end-at);
            }

			return null;
        }

		public static MultipartPart[] GetParts(byte[] data, string type)
		{
			ArrayList list = new ArrayList();

			string? boundary = MultipartPart.Boundary(type);

            if ( boundary != null )
			{
                try
				{
                    // The opening boundary may be the very first bytes of the body, without a
                    // preceding CRLF; from 0 the skip below still ends just past its line.
                    int start = MultipartPart.Find(data, boundary.Substring(2), 0) == 0 ? 0 : MultipartPart.Find(data, boundary, 0);
                    while ( start>=0 )
					{
						start += boundary.Length;
						// Advances until the two bytes before start are CRLF, so start lands on
						// the first header byte after the boundary line. Example: "--abc\r\nH: v…"
						// with a 7-byte boundary stops at 7, the 'H'.
						while ( start<data.Length && (data[start-2]!=13 || data[start-1]!=10) )
							start ++;

						// Each part ends just before the CRLF of the next marker. After the
						// closing "--abc--" line no marker follows, which ends the loop.
						int end = MultipartPart.Find(data, boundary, start);
                        if (end < 0)
                            break;

						list.Add(new MultipartPart(data, start, end));

						start = end;
                    }
                }
                catch ( Exception e )
				{
					// A failure adds one error part after the parts already collected.
					list.Add(new MultipartPart(data, e.Message));
                }
            
            }
            else
			{
				list.Add(new MultipartPart(data, "Multipart boundary not specified"));
            }

			MultipartPart[] rc = new MultipartPart[list.Count];
			list.CopyTo(rc);

			return rc;
        }

		/// <summary>
		/// Lazy version that reads the boundary from the Content-Type header. Without a boundary,
		/// it yields the data as one part with the given headers and no error.
		/// </summary>
		public static IEnumerable GetParts(byte[] data, WebHeaderCollection headers)
		{
            string type = headers[HttpRequestHeader.ContentType];
			var boundary = Boundary(type);
			if ( boundary != null )
			{
				var start = Find(data, boundary.Substring(2), 0) == 0 ? 0 : Find(data, boundary, 0);
                bool proceed = true;
                while ( proceed)
				{
                    // C# does not allow yield return inside a try that has a catch, so the part is
                    // built inside the try and yielded after it.
                    MultipartPart part; 
					try
					{
						if (start < 0)
						{
							break;
						}

						start += boundary.Length;
						while (start < data.Length && (data[start - 2] != 13 || data[start - 1] != 10))
							start++;

						var end = Find(data, boundary, start);
						if (end < 0)
						{
							break;
						}

						part = new MultipartPart(data, start, end);

						start = end;
                    }
					catch (Exception e)
					{
						part = new MultipartPart(data, e.Message);
						// An error part is yielded and ends the sequence.
						proceed = false;
                    }

					yield return part;
				}
			}
			else
			{
				yield return new MultipartPart(headers, data);
            }
		}

		/// <summary>
		/// Shows the error first, then one "name: value" line per header, then the body size in
		/// bytes.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			if( this._Error != null )
			{
				sb.Append("ERROR: \r\n").Append(this._Error).Append("\r\n");
			}
			foreach(string hdr in this._Headers.Keys)
			{
				sb.Append(hdr).Append(": ").Append(this._Headers[hdr]).Append("\r\n");
			}
			sb.Append( string.Format("\r\n{0} bytes", this._Body.Length) );
			return sb.ToString();
        }


		public static string GetFilename(string FileNameFormat, string id, string index, string type)
		{
			return MultipartPart.GetFilenameEx(FileNameFormat, id, index, type, null);
        }

		/// <summary>
		/// fieldData rows are matched by their first element against id. A missing row gives an
		/// empty field list, so field references render as "(n)"; a null fieldData makes them
		/// render empty.
		/// </summary>
		public static string GetFilenameEx(string FileNameFormat, string id, string index, string type, string[][]? fieldData)
		{
			string[]? fields = null;
			
			if( fieldData!=null )
			{
				int at=0;
				for( ; at<fieldData.Length; at++ )
				{
					if( fieldData[at][0] == id )
					{
						break;
					}
				}

				fields = at>=fieldData.Length ? new string[0] : fieldData[at];

			}
			var sb = new StringBuilder();
			try
			{
				if (id == null) id = "";
				if (index == null) index = "";
				if (type == null) type = "";
            
				// Each fragment after the first must contain exactly one '}'. An empty fragment,
				// as produced by "{{", emits a literal '{'.
				string[] frags = FileNameFormat.Split('{');

				sb.Append( frags[0] );
				for( int i=1; i<frags.Length; i++ )
				{
					if ( frags[i].Length == 0 )
					{
						sb.Append("{");
						continue;
					}
					string[] f_f = frags[i].Split('}');
					if( f_f.Length != 2 )
					{
						throw new ArgumentException("Incorrect File Name Format", "FileNameFormat");
					}
					string f = f_f[0];
					switch(f)
					{
						case "index":
							sb.Append(FileNamePart(index)).Append(f_f[1]);
							break;
						case "id":
							sb.Append(FileNamePart(id)).Append(f_f[1]);
							break;
						case "type":
							if( type.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase) )
							{
								sb.Append("txt").Append(f_f[1]);
								break;
							}
							// The extension is the subtype between '/' and ';'. Example:
							// "image/jpeg; charset=x" gives "jpeg". With no '/', IndexOf returns
							// -1 and start becomes 0, so the text up to ';' is used.
							int mime = type.IndexOf(';');
							if( mime<0 ) mime = type.Length;
							int start = type.IndexOf('/')+1;
							if( start>mime ) start = 0;							
							sb.Append(FileNamePart(type.Substring(start, mime-start))).Append(f_f[1]);
							break;
						case "date":
							// Both date and time use local time.
							sb.Append(DateTime.Today.ToString("yyyyMMdd")).Append(f_f[1]);
							break;
						case "time":
							sb.Append(DateTime.Now.ToString("HHmm")).Append(f_f[1]);
							break;
						default:
							// {n} takes field n of the matched row, {from,to} takes a slice of id,
							// and {n,from,to} takes a slice of field n. Non-numeric numbers make
							// int.Parse throw, which leads to the fallback below.
							string[] f_l = f_f[0].Split(',');
							string text = GetItem(fields, f_l[0]);
							int fromchar = 0;
							int tochar = 0;
							
							switch( f_l.Length )
							{
								case 1:
									break;
								case 2:
									text = id;
									fromchar = int.Parse(f_l[0]);
									tochar = int.Parse(f_l[1]);
									break;
								case 3:
									text = GetItem(fields, f_l[0]);
									fromchar = int.Parse(f_l[1]);
									tochar = int.Parse(f_l[2]);
									break;
								default:
									throw new ArgumentException("Incorrect File Name Format", "FileNameFormat");
							}

              int textLength = text.Length;
							// from is 1-based and to is an end position; a negative from, or a to
							// of zero or less, counts from the end. Example: id "ABCDEFG" with
							// {2,4} gives Substring(1,3) = "BCD", and {-3,0} gives Substring(4,3)
							// = "EFG".
							if(fromchar < 0) {
							  fromchar  = fromchar + textLength; 
            }
              else {
                fromchar--;
              }
              if (fromchar < 0)
              {
                fromchar = 0;
              }
              if (fromchar > textLength)
              {
                fromchar = textLength;
              }

              if (tochar <= 0) {
                tochar = tochar + textLength;
              }
              if (tochar < 0)
              {
                tochar = 0;
              }
              if (tochar > textLength)
              {
                tochar = textLength;
              }

              tochar = tochar - fromchar;

              // When to falls at or before from, only the text after the placeholder is added.
              if (tochar > 0)
              {
                sb.Append(FileNamePart(text.Substring(fromchar, tochar)));
              }
              sb.Append(f_f[1]);
							break;
					}
				}
			}
			catch( Exception e )
			{
				Diagnostics.Trace( "MultiPart", "Unable to generate filename from template " + FileNameFormat + ": " + e.Message );
				// Any template error makes the raw template itself the name, after the character
				// cleanup below.
				sb = new StringBuilder( FileNameFormat );
            }

            char[] delim = new [] { '*', '<', '>', '|', '"' };
            var invalid = new char[Path.GetInvalidPathChars().Length + delim.Length];
            delim.CopyTo(invalid, 0);
            Path.GetInvalidPathChars().CopyTo(invalid, delim.Length);

            // Path-invalid characters plus * < > | and quotes become '_'. Path.Combine returns the
            // second argument alone when it is rooted, so a template with its own root keeps it;
            // otherwise the name goes under C:\.
            return Path.Combine( "C:\\", string.Join("_", sb.ToString().Split(invalid, StringSplitOptions.None)));
        }

        /// <summary>
        /// Placeholder values pass through here, so a value containing a path separator cannot add
        /// directories.
        /// </summary>
        private static string FileNamePart(string value)
		{
			char[] chars = value.ToCharArray();
			char[] invalid = Path.GetInvalidFileNameChars();
			for( int i=0; i<chars.Length; i++ )
			{
				if( Array.IndexOf(invalid, chars[i])>=0 ) chars[i] = '_';
			}
			string result = new string(chars);
			// A value made only of dots, such as "..", becomes underscores so it cannot name the
			// current or parent directory.
			if( result.Length>0 && result.Trim('.').Length == 0 )
			{
				result = result.Replace('.', '_');
			}
			return result;
        }

        /// <summary>
        /// A null list gives "", and a non-numeric or out-of-range index gives "(sid)". Index 0 is
        /// the row's id, because rows are matched on their first element. Example: row ["123","Main
        /// St"] gives "Main St" for 1 and "(5)" for 5.
        /// </summary>
        private static string GetItem(string[]? data, string sid)
		{
			if( data == null ) return "";
			int id = -1; 
			
			if (!int.TryParse(sid, out id)) 
			{
				return "(" + sid + ")";
			}
			if( id<0 || id>=data.Length ) return "(" + sid + ")";
			return data[id];
        }
    }
}
