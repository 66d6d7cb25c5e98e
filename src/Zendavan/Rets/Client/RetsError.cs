/*
 * Builds a RETS error document as text: a RETS root carrying a reply code and escaped reply text,
 * self-closing or wrapping a body. The exception constructors turn an exception's message, type
 * and stack trace into a RETS_Exception body; ToXml parses the stored text into a new document
 * each call.
 */
using System.Xml;
using System;
using System.Security;
using System.Text;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// Formats a RETS reply code and reply text into a RETS error document.
	/// </summary>
	public class RetsError
	{
		private string text;

		public RetsError(int replyCode, string replyText, string body)
		{
			text = string.Format("<RETS ReplyCode=\"{0}\" ReplyText=\"{1}\"",
					replyCode, SecurityElement.Escape(replyText));

			// A null or empty body gives the self-closing form.
			if (!string.IsNullOrEmpty(body))
			{
				// The body is added unescaped, so it must already be well-formed XML for ToXml to
				// load.
				text += ">\r\n" + body + "\r\n</RETS>";
			}
			else
			{
				text += "/>";
			}
		}

		public RetsError(int replyCode, string replyText, Exception ex)
			: this(replyCode, replyText,
					new StringBuilder()
					.Append("<RETS_Exception>\r\n")
					.Append("\t<Message>" + SecurityElement.Escape(ex.Message) + "</Message>\r\n")
					.Append(string.Format("\t<Type>{0}</Type>\r\n", ex.GetType()))
					.Append(ex.StackTrace == null ? ""
							: "\t<StackTrace>\r\n\t" + SecurityElement.Escape(ex.StackTrace).Replace("\r\n", "\r\n\t")
							+ "\r\n\t</StackTrace>\r\n")
					.Append("</RETS_Exception>")
					.ToString())
		{
		}

		public RetsError(int replyCode, string replyText)
			: this(replyCode, replyText, "")
		{ }

		public RetsError(int replyCode, Exception ex)
			: this(replyCode, ex.Message, ex)
		{ }

		public XmlDocument ToXml()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(text);
			return doc;
		}

		public override string ToString()
		{
			return text;
		}
	}
}
