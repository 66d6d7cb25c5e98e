/*
 * Exception for the metadata browser that records the text of the tree node involved and writes
 * that text, the stack trace and any inner exception into its ToString output.
 */
using System;
using Zendavan.Rets;

namespace Zendavan.Rets.Connector.Browser
{
	/// <summary>
	/// Summary description for MetadataBrowserException.
	/// </summary>
	public class MetadataBrowserException : Exception , IRetsException
	{
		private string nodeText;

		public string NodeText {get {return nodeText;} }  

		public MetadataBrowserException(string text, string nodeText, Exception innerException) : base(text,innerException)
		{
			this.nodeText = nodeText;
		}

		public MetadataBrowserException(string text,string nodeText) : this(text,nodeText,null)
		{
		}

		/// <summary>
		/// Takes its message from innerException, so innerException must not be null here.
		/// </summary>
		public MetadataBrowserException(Exception innerException,string nodeText) : this(innerException.Message,nodeText,innerException)
		{
		}

		public override string ToString()
		{
			if (InnerException == null)
				return String.Format("MetadataBrowserExcetion: {0}\r\nNode Text: {1}\r\nStack :\r\n{2}",
					Message,nodeText,StackTrace);
		
			// The inner exception goes in through its own ToString, so its stack and nested causes
			// appear in full.
			return String.Format(
				"MetadataBrowserExcetion: {0}\r\nNode Text: {1}\r\nStack :\r\n{2}\r\n\r\nInner Exception:\r\n{3}",
				Message, nodeText ,StackTrace,InnerException);
		}

	}

}
