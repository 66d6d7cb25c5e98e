/*
 * Keeps RETS server metadata as XML files on disk and returns a parsed copy while the server still
 * reports the same metadata version and id. Entries are keyed by a SHA-512 hash of login URL, RETS
 * version, user, agent and payload. They are listed in an index file, Metadata.cache, as one
 * "key|hash|version|id" line each, and each XML file is named from the hash of its own content.
 * GetMetadata tries the cache first; otherwise, under a ClientServerMutex, it logs in, checks the
 * cache again and downloads through LoadMetadata, which stores the file and rewrites the index.
 * The constructor loads the index and deletes XML files the index no longer lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Zendavan.Rets.Client;
using CYLATRA.Utils;

namespace Zendavan.Rets.Metadata
{
	/// <summary>
	/// caches metadata.  Not thread safe.
	/// </summary>
	public class MetadataCache : IMetadataProvider
	{
		/// <summary>
		/// Holds the index file and all MD*.xml files; the constructor creates it if absent.
		/// </summary>
		private readonly string cacheFolder;
		
		/// <summary>
		/// In-memory copy of the index, keyed by MdKey; SaveCache writes it out in full.
		/// </summary>
		private Dictionary<string,MdCacheInfo> cache = new Dictionary<string, MdCacheInfo>();

		private static MetadataCache defaultCache = null;



		public MetadataCache(string MetadataCacheFolder)
		{
			cacheFolder = MetadataCacheFolder;
			Directory.CreateDirectory(cacheFolder);
			LoadCache();
		}

		public static MetadataCache Default
		{
			get
			{
				// Created on first use under the common application data folder and reused
				// afterwards.
				return defaultCache ?? (defaultCache = new MetadataCache(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Zendavan\RetsClient\MetadataCache"));
			}
		}


		public METADATA GetMetadata(IRetsClient client)
		{
			return GetMetadata(client, null);
		}


		/// <summary>
		/// Returns null when the client cannot log in. The cache is checked again once the mutex is
		/// held, because another holder may have stored the metadata during the wait.
		/// </summary>
		public METADATA GetMetadata(IRetsClient client, string copyTo)
		{
			Trace(null, "Getting metadata");
			METADATA metadata = FromCache(client, copyTo);
			if (metadata == null)
			{
				using (ClientServerMutex mutex = new ClientServerMutex(client))
				{
					// Waits in 5-second steps, showing a status message each time, with no overall
					// limit.
					while (!mutex.WaitOne(5000))
					{
						Trace(client, "Waiting for opportunity to check metadata");
					}

					if (!client.LoggedIn)
					{
						client.LogIn();
					}

					if (!client.LoggedIn)
					{
						return null;
					}

					metadata = FromCache(client, copyTo) ?? LoadMetadata(client, copyTo);
				}
			}
      Trace(null, "Metadata " + (metadata == null ? "not " : "") + "found");
			return metadata;
		}


		/// <summary>
		/// Returns null for any miss and for any exception. A hit needs a logged-in client, a
		/// reported MetadataVersion, an index entry that IsFor accepts, a parseable file, and a
		/// parsed Version equal to the reported one.
		/// </summary>
		private METADATA FromCache(IRetsClient client, string copyTo)
		{
			try
			{
				Trace(null, "Trying to get metadata from cache");
				if (!client.LoggedIn)
				{
					Trace(null, "Client not logged in");
					return null;
				}
				string version = client.LoginInfo("MetadataVersion");
				if (version == null)
				{
					Trace(null, "Can't use cache, no MetadataVersion reported");
					return null;
				}

				string key = MdKey(client);
				if (!cache.ContainsKey(key))
				{
					Trace(null, "No cached metadata found for {0}", key);
					return null;
				}

				MdCacheInfo ci = cache[key];
				if (ci == null || !ci.IsFor(client))
				{
					Trace(null, "Cached metadata is not for current version {0}", version);
					return null;
				}
				Trace(client, "Getting metadata from cache");
				METADATA md = RETSMetadata.From(FilePath(ci.FileName));
				if(client.Status != null) client.Status.ShowStatus("");
				if (md == null)
				{
					Trace(null, "Metadata not found in the cache");
					return null;
				}
				if (md.Version != version)
				{
					Trace(null, "Cached metadata has incorrect version");
					return null;
				}
				Trace(null, "Metadata found in the cache");
				if (!string.IsNullOrEmpty(copyTo))
				{
					Trace(null, "Copying metadata to {0}", copyTo);
					// Creates copyTo's directory first, and File.Copy overwrites copyTo if it
					// exists.
					Directory.CreateDirectory(Path.GetDirectoryName(copyTo));
					File.Copy(FilePath(ci.FileName), copyTo, true);
					Trace(null, "Metadata copied");
				}
				return md;
			}
			catch (Exception ex)
			{
				Trace(client, "Unable to get metadata from cache: " + ex.Message);
				return null;
			}
		}


		/// <summary>
		/// Downloads into filename, or into a temporary file when filename is null or empty, parses
		/// the file, and caches it when its version matches. Returns null when login or parsing
		/// fails. Download errors throw RetsClientException, while a failed parse or a nonzero
		/// reply code is reported through Fail.
		/// </summary>
		public METADATA LoadMetadata(IRetsClient client, string filename)
		{
			using (ClientServerMutex mutex = new ClientServerMutex(client))
			{
				while (!mutex.WaitOne(5000))
				{
					Trace(client, "Waiting for opportunity to get metadata");
				}

				Trace(null, "Loading Metadata");
				METADATA md = null;
				if (!client.LoggedIn)
				{
					Trace(null, "Logging in for metadata");
					client.LogIn();
					if (!client.LoggedIn)
					{
						Trace(client, "Unable to login. No metadata loaded");
						return null;
					}
				}
				string error = "";
				string mdCopy = filename;
				try
				{
					string key = MdKey(client);
					string v = client.LoginInfo("MetadataVersion");
					if (string.IsNullOrEmpty(mdCopy))
					{
						// The process id in the temporary name stops processes that share the
						// cache folder from writing to the same file.
						mdCopy = FilePath("TP" + key + "-" + System.Diagnostics.Process.GetCurrentProcess().Id + ".xml");
					}
					// Requests the whole system metadata as standard XML, adding StandardNames
					// only when a payload name is set.
					string qs = @"Type=METADATA-SYSTEM&ID=*&Format=STANDARD-XML";
					if (!string.IsNullOrEmpty(client.PayloadName))
					{
						qs += @"&StandardNames=" + client.PayloadName;
					}
					using (RetsResponseStream resp = client.GetResponseStream("GetMetadata", qs))
					{
						try
						{
							Directory.CreateDirectory(Path.GetDirectoryName(mdCopy));
							using (Stream file = File.Create(mdCopy))
							{
								byte[] buffer = new byte[10000];
								for (int count; (count = resp.Read(buffer, 0, buffer.Length)) > 0; )
								{
									file.Write(buffer, 0, count);
								}
							}
						}
						catch (Exception ex)
						{
							throw new RetsClientException("Unable to download metadata: " + ex.Message, ex);
						}
						// Any reply code other than "0" becomes error text that carries the
						// server's reply code and reply text.
						if (resp.ReplyCode == "0")
						{
							Trace(client, "Building metadata");
							try
							{
								md = RETSMetadata.From(mdCopy);
							}
							catch (Exception e1)
							{
								error = e1.Message;
							}
							if (md != null)
							{
								using (Stream file = File.OpenRead(mdCopy))
								{
									// This content hash also names the cache file, MD<hash>.xml.
									md.Hash = Hash(file);
								}
							}
						}
						else
						{
							error = "Server's reply code: " + resp.ReplyCode + " \r\n" + "Server's reply text: " + resp.ReplyText + " \r\n";
						}
					}
					if (md != null)
					{
						Trace(client, "Caching metadata");
						try
						{
							Trace(null, "MD version = " + md.Version);
							Trace(null, "Version = " + v );
							Trace(null, "Tmp File Name = " + mdCopy );
							// Caches only when the server reported a version and the parsed
							// metadata carries the same one; otherwise a temporary file is
							// recycled and nothing is indexed.
							if ( md.Version == v && v != null )
							{
								MdCacheInfo ci = new MdCacheInfo(key, md.Hash, v, client.LoginInfo("MetadataId"));
								string mdFile = FilePath(ci.FileName);
								Trace(null, "Md File Name = " + mdFile);
								// An existing file of that name is recycled first, because
								// File.Move, and File.Copy without overwrite, fail when the target
								// exists.
								if (File.Exists(mdFile))
								{
									Trace(null, "Recycling " + mdFile);
									Recycler.Recycle(mdFile);
									Trace(null, File.Exists(mdFile) ? "Failed to recycle" : " ...recycled");
								}
								Trace(null, "File Name = " + filename );
								// A temporary file is moved into place; a caller's file is copied,
								// so it stays where the caller asked.
								if (string.IsNullOrEmpty(filename))
								{
									File.Move(mdCopy, mdFile);
								}
								else
								{
									File.Copy(mdCopy, mdFile);
								}
								cache[key] = ci;
								Trace(null, "Saving cache");
								SaveCache();
							}
							else if (string.IsNullOrEmpty(filename) && File.Exists(mdCopy))
							{
								Trace(null, "Recycling " + mdCopy);
								Recycler.Recycle(mdCopy);
								Trace(null, File.Exists(mdCopy) ? "Failed to recycle" : " ...recycled");
							}
						}
						catch (Exception ex)
						{
							// Caching failures show only as warnings; the parsed metadata is still
							// returned.
							Warn(client, "Unable to cache metadata: " + ex.Message);
						}
					}

					Trace(null, "Metadata cached");
				}
				finally
				{
					// Runs on every path; after a successful move the temporary file no longer
					// exists, so nothing happens.
					if (string.IsNullOrEmpty(filename) && File.Exists(mdCopy))
					{
						Recycler.Recycle(mdCopy);
					}
				}


				if (!string.IsNullOrEmpty(error))
				{
					Fail(client, error);
				}
				else if (md == null)
				{
					Trace(null, "Metadata not loaded");
				}
				else
				{
					Trace(null, "Metadata loaded");
				}


				return md;
			}
		}


		/// <summary>
		/// Looks up by the same inputs MdKey combines, without needing a client; returns null when
		/// no entry exists.
		/// </summary>
		public string GetHashedVersion(string url, string user, string agent, string retsVersion, string payload)
		{
			string key = MdKey(url, user, agent, retsVersion, payload);
			MdCacheInfo ci;
			if (!cache.TryGetValue(key, out ci))
			{
				return null;
			}
			return ci.Version;
		}

		public string GetHashedMetadataID(string url, string user, string agent, string retsVersion, string payload)
		{
			string key = MdKey(url, user, agent, retsVersion, payload);
			MdCacheInfo ci;
			if (!cache.TryGetValue(key, out ci))
			{
				return null;
			}
			return ci.Id;
		}


		/// <summary>
		/// Uses the same key as MdKey(client) plus IsFor, so an entry for an older version counts
		/// as absent.
		/// </summary>
		public bool HasMetadata(IRetsClient client)
		{
			string key = MdKey(client.LoginUrl, client.Settings.UserName, client.Settings.UserAgent, client.RetsVersion, client.PayloadName);
			return cache.ContainsKey(key) && cache[key].IsFor(client);
		}


		public void Refresh(IRetsClient client)
		{
			DiscardMetadata(client);
		}


		public void DiscardMetadata(IRetsClient client)
		{
			DiscardMetada(MdKey(client));
		}
		/// <summary>
		/// Removes only the XML file and the in-memory entry; the index on disk keeps the entry
		/// until the next SaveCache.
		/// </summary>
		public void DiscardMetada(string key)
		{
			if (!cache.ContainsKey(key))
			{
				return;
			}
			MdCacheInfo ci = cache[key];
			File.Delete(FilePath(ci.FileName));
			cache.Remove(key);
		}


		/// <summary>
		/// Removes the index and the in-memory entries; the MD*.xml files stay on disk.
		/// </summary>
		public void DiscardAll()
		{
			File.Delete(FilePath("Metadata.cache"));
			cache.Clear();
		}



		protected string MdKey(string url, string user, string agent, string retsVersion, string payload)
		{
			// Null parts join as empty text; the result is 128 hex characters from the 64-byte
			// SHA-512 digest.
			return Hash("U" + url + ":V" + retsVersion + ":U" + user + ":A" + agent + ":P" + payload);
		}
		protected string MdKey(IRetsClient client)
		{
			return MdKey(client.LoginUrl, client.Settings.UserName, client.Settings.UserAgent, client.RetsVersion, client.PayloadName);
		}


		public static string Hash(Stream data)
		{
			using (SHA512Managed sha = new SHA512Managed())
			{
				byte[] hash = sha.ComputeHash(data);
				return Hex(hash);
			}
		}


		public static string Hash(string data)
		{
			return Hash(Encoding.ASCII.GetBytes(data));
		}
		public static string Hash(byte[] data)
		{
			using (SHA512Managed sha = new SHA512Managed())
			{
				byte[] hash = sha.ComputeHash(data);
				return Hex(hash);
			}
		}
		private static string Hex(byte[] data)
		{
			StringBuilder hash = new StringBuilder();
			for (int i = 0; i < data.Length; i++)
			{
				// Uppercase hex padded to two places with a space: byte 0x0A becomes " A", and the
				// replace below turns it into "ZA".
				hash.AppendFormat("{0,2:X}", (int)data[i]);
			}
			return hash.ToString().Replace(' ', 'Z');
		}


		private string FilePath(string filename)
		{
			return Path.Combine(cacheFolder, filename);
		}


		private void Trace(IRetsClient client, string format, params object[] args)
		{
			string msg = String.Format(format, args);
			Diagnostics.Trace(typeof(MetadataCache), msg);
			if (client != null)
			{
				if (client.Status != null) client.Status.ShowStatus(msg);
			}
		}
		private void Warn(IRetsClient client, string format, params object[] args)
		{
			string msg = String.Format(format, args);
			Diagnostics.Trace(typeof(MetadataCache), msg);
			if (client != null)
			{
				if (client.Status != null) client.Status.ShowWarningStatus(msg);
			}
		}
		private void Fail(IRetsClient client, string format, params object[] args)
		{
			string msg = String.Format(format, args);
			Diagnostics.Trace(typeof(MetadataCache), msg);
			if (client != null)
			{
				if (client.Status != null) client.Status.ShowErrorStatus(msg);
			}
		}

		/// <summary>
		/// Writes the whole index to a new file, then swaps it in by moving the current file to the
		/// old name and the new file to the current name. The old file is deleted before the swap,
		/// because File.Move fails when its target exists, and deleted again after it.
		/// </summary>
		private void SaveCache()
		{
			string currentCacheFile = FilePath("Metadata.cache");
			string newCacheFile = FilePath("Metadata.new.cache");
			string oldCacheFile = FilePath("Metadata.old.cache");
			Trace(null, "Writing metadata cache to " + newCacheFile);
			using (StreamWriter file = File.CreateText(newCacheFile))
			{
				foreach (MdCacheInfo r in cache.Values)
				{
					file.WriteLine(r.Key + "|" + r.Hash + "|" + r.Version + "|" + r.Id);
				}
			}
			if (File.Exists(oldCacheFile))
			{
				Trace(null, "Deleting " + oldCacheFile);
				File.Delete(oldCacheFile);
			}

			if (File.Exists(currentCacheFile))
			{
				Trace(null, "Moving " + currentCacheFile + " => " + oldCacheFile);
				File.Move(currentCacheFile, oldCacheFile);
			}
			Trace(null, "Moving " + newCacheFile + " => " + currentCacheFile);
			File.Move(newCacheFile, currentCacheFile);

			if (File.Exists(oldCacheFile))
			{
				Trace(null, "Deleting " + oldCacheFile);
				File.Delete(oldCacheFile);
			}
			Trace(null, "Metadata cache saved");
		}


		/// <summary>
		/// A missing or unreadable index keeps the previous dictionary, which is empty when called
		/// from the constructor, and skips the cleanup. Lines without exactly four '|' fields are
		/// skipped, and when a key repeats, its last line wins.
		/// </summary>
		private void LoadCache()
		{
			var previousCache = cache;
			try
			{
				var filesInCache = new Dictionary<string, object>();
				cache = new Dictionary<string, MdCacheInfo>();
				using (StreamReader file = File.OpenText(FilePath("Metadata.cache")))
				{
					for (string line; (line = file.ReadLine()) != null; )
					{
						string[] values = line.Split('|');
						if (values.Length == 4)
						{
							MdCacheInfo ci = new MdCacheInfo(values[0], values[1], values[2], values[3]);
							cache[ci.Key] = ci;
							filesInCache[ci.FileName] = ci;
						}
					}
				}
				try
				{
					// Deletes every MD*.xml file that no index line names; errors during this
					// cleanup are ignored.
					foreach (string file in Directory.GetFiles(cacheFolder, "MD*.xml"))
					{
						if (!filesInCache.ContainsKey(Path.GetFileName(file)))
						{
							File.Delete(file);
						}
					}
				}
				catch (Exception)
				{
				}
			}
			catch (Exception)
			{
				cache = previousCache;
			}
		}


		/// <summary>
		/// One index line; a null version or id is stored as empty text.
		/// </summary>
		private class MdCacheInfo 
		{
			private readonly string key;
			private readonly string hash;
			private readonly string version;
			private readonly string id;

			public MdCacheInfo(string key, string hash, string version, string id)
			{
				this.key = key;
				this.hash = hash;
				this.version = version ?? "";
				this.id = id ?? "";
			}

			public string Key
			{
				get
				{
					return key;
				}
			}
			public string Hash
			{
				get
				{
					return hash;
				}
			}
			public string Version
			{
				get
				{
					return version;
				}
			}
			public string Id
			{
				get
				{
					return id;
				}
			}
			public string FileName
			{
				get
				{
					return "MD" + hash + ".xml";
				}
			}

			/// <summary>
			/// The stored version must equal the server's reported MetadataVersion exactly, so a
			/// null report never matches, since a stored version is never null. MetadataId is
			/// compared only when the server reports one.
			/// </summary>
			public bool IsFor(IRetsClient client)
			{
				if (version != client.LoginInfo("MetadataVersion"))
				{
					return false;
				}
				string mdId = client.LoginInfo("MetadataId");
				if( mdId != null && mdId != id)
				{
					return false;
				}
				return true;
			}
		}
	}
}
