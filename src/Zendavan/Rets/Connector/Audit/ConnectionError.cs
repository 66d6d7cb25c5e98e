/*
 * Records a connection outcome with its message, the Windows account name and a timestamp, and
 * turns it into and back from four tab-separated fields. Data writes the fields in a fixed order
 * after an optional prefix, and the array and string constructors read them back in that order.
 */
using System;
using System.Security.Principal;

namespace Zendavan.Rets.Connector.Audit
{
	public class ConnectionError
	{
		public enum Result { NoError, NoClient, NoResponse, Misdirected, Failed,
			Succeeded = NoError, Ok = NoError, NotResponsive = NoClient, NoReturn = NoResponse, NotResponsiveBut = Misdirected, ServiceFailed = Failed };
		public static readonly int DataSize = 4;
		private Result status;
		private String text;
		private String principal;
		private DateTime date;

		public Result Status { get { return status; } }
		public String Text { get { return text; } internal set { text = value; } }
		public String Principal { get { return principal; } }
		public DateTime Date { get { return date; } }

		public ConnectionError(Result status, String text, String principal, DateTime date)
		{
			this.status = status;
			this.text = text;
			this.principal = principal;
			this.date = date;
		}
		/// <summary>
		/// Takes the principal from the current Windows identity and the date from local time.
		/// </summary>
		public ConnectionError(Result status, String text) : this(status, text, WindowsIdentity.GetCurrent().Name, DateTime.Now) { }

		/// <summary>
		/// Reads four fields from start onward, so data needs at least start + 4 entries; the
		/// status name is matched ignoring case.
		/// </summary>
		public ConnectionError(String[] data, int start) : this((Result)Enum.Parse(typeof(Result), data[start], true),
			data[start + 1], data[start + 2], DateTime.Parse(data[start + 3])) { }
		public ConnectionError(String data) : this(data.Split('\t'), 0) { }

		public string[] Data(params string[] prefix)
		{
			// DataSize must equal the four fields written below.
			string[] s = new string[prefix.Length + DataSize];
			int c;

			for (c = 0; c < prefix.Length; c++)
				s[c] = prefix[c];
			s[c++] = status.ToString();
			s[c++] = text;
			s[c++] = principal;
			s[c++] = date.ToString();
			return s;
		}

		public override String ToString()
		{
			String[] data = Data();
			// Tabs and line breaks become spaces, so text "a\tb" yields "a b" and the line keeps
			// exactly four columns.
			for (int i = 0; i < DataSize; i++)
				data[i] = data[i].Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
			return String.Join("\t", data);
		}
	}
}
