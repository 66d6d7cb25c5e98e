using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// Read-only stream over the body of a server's reply. The start of the body is held back
	/// until the RETS element is seen, so ReplyCode, ReplyText and Format are known before the
	/// data is read. Each chunk taken from the server raises DataRead.
	/// </summary>
	public class RetsResponseStream : Stream
	{
		/// <summary>
		/// NONE: the body is a RETS document (a reply, a search or metadata), no object;
		/// MULTIPART: objects in the parts of a multipart body; OBJECT: the body is one object.
		/// </summary>
		public enum Formats { NONE, MULTIPART, OBJECT }

		/// <summary>
		/// The RETS start tag, after an optional XML declaration, comments and DOCTYPE.
		/// </summary>
		private static readonly Regex RetsTag = new Regex(
				@"^\s*(<\?xml.*?\?>\s*)?(<!--.*?-->\s*)*(<!DOCTYPE[^>]*>\s*)?<RETS(\s[^>]*)?>",
				RegexOptions.Singleline | RegexOptions.IgnoreCase);

		/// <summary>
		/// How far into the body the RETS start tag is looked for.
		/// </summary>
		private const int HeadLimit = 65536;

		private readonly IHttpResponse response;
		private Stream inner;
		private bool innerEnded = false;
		private long fromServer = 0;
		private long position = 0;

		// Bytes taken from the server and not yet handed out: buffer[bufPos, bufLen).
		private byte[] buffer = new byte[8192];
		private int bufPos = 0;
		private int bufLen = 0;

		private bool headRead = false;
		private Formats format;
		private string replyCode;
		private string replyText;
		private Encoding encoding;

		private byte[] delimiter;
		private bool firstPart = true;
		private bool partsEnded = false;

		public event DataReadEventHandler DataRead;

		public RetsResponseStream(IHttpResponse response)
		{
			this.response = response;
		}

		public IHttpResponse HttpResponse
		{
			get { return response; }
		}

		public int HttpStatusCode
		{
			get { return (int)response.StatusCode; }
		}

		public string HttpStatusDescription
		{
			get { return response.StatusDescription; }
		}

		private string ContentType
		{
			get { return response.ContentType ?? response.Headers?["Content-Type"] ?? ""; }
		}

		/// <summary>
		/// True for a text or XML body, or one whose type the server did not name.
		/// </summary>
		public bool isText
		{
			get
			{
				string type = ContentType.ToLowerInvariant();
				return type.Length == 0 || type.StartsWith("text/") || type.Contains("xml");
			}
		}

		/// <summary>
		/// The charset the Content-Type names, else UTF-8 (which reads ASCII unchanged).
		/// </summary>
		public Encoding Encoding
		{
			get
			{
				if (encoding == null)
				{
					Match m = Regex.Match(ContentType, @"charset\s*=\s*""?([^"";\s]+)", RegexOptions.IgnoreCase);
					try
					{
						encoding = m.Success ? Encoding.GetEncoding(m.Groups[1].Value) : null;
					}
					catch (ArgumentException)
					{
						encoding = null;
					}
					encoding = encoding ?? new UTF8Encoding(false);
				}
				return encoding;
			}
		}

		public Formats Format
		{
			get
			{
				ReadHead();
				return format;
			}
		}

		/// <summary>
		/// ReplyCode of the RETS element; null when the body is not a RETS document.
		/// </summary>
		public string ReplyCode
		{
			get
			{
				ReadHead();
				return replyCode;
			}
		}

		public string ReplyText
		{
			get
			{
				ReadHead();
				return replyText;
			}
		}

		/// <summary>
		/// Bytes of the body read so far.
		/// </summary>
		public int BytesRead
		{
			get { return (int)position; }
		}

		#region Stream

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override bool CanWrite
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { return position; }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] array, int offset, int count)
		{
			ReadHead();
			if (bufPos == bufLen && !Fill())
			{
				return 0;
			}
			int n = Math.Min(count, bufLen - bufPos);
			Array.Copy(buffer, bufPos, array, offset, n);
			Consume(n);
			return n;
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Write(byte[] array, int offset, int count)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				inner?.Close();
				response.Close();
			}
			base.Dispose(disposing);
		}

		#endregion Stream

		/// <summary>
		/// The next line without its line end; null at the end of the body.
		/// </summary>
		public string ReadLine()
		{
			ReadHead();
			int scanned = bufPos;
			while (true)
			{
				int at = Array.IndexOf(buffer, (byte)'\n', scanned, bufLen - scanned);
				if (at >= 0)
				{
					string line = Encoding.GetString(buffer, bufPos, at - bufPos);
					Consume(at + 1 - bufPos);
					return line.EndsWith("\r") ? line.Substring(0, line.Length - 1) : line;
				}
				int kept = bufLen - bufPos;
				if (!Fill())
				{
					if (bufLen == bufPos)
					{
						return null;
					}
					string last = Encoding.GetString(buffer, bufPos, bufLen - bufPos);
					Consume(bufLen - bufPos);
					return last;
				}
				// Fill may move the held bytes to the start of the buffer.
				scanned = bufPos + kept;
			}
		}

		/// <summary>
		/// The next line of a COMPACT reply. Space before a tag is dropped, so a tab-split line
		/// starts with its tag; a line that goes on a value broken by a line end is left as it is.
		/// </summary>
		public string ReadCompactLine()
		{
			string line = ReadLine();
			if (line != null && line.TrimStart().StartsWith("<"))
			{
				line = line.TrimStart();
			}
			return line;
		}

		public string ReadToEnd()
		{
			return Encoding.GetString(ReadAllBytes());
		}

		public byte[] ReadAllBytes()
		{
			using (MemoryStream all = new MemoryStream())
			{
				CopyTo(all);
				return all.ToArray();
			}
		}

		/// <summary>
		/// The next part of a multipart body, null after the last. The first call gives what
		/// comes before the first boundary (usually nothing) as a part without headers. A body
		/// that is not multipart is given as one part with the response headers.
		/// </summary>
		public MultipartPart GetNextPart()
		{
			ReadHead();
			if (partsEnded)
			{
				return null;
			}
			if (format != Formats.MULTIPART)
			{
				partsEnded = true;
				return new MultipartPart(response.Headers, ReadAllBytes());
			}
			if (delimiter == null)
			{
				string boundary = MultipartPart.Boundary(ContentType);
				if (boundary == null)
				{
					partsEnded = true;
					return new MultipartPart(ReadAllBytes(), "Multipart boundary not specified");
				}
				delimiter = Encoding.ASCII.GetBytes(boundary);
			}

			if (firstPart)
			{
				firstPart = false;
				byte[] preamble;
				// A body that opens with the boundary line has the CRLF before it left out.
				if (HeadStartsWith(delimiter, 2))
				{
					Consume(delimiter.Length - 2);
					preamble = new byte[0];
				}
				else
				{
					preamble = ReadToDelimiter();
				}
				SkipBoundaryLine();
				return new MultipartPart(preamble, (string)null);
			}

			byte[] part = ReadToDelimiter();
			SkipBoundaryLine();
			if (part == null)
			{
				return null;
			}
			// One byte more behind the part, as MultipartPart's search stops one short of the end,
			// so a blank line right at the end of the part is still found.
			byte[] source = new byte[part.Length + 1];
			Array.Copy(part, source, part.Length);
			return new MultipartPart(source, 0, part.Length);
		}

		/// <summary>
		/// Type of a COMPACT line: "COLUMNS" or "DATA" for a whole line; "Columns" or "Data" when
		/// the closing tag is missing because a value holds a line end and the line goes on in
		/// the next one; "columns" or "data" when the values are not set between delimiters; the
		/// upper-case name of any other element (DELIMITER, COUNT, MAXROWS, RETS, ...); "INVALID"
		/// for anything else.
		/// </summary>
		public static string CompactLineType(string line, string delimiter)
		{
			if (string.IsNullOrEmpty(delimiter))
			{
				delimiter = "\t";
			}
			string trimmed = (line ?? "").Trim();
			Match m = Regex.Match(trimmed, @"^<([A-Za-z][\w\-]*)");
			if (!m.Success)
			{
				return "INVALID";
			}
			string name = m.Groups[1].Value.ToUpperInvariant();
			if (name != "COLUMNS" && name != "DATA")
			{
				return name;
			}
			string open = "<" + name + ">";
			string close = "</" + name + ">";
			if (!trimmed.StartsWith(open, StringComparison.OrdinalIgnoreCase))
			{
				return name.ToLowerInvariant();
			}
			if (!trimmed.EndsWith(close, StringComparison.OrdinalIgnoreCase))
			{
				return name == "COLUMNS" ? "Columns" : "Data";
			}
			if (trimmed.Length < open.Length + close.Length)
			{
				return name.ToLowerInvariant();
			}
			string values = trimmed.Substring(open.Length, trimmed.Length - open.Length - close.Length);
			if (values.Length < delimiter.Length + 1 || !values.StartsWith(delimiter) || !values.EndsWith(delimiter))
			{
				return name.ToLowerInvariant();
			}
			return name;
		}

		/// <summary>
		/// The values of a COLUMNS or DATA line joined by tabs, without the tags and the
		/// delimiters around them, entities decoded; "" for any other line. A returnType above 0
		/// leaves out that many values from the start.
		/// </summary>
		public static string StripCompactLine(string line, string delimiter, int returnType)
		{
			if (string.IsNullOrEmpty(delimiter))
			{
				delimiter = "\t";
			}
			string type = CompactLineType(line, delimiter).ToUpperInvariant();
			if (type != "COLUMNS" && type != "DATA")
			{
				return "";
			}
			string values = line.TrimStart();
			string open = "<" + type + ">";
			if (!values.StartsWith(open, StringComparison.OrdinalIgnoreCase))
			{
				return "";
			}
			values = values.Substring(open.Length);
			string close = "</" + type + ">";
			string end = values.TrimEnd();
			if (end.EndsWith(close, StringComparison.OrdinalIgnoreCase))
			{
				values = end.Substring(0, end.Length - close.Length);
			}
			if (values.StartsWith(delimiter))
			{
				values = values.Substring(delimiter.Length);
			}
			if (values.EndsWith(delimiter))
			{
				values = values.Substring(0, values.Length - delimiter.Length);
			}
			string[] fields = values.Split(new string[] { delimiter }, StringSplitOptions.None);
			int skip = Math.Min(Math.Max(returnType, 0), fields.Length);
			string[] kept = new string[fields.Length - skip];
			for (int i = skip; i < fields.Length; i++)
			{
				kept[i - skip] = DecodeEntities(fields[i]);
			}
			return string.Join("\t", kept);
		}

		private static string DecodeEntities(string value)
		{
			if (value.IndexOf('&') < 0)
			{
				return value;
			}
			// &amp; goes last, so "&amp;lt;" gives "&lt;" and not "<".
			return value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"")
					.Replace("&apos;", "'").Replace("&amp;", "&");
		}

		/// <summary>
		/// Takes the start of the body from the server, enough to tell the format and to read the
		/// RETS start tag.
		/// </summary>
		private void ReadHead()
		{
			if (headRead)
			{
				return;
			}
			headRead = true;
			if (ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
			{
				format = Formats.MULTIPART;
				return;
			}
			while (true)
			{
				string head = Encoding.ASCII.GetString(buffer, bufPos, bufLen - bufPos);
				string start = head.TrimStart();
				if (start.Length > 0 && start[0] != '<')
				{
					break;
				}
				Match m = RetsTag.Match(head);
				if (m.Success)
				{
					format = Formats.NONE;
					replyCode = Attribute(m.Value, "ReplyCode");
					replyText = Attribute(m.Value, "ReplyText");
					return;
				}
				int tag = head.IndexOf("<RETS", StringComparison.OrdinalIgnoreCase);
				if ((tag >= 0 && head.IndexOf('>', tag) >= 0) || bufLen - bufPos >= HeadLimit || !Fill())
				{
					break;
				}
			}
			format = Formats.OBJECT;
		}

		private static string Attribute(string tag, string name)
		{
			Match m = Regex.Match(tag, @"\s" + name + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
			if (!m.Success)
			{
				return null;
			}
			return DecodeEntities(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
		}

		/// <summary>
		/// Reads one more chunk from the server behind the held bytes; false at the end.
		/// </summary>
		private bool Fill()
		{
			if (innerEnded)
			{
				return false;
			}
			if (inner == null)
			{
				inner = response.GetResponseStream();
			}
			if (bufPos > 0)
			{
				Array.Copy(buffer, bufPos, buffer, 0, bufLen - bufPos);
				bufLen -= bufPos;
				bufPos = 0;
			}
			if (buffer.Length - bufLen < 4096)
			{
				Array.Resize(ref buffer, buffer.Length * 2);
			}
			int n = inner.Read(buffer, bufLen, buffer.Length - bufLen);
			if (n <= 0)
			{
				// Read to the end: the response is closed so its connection serves the next
				// request, as the caller may never dispose this stream.
				innerEnded = true;
				inner.Close();
				response.Close();
				return false;
			}
			fromServer += n;
			if (DataRead != null)
			{
				byte[] chunk = new byte[n];
				Array.Copy(buffer, bufLen, chunk, 0, n);
				DataRead(this, new DataReadEventargs(chunk, n, fromServer));
			}
			bufLen += n;
			return true;
		}

		private void Consume(int count)
		{
			bufPos += count;
			position += count;
		}

		/// <summary>
		/// True when the held bytes, taking more from the server as needed, start with the
		/// pattern less its first skip bytes.
		/// </summary>
		private bool HeadStartsWith(byte[] pattern, int skip)
		{
			int length = pattern.Length - skip;
			while (bufLen - bufPos < length && Fill())
			{
			}
			if (bufLen - bufPos < length)
			{
				return false;
			}
			for (int i = 0; i < length; i++)
			{
				if (buffer[bufPos + i] != pattern[skip + i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The bytes up to the next delimiter, which is consumed; at the end of the body the rest,
		/// or null when nothing is left.
		/// </summary>
		private byte[] ReadToDelimiter()
		{
			int scanned = bufPos;
			while (true)
			{
				int at = Find(scanned);
				if (at >= 0)
				{
					byte[] found = new byte[at - bufPos];
					Array.Copy(buffer, bufPos, found, 0, found.Length);
					Consume(at + delimiter.Length - bufPos);
					return found;
				}
				int kept = bufLen - bufPos;
				if (!Fill())
				{
					partsEnded = true;
					if (kept == 0)
					{
						return null;
					}
					byte[] rest = new byte[kept];
					Array.Copy(buffer, bufPos, rest, 0, kept);
					Consume(kept);
					return rest;
				}
				// A delimiter may have started in the last bytes already searched.
				scanned = Math.Max(bufPos, bufPos + kept - delimiter.Length + 1);
			}
		}

		private int Find(int from)
		{
			for (int at = from; at <= bufLen - delimiter.Length; at++)
			{
				int i = 0;
				while (i < delimiter.Length && buffer[at + i] == delimiter[i])
				{
					i++;
				}
				if (i == delimiter.Length)
				{
					return at;
				}
			}
			return -1;
		}

		/// <summary>
		/// After a delimiter: "--" marks the last one, after which the rest of the body is
		/// dropped; otherwise the rest of its line is.
		/// </summary>
		private void SkipBoundaryLine()
		{
			if (HeadStartsWith(new byte[] { (byte)'-', (byte)'-' }, 0))
			{
				partsEnded = true;
			}
			while (true)
			{
				int at = partsEnded ? -1 : Array.IndexOf(buffer, (byte)'\n', bufPos, bufLen - bufPos);
				if (at >= 0)
				{
					Consume(at + 1 - bufPos);
					return;
				}
				Consume(bufLen - bufPos);
				if (!Fill())
				{
					return;
				}
			}
		}
	}
}
