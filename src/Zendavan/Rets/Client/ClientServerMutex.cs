using System;
using System.Threading;
using Zendavan.Rets.Metadata;

namespace Zendavan.Rets.Client
{
	/// <summary>
	/// Lets one client at a time work with a server as a given user, across the threads and
	/// processes of this machine. It is a named Mutex, so the thread holding it may take it again
	/// (LoadMetadata under GetMetadata, a task run around both); each wait that succeeded is
	/// released on Dispose.
	/// </summary>
	public class ClientServerMutex : IDisposable
	{
		private readonly Mutex mutex;
		private int held = 0;

		public ClientServerMutex(IRetsClient client)
			: this(client.LoginUrl, client.Settings.UserName)
		{
		}

		public ClientServerMutex(string url, string userName)
		{
			// The name is hashed because a mutex name may not hold backslashes.
			mutex = new Mutex(false, "Zendavan.Rets.Client." + MetadataCache.Hash(url + "\n" + userName));
		}

		/// <summary>
		/// True when this thread holds the mutex, false when the time ran out.
		/// </summary>
		public bool WaitOne(int millisecondsTimeout)
		{
			try
			{
				if (!mutex.WaitOne(millisecondsTimeout))
				{
					return false;
				}
			}
			catch (AbandonedMutexException)
			{
				// The holder ended without releasing it; this thread holds it now.
			}
			held++;
			return true;
		}

		public void Dispose()
		{
			for (; held > 0; held--)
			{
				mutex.ReleaseMutex();
			}
			mutex.Close();
		}
	}
}
