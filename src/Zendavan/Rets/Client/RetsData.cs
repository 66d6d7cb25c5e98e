using System;
using System.Net;
using System.Text;
using System.Xml;
using CYLATRA.Utils;
using System.Xml.Schema;
using System.IO;
using Zendavan.Rets;
using System.Data;

namespace Zendavan.Rets.Client
{
	/// Generic RETS response, which can be converted into different objects/
	internal class RetsData
	{
		/// <summary>
		/// Header name for the synthetic first column that ParseCompactData prepends to the COLUMNS
		/// line; each DATA row gets its zero-based row number in that column.
		/// </summary>
		public static string CompactDataIndexFieldName
		{
			get { return ".index."; }
		}

		private static string DtdFolder;

		/// <summary>
		/// Must run before any DTD lookup that has no base URI, because DtdResolver builds its
		/// fallback path from DtdFolder and it stays null until this is called.
		/// </summary>
		public static void SetupDtdFolder()
		{
			DtdFolder = Environment.GetFolderPath(
					Environment.SpecialFolder.CommonApplicationData)
					+ @"\Zendavan\RetsClient\DTD";
			if (!Directory.Exists(DtdFolder))
			{
				Directory.CreateDirectory(DtdFolder);
			}

			string source = Path.GetDirectoryName(typeof(RetsClient).Assembly.Location);
			// DTD files next to the assembly take priority. The shared folder is only checked for
			// existing files when none ship with the assembly.
			if (Directory.GetFiles(source, "*.dtd").Length > 0)
			{
				// Copy the DTD files next to the assembly into the common DTD folder.
				foreach (string infile in Directory.GetFiles(source, "*.dtd"))
				{
					string outfile = Path.Combine(DtdFolder, Path.GetFileName(infile));
					try
					{
						// Existing files are never overwritten, so a DTD already in the shared
						// folder keeps its contents even if the shipped copy changes.
						if (!File.Exists(outfile))
						{
							File.Copy(infile, outfile);
						}
					}
					catch (Exception ex)
					{
						// A failed copy is logged and skipped, so one locked or unreadable file
						// does not stop the remaining DTDs from being copied.
						using (StreamWriter f = File.AppendText(DtdFolder + @"\Log.txt"))
						{
							f.WriteLine("Unable to copy file '"
									+ infile + "' to " + outfile + "\r\n\t"
									+ ex.Message);
						}
					}
				}
			}
			else if (Directory.GetFiles(DtdFolder, "*.dtd").Length == 0)
			{
				Diagnostics.LogWinEvent("Rets Client", "No DTD files found in " + source
						+ " or " + DtdFolder);
			}
		}

		private IHttpResponse response;
		private IStats statistics;
		private DataReadEventHandler readHandler;
		private RetsResponseStream responseStream;
		private byte[] responseData;
		private string responseString;
		private XmlDocument responseXml;
		private DataTable responseTable;

		public RetsData(IHttpResponse response, IStats statistics, DataReadEventHandler readHandler)
			: this(statistics, readHandler)
		{
			this.response = response;
		}

		/// <summary>
		/// Builds the response from a failed request. An HTTP error body is used as it is; any
		/// other failure becomes a Request_Failed error document.
		/// </summary>
		public RetsData(Exception ex, IStats statistics, DataReadEventHandler readHandler)
			: this(statistics, readHandler)
		{
			WebException wex = ex as WebException;
			if (wex?.Response != null)
			{
				// Only the stream is closed, which frees the connection; the response stays
				// readable for HttpStatusCode and HttpStatusDescription.
				using (Stream strm = wex.Response.GetResponseStream())
				using (MemoryStream buffer = new MemoryStream())
				{
					if (strm.CanSeek)
					{
						strm.Seek(0, SeekOrigin.Begin);
					}
					// The body is copied until the end of the stream, so its length need not be known.
					strm.CopyTo(buffer);
					responseData = buffer.ToArray();
				}
				responseString = Encoding.UTF8.GetString(responseData);
			}
			else
			{
				responseString = new RetsError((int)RetsApiResult.Request_Failed,
						"Request failed", ex).ToString();
				responseData = Encoding.ASCII.GetBytes(responseString);
			}
		}

		private RetsData(IStats statistics, DataReadEventHandler readHandler)
		{
			response = null;
			this.statistics = statistics;
			this.readHandler = readHandler;
		}


		/// <summary>
		/// Created once and cached. Bytes disposes it after reading, so the stream can be read
		/// through only once, either here or through Bytes.
		/// </summary>
		public RetsResponseStream Stream
		{
			get
			{
				if (responseStream != null)
				{
					return responseStream;
				}

				if (response == null)
				{
					return null;
				}

				responseStream = new RetsResponseStream(response);
				// Every chunk read raises DataReadNotification, which forwards it to the caller's
				// handler and to the statistics.
				responseStream.DataRead += DataReadNotification;
				return responseStream;
			}
		}

		public byte[] Bytes
		{
			get
			{
				if (responseData != null)
				{
					return responseData;
				}

				if (response == null)
				{
					// With no response and no error data, the result is an empty array rather than
					// null, so String then yields an empty string.
					return new byte[0];
				}

				using (RetsResponseStream strm = Stream)
				{
					responseData = strm.ReadAllBytes();
				}
				return responseData;
			}
		}

		public string String
		{
			get
			{
				if (responseString != null)
				{
					return responseString;
				}
				if (Bytes == null)
				{
					return "";
				}
				// UTF-8 decoding keeps non-ASCII content in String, Xml and Table.
				responseString = Encoding.UTF8.GetString(Bytes);

				return responseString;
			}
		}

		public XmlDocument Xml
		{
			get
			{
				if (responseXml != null)
				{
					return responseXml;
				}
				// String is never null here, because Bytes returns at least an empty array. Empty
				// input goes to ParseXml and comes back as a Malformed_Response error document.
				responseXml = String == null
						? new RetsError((int)RetsApiResult.General_Error,
								"Request failed, data is empty").ToXml()
						: ParseXml(String);
				return responseXml;
			}
		}

		public DataTable Table
		{
			get
			{
				if (responseTable != null)
				{
					return responseTable;
				}
				if (String != null)
				{
					responseTable = ParseCompactData(String);
				}

				return responseTable;
			}
		}

		public MultipartPart[] Multipart
		{
			get
			{
				// Only a live HTTP response carries headers. Data built from an exception always
				// reports null here.
				string ctHeader = response?.Headers["Content-type"];
				if (ctHeader == null
						|| !ctHeader.StartsWith("multipart/"))
				{
					return null;
				}
				return MultipartPart.GetParts(Bytes, ctHeader);
			}
		}

		public void DataReadNotification(object sender, DataReadEventargs e)
		{
			readHandler?.Invoke(sender, e);
			statistics?.RegisterResponseData(e.Data, 0, e.Length);
		}



		public int RetsStatusCode
		{
			get
			{
				try
				{
					// A document whose root is not RETS, including the error documents built by
					// this class, is reported as Invalid_Response.
					if (Xml.DocumentElement.Name != "RETS")
					{
						return (int)RetsApiResult.Invalid_Response;
					}

					try
					{
						XmlNodeList statuses = Xml.GetElementsByTagName("RETS-STATUS");
						if (statuses.Count > 0)
						{
							// When there are several RETS-STATUS elements, the last one wins, and
							// it overrides the ReplyCode on the root.
							return int.Parse(statuses[statuses.Count - 1].Attributes["ReplyCode"].InnerText);
						}
						else
						{
							return int.Parse(Xml.DocumentElement.Attributes["ReplyCode"].InnerText);
						}
					}
					catch (Exception)
					{
						return (int)RetsApiResult.Request_Failed;
						// Exceptions in the try/catch should not happen.
						// ReplyCode is required, so it will be in any well-formatted response.
						// For now we cannot determine a more graceful handling.
					}
				}
				catch (Exception ex)
				{
					// The outer catch covers a failure while getting or parsing Xml. A missing or
					// unparsable ReplyCode is handled by the inner catch.
					Diagnostics.Trace("RetsData.RetsStatusCode",
							ExceptionHandler.Info(ex));
					return (int)RetsApiResult.General_Error;
				}
			}
		}

		public string RetsStatusText
		{
			get
			{
				try
				{
					// The null-conditional means a missing root gives the "Not a RETS document"
					// text rather than the outer catch.
					if (Xml.DocumentElement?.Name != "RETS")
					{
						return "(Not a RETS document)";
					}

					try
					{
						XmlNodeList statuses = Xml.GetElementsByTagName("RETS-STATUS");
						if (statuses.Count > 0)
						{
							return statuses[statuses.Count - 1].Attributes["ReplyText"].InnerText;
						}
						else
						{
							return Xml.DocumentElement.Attributes["ReplyText"].InnerText;
						}
					}
					catch (Exception ex)
					{
						return "(Reply text not found: " + ex.Message + ")";
					}
				}
				catch (Exception ex)
				{
					Diagnostics.Trace("RetsData.RetsStatusText",
							ExceptionHandler.Info(ex));
					return "(Unable to get the reply text)";
				}
			}
		}



		/// Internal class used to build map the RETS DTD entities to files in a local cache
		/// This also prevents the reading of DTD files from the web if the PC is off line.
		internal class DtdResolver : XmlUrlResolver
		{
			/// <summary>
			/// With a base URI, standard resolution applies. Without one, the file must exist in
			/// the local DTD folder, otherwise an XmlException is thrown.
			/// </summary>
			public override Uri ResolveUri(Uri baseUri, string relativeUri)
			{
				if (baseUri != null)
				{
					// RETS servers assure that the DTD is in the same folder as the original request
					// Build from there.
					return base.ResolveUri(baseUri, relativeUri);
				}

				// No folder base, so try something new
				// Create a Uri for the User (or System) App data for RETS
				baseUri = new Uri("file://" + DtdFolder + @"\Dtd");
				// The relative URI resolves against the "Dtd" segment, so the file lands directly
				// in DtdFolder. For example, DtdFolder\Dtd plus "x.dtd" gives DtdFolder\x.dtd.
				Uri u = base.ResolveUri(baseUri, relativeUri);

				// Verify that the file exists
				if (u.Scheme == Uri.UriSchemeFile && !File.Exists(u.LocalPath))
				{
					throw new XmlException("Unable to locate file " + u.LocalPath);
				}

				// We have a valid Uri, probably a file, for the DTD document
				// the System App Data folder
				return u;
			}
		}



		// Parse the specified setting out of the response body.
		// loginInfoType is not case sensitive.
		public static string LoginInfo(string infoName, string loginText)
		{
			// Break lines at \n; trim to remove \r.
			// Note: This also trims any trailing \t on compact format responses.
			if (loginText == null)
			{
				throw new ArgumentNullException("loginText");
			}

			string[] lines = loginText.Split('\n');

			foreach (string l in lines)
			{
				// Only the first '=' splits, so values may contain '='. For example, "Token=a=b"
				// gives the name "Token" and the value "a=b".
				string[] tokens = l.Trim().Split(new Char[] { '=' }, 2);
				if (tokens.Length != 2)
				{
					continue;
				}
				if (string.Compare(tokens[0].Trim(), infoName, true) == 0)
				{
					// The first matching line wins. Lines later in the text cannot override an
					// earlier value.
					return tokens[1].Trim();
				}

				if (string.Compare(tokens[0].Trim(), "Info", true) == 0)
				{
					// An Info line has the form "Info=name;type;value". For a match, the last of
					// at most three parts is returned, so "Info=X;Int;5" for X gives "5".
					string[] subs = tokens[1].Trim().Split(new Char[] { ';' }, 3);
					if (subs.Length > 1
							&& string.Compare(subs[0].Trim(), infoName, true) == 0)
					{
						return subs[subs.Length - 1].Trim();
					}
				}
			}

			return null;
		}

		public static XmlDocument ParseXml(string ResponseDataString)
		{
			try
			{
				XmlDocument xml = new XmlDocument();
				// A null resolver means no external DTD or entity is fetched while the reply is
				// parsed.
				xml.XmlResolver = null;
				xml.LoadXml(ResponseDataString);
				return xml;
			}
			catch (Exception xmlex)
			{
				// Parse failures never throw. The caller gets a RETS error document with the
				// Malformed_Response code.
				return new RetsError((int)RetsApiResult.Malformed_Response,
							"Unable to parse response as XML", xmlex).ToXml();
			}
		}

		public static DataTable ParseCompactData(string data)
		{
			DataTable table = null;
			if (data == null)
			{
				return null;
			}
			// Every line before the first COLUMNS line is ignored. After it, only lines wrapped in
			// DATA tags become rows.
			foreach (string l in data.Split('\n'))
			{
				if (table == null)
				{
					string[] cols = ParseTabbedElement(l, "COLUMNS", CompactDataIndexFieldName);
					if (cols != null)
					{
						table = new DataTable();
						for (int i = 0; i < cols.Length; i++)
						{
							AddUniqueNamedColumn(table, cols[i]);
						}
						table.Rows.Clear();
					}
				}
				else
				{
					// The current row count is passed as the value for the index column, so rows
					// are numbered 0, 1, 2 in order.
					string[] row = ParseTabbedElement(l, "DATA", table.Rows.Count.ToString());
					if (row != null)
					{
						// A column-count mismatch throws instead of padding or truncating, so one
						// bad DATA line loses the whole table.
						if (row.Length < table.Columns.Count)
						{
							throw new RetsClientException(
									"DATA line has less values than the COLUMNS line");
						}

						if (row.Length > table.Columns.Count)
						{
							throw new RetsClientException(
									"DATA line has more values than the COLUMNS line");
						}

						table.Rows.Add(row);
					}
				}
			}

			return table;
		}

		private static string[] ParseTabbedElement(string line, string name, string firstColumn)
		{
			line = line.Trim();
			// Tags are matched case-insensitively by upper-casing both the line and the marker,
			// while the values keep their original case.
			string prefix = "<" + name.ToUpper() + ">";
			string endmark = "</" + name.ToUpper() + ">";

			string test = line.ToUpper();
			if (test.StartsWith(prefix) && test.EndsWith(endmark))
			{
				line = line.Substring(prefix.Length);
				line = line.Substring(0, line.Length - endmark.Length);
				// this trim will not remove extra \t's that indicate empty fields.
				if (line[line.Length - 1] == '\t')
				{
					// The endmark ended with \t</COLUMNS>
					// this left an empty value on the end
					line = line.Substring(0, line.Length - 1);
				}

				// Note, now that we are building a table, we need to know that
				// the INDEX column is named ".index." in row0.
				line = firstColumn + (line);

				return line.Split('\t');
			}

			return null;
		}

		private static void AddUniqueNamedColumn(DataTable table, string name)
		{
			string tmp = name.Trim();
			string newName = tmp;
			int colNbr = 1;
			while (table.Columns.Contains(newName))
			{
				// Duplicate names get a numeric suffix. For example, a second "A" becomes "A1" and
				// a third becomes "A2".
				newName = string.Format("{0}{1}", tmp, colNbr++);
			}
			table.Columns.Add(newName);
		}
	}
}
