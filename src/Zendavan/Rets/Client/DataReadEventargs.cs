using System;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// One chunk of a response as it came from the server, and the count read so far.
	/// </summary>
	public class DataReadEventargs : EventArgs
	{
		private readonly byte[] data;
		private readonly int length;
		private readonly long bytesRead;

		public DataReadEventargs(byte[] data, int length, long bytesRead)
		{
			this.data = data;
			this.length = length;
			this.bytesRead = bytesRead;
		}

		/// <summary>
		/// The chunk is in the first Length bytes.
		/// </summary>
		public byte[] Data
		{
			get { return data; }
		}

		public int Length
		{
			get { return length; }
		}

		/// <summary>
		/// Bytes of this response read from the server, this chunk included.
		/// </summary>
		public long BytesRead
		{
			get { return bytesRead; }
		}
	}
}
