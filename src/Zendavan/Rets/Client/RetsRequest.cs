using System;
using System.Net;
using System.Text;
using System.IO;
using Zendavan.Rets;
using System.Xml;
using System.Xml.Schema;
using System.Data;
using System.Web;
using System.Collections.Generic;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// Standard object for RETS client transactions.
	/// Combines the parameters with the Action URL
	/// </summary>
	public class RetsRequest
	{
		private WebHeaderCollection wrsHeaders = null;
		private byte[] _ResponseData = null;
		/// <summary>
		/// Before any Run, ResponseError is non-null, so HttpStatusCode and HttpStatusDescription
		/// report this placeholder rather than success.
		/// </summary>
		private Exception _ResponseError = new ApplicationException("No request has been run yet");
		private XmlDocument _ResponseXml = null;
		private RetsClient _Client;
		private Transaction _Action;

		private XmlValidationResult xmlResult;
		private bool strictUrlEncoding = true;
		private bool xmlChecked = false;
		private List<string> xmlValidationErrors = new List<string>();

		internal RetsRequest(RetsClient client, Transaction action)
		{
			_Client = client;
			_Action = action;
		}

		public bool StrictUrlEncoding
		{
			get { return strictUrlEncoding; }
			set { strictUrlEncoding = value; }
		}
		protected RetsClient InnerClient
		{
			get { return _Client; }
			set { _Client = value; }
		}
		/// <summary>
		/// The RetsClient used for this request object.
		/// (immutable)
		/// </summary>
		public RetsClient Client
		{
			get { return _Client; }
		}

		protected Transaction InnerTransaction
		{
			get { return _Action; }
			set { _Action = value; }
		}

		public Transaction Transaction
		{
			get { return _Action; }
		}

		/// <summary>
		/// Gets/Sets the parameters for this request.
		/// Retrieving an undefined parameter returns null, as do undefined objects.
		/// Setting undefined objects creates a parameter
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		public string this[string parameter]
		{
			get
			{
				int paramStart = -1;
				// The name is matched without case, against the start of the string or right after
				// an '&'. The returned value is left URL-encoded.
				if (_Params.StartsWith(parameter + "=", StringComparison.InvariantCultureIgnoreCase))
				{
					paramStart = 0;
				}
				else
				{
					paramStart = _Params.IndexOf("&" + parameter + "=", StringComparison.InvariantCultureIgnoreCase);
					if (paramStart >= 0)
					{
						paramStart += 1;
					}
				}

				if (paramStart >= 0)
				{
					paramStart += parameter.Length + 1;
					int paramEnd = _Params.IndexOf("&", paramStart, StringComparison.Ordinal);

					if (paramEnd >= 0)
					{
						return _Params.Substring(paramStart, paramEnd - paramStart);
					}
					else
					{
						return _Params.Substring(paramStart);
					}
				}

				// else
				return null;
			}
			set
			{
				int paramStart = -1;
				if (_Params.StartsWith(parameter + "=", StringComparison.InvariantCultureIgnoreCase))
				{
					paramStart = 0;
				}
				else
				{
					// Unlike the getter, paramStart keeps the '&' here, so the removal also takes
					// out the separator in front of the parameter.
					paramStart = _Params.IndexOf("&" + parameter + "=", StringComparison.InvariantCultureIgnoreCase);
				}

				if (paramStart >= 0)
				{
					int paramEnd = _Params.IndexOf("&", paramStart + 1, StringComparison.Ordinal);
					if (paramEnd < 0)
					{
						// The parameter is last, so everything from paramStart to the end is cut
						// off, including its leading '&'.
						_Params = _Params.Substring(0, paramStart);
					}
					else
					{
						_Params = _Params.Remove(paramStart, paramEnd - paramStart);
					}
				}
				// now append it to the end, being sure to URLEncode it as necessary
				if (value == null)
				{
					return;
				}

				if (_Params.Length > 0)
				{
					_Params += "&";
				}

				if (!StrictUrlEncoding)
				{
					// Only %, & and + (and = in names) are encoded.
					// The Encoding of & is correct, because it is not allowed in a 
					// search value, so presumably fail-a-safe from unencoded junk.

					_Params += UrlEncode(parameter, false) + "="
							+ UrlEncode(value, true);
				}
				else
				{
					_Params += HttpUtility.UrlEncode(parameter) + "=" + HttpUtility.UrlEncode(value);
				}
			}
		}

		private static string UrlEncode(string inp, bool isValue)
		{
			// '%' is replaced first, so the escapes added for '&' and '+' are not encoded again.
			string tmp = inp.Replace("%", "%25").Replace("&", "%26").Replace("+", "%2B");
			if (!isValue)
			{
				return tmp.Replace("=", "%3D");
			}
			return tmp;
		}

		/// <summary>
		/// Gets/sets the "URL style" parameters, ready for wire transfer.
		/// </summary>
		public string Parameters
		{
			get { return _Params; }
			set { _Params = value; }
		}

		// "Url-Safe" concatenation of all the parameters.
		private string _Params = "";

		/// <summary>
		/// Runs the HTTP request with no additional Post data.
		/// Redirects to the client's Get/Post method.
		/// </summary>
		/// <returns></returns>
		public bool Run()
		{
			bool ret = _Client.Run(_Action, Parameters);
			FinishRun();
			return ret;
		}

		/// <summary>
		/// Custom HTTP POST that send raw Post-data to the transaction's url.
		/// </summary>
		/// <returns></returns>
		public bool Run(byte[] post)
		{
			bool ret = _Client.Run(_Action, post);
			FinishRun();
			return ret;
		}

		/// <summary>
		/// Copies the client's last-response state and resets the cached XML and validation, so
		/// later reads reflect this run only.
		/// </summary>
		private void FinishRun()
		{
			wrsHeaders = this.Client.ResponseHeaders;
			_ResponseData = this.Client.ResponseData;
			_ResponseError = this.Client.ResponseError;
			_ResponseXml = null;
			xmlValidationErrors.Clear();
			xmlChecked = false;
		}

		/// <summary>
		/// Gets the Response stream for an asynchronous readback of the response.
		/// see RetsResponseStream for details
		/// </summary>
		/// <returns></returns>
		public RetsResponseStream GetResponseStream()
		{
			return _Client.GetResponseStream(_Action, Parameters);
		}

		/// <summary>
		/// Gets the error from the last request; null if the transaction succeeded.
		/// </summary>
		public Exception ResponseError
		{
			get { return _ResponseError; }
		}

		public DataTable ResponseDataTable
		{
			get
			{
				return RetsData.ParseCompactData(ResponseDataString);
			}
		}

		public bool ResponseIsMultipart
		{
			get
			{
				// Throws NullReferenceException before any Run, because wrsHeaders is set only by
				// FinishRun.
				string ctHeader = wrsHeaders["Content-type"];
				return ctHeader != null && ctHeader.StartsWith("multipart/");
			}
		}

		public MultipartPart[] ResponseDataMultipart
		{
			get
			{
				if (!ResponseIsMultipart)
				{
					return null;
				}

				// else
				return MultipartPart.GetParts(ResponseData, wrsHeaders["Content-type"]);
			}
		}

		public XmlDocument ResponseDataXml
		{
			get
			{
				if (_ResponseXml == null)
				{
					try
					{
						if (ResponseData == null)
						{
							_ResponseXml = new RetsError((int)RetsApiResult.General_Error, "Request failed, data is empty").ToXml();
							AddXmlError("Request failed", XmlValidationResult.Invalid);
						}
						else
						{
							_ResponseXml = new XmlDocument();
							// Like RetsData.ParseXml, this document has no resolver, so a
							// DOCTYPE in the reply is not fetched.
							_ResponseXml.XmlResolver = null;
							_ResponseXml.LoadXml(ResponseDataString);
						}
					}
					catch (Exception xmlex)
					{
						_ResponseXml = new RetsError((int)RetsApiResult.Malformed_Response,
								"Unable to parse response as XML", xmlex).ToXml();
						AddXmlError("Unable to parse response as XML", XmlValidationResult.Invalid);
					}
				}

				return _ResponseXml;
			}
		}

		/// <summary>
		/// Simple string version of the ResponseData
		/// </summary>
		public string ResponseDataString
		{
			get
			{
				if (ResponseData != null)
				{
					return System.Text.Encoding.UTF8.GetString(ResponseData);
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Provides the body (if any) of the HTTP response, or the error info.
		/// </summary>
		public byte[] ResponseDataBytes
		{
			get { return _ResponseData; }
		}

		/// <summary>
		/// Provides the body (if any) of the HTTP response, or the error info.
		/// </summary>
		public byte[] ResponseData
		{
			get { return _ResponseData; }
		}

		/// <summary>
		/// inspects the response for a Rets-Status message
		/// </summary>
		public int RetsStatusCode
		{
			get
			{
				try
				{
					if (ResponseDataXml.DocumentElement.Name == "RETS")
					{
						try
						{
							XmlNodeList statuses = ResponseDataXml.GetElementsByTagName("RETS-STATUS");
							if (statuses.Count > 0)
							{
								return int.Parse(statuses[statuses.Count - 1].Attributes["ReplyCode"].InnerText);
							}
							else
							{
								return int.Parse(ResponseDataXml.DocumentElement.Attributes["ReplyCode"].InnerText);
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
					else
					{
						// Not a RETS document.
						return (int)RetsApiResult.Invalid_Response;
					}
				}
				catch (Exception)
				{
					return (int)RetsApiResult.General_Error;
				}
			}
		}

		/// <summary>
		/// Inspects the response for a Rets-Status message.
		/// </summary>
		public string RetsStatusText
		{
			get
			{
				try
				{
					if (ResponseDataXml.DocumentElement.Name == "RETS")
					{
						try
						{
							XmlNodeList statuses = ResponseDataXml.GetElementsByTagName("RETS-STATUS");
							if (statuses.Count > 0)
							{
								return statuses[statuses.Count - 1].Attributes["ReplyText"].InnerText;
							}
							else
							{
								return ResponseDataXml.DocumentElement.Attributes["ReplyText"].InnerText;
							}
						}
						catch (Exception ex)
						{
							return "(Reply text not found: " + ex.Message + ")";
						}
					}
					else
					{
						return "(Not a RETS document)";
					}
				}
				catch (Exception)
				{
					return "(Unable to get the reply text)";
				}
			}
		}

		/// <summary>
		/// The HTTP Status-code as reported by the RETS Authority.
		/// The default value is 200 (e.g. successful)
		/// </summary>
		public int HttpStatusCode
		{
			get
			{
				if (ResponseError == null)
				{
					// No error, success.
					return 200;
				}

				// Any non-WebException becomes null here, which the factory may turn into a
				// missing response, giving -1.
				IHttpResponse response = Client.RequestFactory.GetResponse(ResponseError as WebException);
				if (response == null)
				{
					// We got an error, but not an HTTP status
					return -1;
				}

				return (int)response.StatusCode;
			}
		}

		/// <summary>
		/// The HTTP Status description as reported by the RETS Authority.
		/// The default value is "OK" (e.g. successful).
		/// When an error occurs and the description is not available, the exception or
		/// RETS <= 1.0 error information is provided.
		/// </summary>
		public string HttpStatusDescription
		{
			get
			{
				if (ResponseError == null)
				{
					// No error, success.
					return "OK";
				}

				IHttpResponse response = Client.RequestFactory.GetResponse(ResponseError as WebException);
				if (response == null)
				{
					// We got an error, but not an HTTP status
					return ResponseError.Message;
				}

				return response.StatusDescription;
			}
		}

		/// <summary>
		/// The parameters appended to the Url if the user wants to manually build
		/// the Url for another type of request (like HttpForm or some else).
		/// </summary>
		public string FullGetUrl
		{
			get
			{
				string fullUrl = _Action.Url;
				if (_Params.Length == 0)
				{
					return fullUrl;
				}

				if (fullUrl.IndexOf("?", StringComparison.Ordinal) >= 0)
				{
					return fullUrl + "&" + _Params;
				}
				else
				{
					return fullUrl + "?" + _Params;
				}
			}
		}

		public string GetDefaultDtd()
		{
			string TransN = this.Transaction.NameCaps;
			string format = this["Format"];
			bool compact = false;
			int Colon = 0;
			if (format != null)
			{
				compact = format.StartsWith("compact", StringComparison.InvariantCultureIgnoreCase);
				// The text after the first ':' in Format names the DTD. For example,
				// "STANDARD-XML:RETS-X.dtd" gives "RETS-X.dtd". Without a colon, Colon is 0 and a
				// built-in default is used.
				Colon = format.IndexOf(':') + 1;
			}

			switch (TransN)
			{
				case "GETMETADATA":
					return compact
							? "RETSCOMPACTMETA-20030710.dtd"
							: Colon <= 0 ? "RETSMETADATA-20021015.dtd" : format.Substring(Colon);
				case "SEARCH":
					return compact
							? "RETSCOMPACTSEARCH-20030710.dtd"
							: Colon <= 0 ? "RETS-20021015.dtd" : format.Substring(Colon);
				default:
					return null;
			}
		}

		private void XmlValidationCallBack(object sender,
				System.Xml.Schema.ValidationEventArgs e)
		{
			AddXmlError(e.Message, e.Severity == XmlSeverityType.Warning
					? XmlValidationResult.Warnings : XmlValidationResult.Invalid);
		}

		private void AddXmlError(string message, XmlValidationResult res)
		{
			xmlValidationErrors.Add(message);
			// The result only gets more severe. Callers depend on the enum being ordered from
			// Valid to Invalid.
			if (xmlResult < res)
			{
				xmlResult = res;
			}
		}

		public string[] XmlErrorList
		{
			get
			{
				Validate();
				return xmlValidationErrors.ToArray();
			}
		}

		public string XmlErrors(string delimiter)
		{
			Validate();
			if (xmlValidationErrors.Count == 0)
			{
				return "";
			}
			StringBuilder strbuf = new StringBuilder();

			strbuf.Append(xmlValidationErrors[0]);
			for (int i = 1; i < xmlValidationErrors.Count; i++)
			{
				strbuf.Append(delimiter).Append(xmlValidationErrors[i]);
			}

			return strbuf.ToString();
		}

		public int XmlErrorCount
		{
			get
			{
				Validate();
				return xmlValidationErrors.Count;
			}
		}

		public XmlValidationResult XmlValidationResult
		{
			get
			{
				Validate();
				return xmlResult;
			}
		}

		public bool XmlValid
		{
			get
			{
				return XmlValidationResult <= XmlValidationResult.Warnings;
			}
		}

		private void Validate()
		{
			if (xmlChecked)
			{
				return;
			}

			// Runs only once per response, and FinishRun clears xmlChecked. Validation errors
			// replace any parse errors recorded by ResponseDataXml.
			Validate("RETS", null);
			xmlChecked = true;
		}

		private void Validate(string docTypeName, string dtd)
		{
			xmlValidationErrors.Clear();
			xmlResult = XmlValidationResult.Valid;
			XmlDocument xml = new XmlDocument();
			try
			{
				xml.LoadXml(ResponseDataString);
			}
			catch (Exception ex)
			{
				AddXmlError(ex.Message, XmlValidationResult.Invalid);
				return;
			}

			try
			{
				if (xml.DocumentType == null)
				{
					// need to add one automatically.
					if (dtd == null)
					{
						dtd = GetDefaultDtd();
					}

					if (dtd == null)
					{
						AddXmlError("Not validated: No DTD available"
								, XmlValidationResult.Warnings);
						return;
					}

					// The DOCTYPE is added only to the in-memory copy, so the validating reader
					// can find the DTD by system id when there is none in the reply.
					XmlDocumentType docType = xml.CreateDocumentType(docTypeName, null,
							dtd, null);

					// In case the response does not contain the RETS element
					// validate using a DTD for the requested transaction
					// And do nothing if it is valid.
					// Look for the RETS element
					XmlNodeList retsElements = xml.GetElementsByTagName(docTypeName);

					if (retsElements == null || retsElements.Count < 1)
					{
						AddXmlError("Document does not contain a " + docTypeName + " element",
								XmlValidationResult.Errors);
						return;
					}

					// Insert a Doctype, without processing it.
					xml.InsertBefore(docType, retsElements[0]);
				}
				else if (xml.DocumentElement.Name != docTypeName)
				{
					AddXmlError("Document type is " + xml.DocumentElement.Name + " rather than " + docTypeName,
							XmlValidationResult.Errors);
					return;
				}

				// else
				// This instance has the Element and the Type, read through
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Parse;
				// Without a resolver the DTD is never read and every element is reported undeclared.
				settings.XmlResolver = new RetsData.DtdResolver();
				settings.ValidationType = ValidationType.DTD;
				settings.ValidationEventHandler +=
						new System.Xml.Schema.ValidationEventHandler(XmlValidationCallBack);

				using (Stream strm = new MemoryStream(System.Text.ASCIIEncoding.ASCII.GetBytes(xml.InnerXml)))
				{
					XmlReader validator = XmlReader.Create(strm, settings);

					// The reader has to be read to the end because validation events fire only
					// while reading.
					while (validator.Read())
					{
						string s = validator.Name;
					}
				}
			}
			catch (Exception ex)
			{
				AddXmlError("Cannot validate XML: " + ex.Message, XmlValidationResult.Errors);
				return;
			}
		}
	}

	public class NonRetsTransactionRequest : RetsRequest
	{
		public NonRetsTransactionRequest(string name, RetsClient client, string url)
			: base(client, new Transaction(name, url))
		{
		}

		public NonRetsTransactionRequest(string name, RetsClient client)
			: this(name, client, new Uri(new Uri(client.Transaction("Login").Url), "test").ToString())
		{
			// Drops the trailing "test" (4 characters), leaving the Login URL's folder with its
			// trailing slash.
			Url = Url.Substring(0, Url.Length - 4);
		}

		public string Url
		{
			get { return Transaction.Url; }
			set { InnerTransaction = new Transaction(Transaction.Name, value); }
		}
	}
}
