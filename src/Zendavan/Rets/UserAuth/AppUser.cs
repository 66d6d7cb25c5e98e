using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.ServiceModel.Configuration;
using System.Text;
using CYLATRA.Utils;
using Zendavan.Rets.Connector;

namespace Zendavan.Rets.UserAuth
{
	/// <summary>
	/// The holder of the licence on this machine: the machine id, the registration state, the
	/// privileges and the user's details. Only a reply of the home-call service (Set) registers the
	/// machine and grants privileges, so a new machine is a free, unregistered user. The state is
	/// one file in the shared application data folder, read by the scheduler service and the
	/// desktop programs alike.
	/// </summary>
	public class AppUser : IAppUser
	{
		private const string FileName = "AppUser.cod";
		private const string HomeCallContract = "HomeCallService.IRcReg";
		private static readonly object sync = new object();
		private static AppUser current;

		private readonly string path;
		private Dictionary<string, string> values = new Dictionary<string, string>();
		private UserPrivilege privileges = UserPrivilege.None;

		public event EventHandler ServersChanged;

		public static AppUser Current
		{
			get
			{
				lock (sync)
					return current ?? (current = new AppUser());
			}
		}

		private AppUser()
		{
			path = Path.Combine(AppDataFolder(), FileName);
			Load();
			// A machine is given its id and checking guid once, the first time any program runs.
			if (Value("MachineId").Length == 0 || Value("CheckingGuid").Length == 0)
				Change(v =>
				{
					if (!v.ContainsKey("MachineId") || v["MachineId"].Length == 0)
						v["MachineId"] = Guid.NewGuid().ToString("N").ToUpperInvariant();
					if (!v.ContainsKey("CheckingGuid") || v["CheckingGuid"].Length == 0)
						v["CheckingGuid"] = Guid.NewGuid().ToString();
				});
		}

		/// <summary>
		/// The coder of what this machine and the home-call service exchange, keyed by the machine id.
		/// </summary>
		public static IDEScoder Coder(string machineId)
		{
			return new DEScoder(machineId, machineId);
		}

		public string AppDataFolder()
		{
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Zendavan", "RetsConnector");
		}

		public string MachineId
		{
			get { return Value("MachineId"); }
		}

		/// <summary>
		/// Set for every program that reads the same file, so the desktop can tell whether it sees
		/// the service's configuration.
		/// </summary>
		public string CheckingGuid
		{
			get { return Value("CheckingGuid"); }
		}

		public bool CheckGuid(string guid)
		{
			return !string.IsNullOrEmpty(guid) && guid == CheckingGuid;
		}

		/// <summary>
		/// Registered: the home-call service has answered this machine at least once.
		/// </summary>
		public bool IsConfigured
		{
			get { return Value("Registered").Length > 0; }
		}

		public UserPrivilege Privileges
		{
			get { return privileges; }
		}

		public IEnumerable<string> PrivilegeNames
		{
			get
			{
				return Enum.GetValues(typeof(UserPrivilege)).Cast<UserPrivilege>().Distinct()
					.Where(p => p != UserPrivilege.None && IsAllowed(p)).Select(p => p.ToString()).ToArray();
			}
		}

		public bool IsAllowed(UserPrivilege privilege)
		{
			return (privileges & privilege) == privilege;
		}

		/// <summary>
		/// Takes a home-call reply: the feature key, coded for this machine, names the privileges
		/// granted. A key that does not decode grants nothing.
		/// </summary>
		public void Set(string featureKey, string availableVersion)
		{
			Change(v =>
			{
				v["Registered"] = DateTime.Now.ToString("s");
				v["FeatureKey"] = featureKey ?? "";
				v["AvailableVersion"] = availableVersion ?? "";
			});
		}

		public string AvailableVersion { get { return Value("AvailableVersion"); } }

		/// <summary>
		/// Every column of the four audit categories (status, user, task, search) is kept.
		/// </summary>
		public bool IsAuditing(int category, int column)
		{
			return category >= 0 && category <= 3;
		}

		public string MacAddress
		{
			get
			{
				try
				{
					return string.Join(",", NetworkInterface.GetAllNetworkInterfaces()
						.Select(n => n.GetPhysicalAddress().ToString()).Where(a => a.Length > 0).Distinct().ToArray());
				}
				catch (Exception ex)
				{
					Diagnostics.Trace(GetType(), ex);
					return "";
				}
			}
		}

		/// <summary>
		/// The machine's server list, kept here by the scheduler service for every user.
		/// </summary>
		public string SerializedServers
		{
			get { return Value("SerializedServers"); }
			set
			{
				Change(v => v["SerializedServers"] = value ?? "");
				ServersChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public UserInfo UserInfo
		{
			get { return new UserInfo(Value("UserInfo"), code => Change(v => v["UserInfo"] = code)); }
		}

		/// <summary>
		/// The site of the home-call service, from the program's configuration; empty without one.
		/// </summary>
		public string HomeCallAddress
		{
			get
			{
				try
				{
					var clients = ConfigurationManager.GetSection("system.serviceModel/client") as ClientSection;
					if (clients != null)
						foreach (ChannelEndpointElement endpoint in clients.Endpoints)
							if (endpoint.Contract == HomeCallContract && endpoint.Address != null)
								return endpoint.Address.GetLeftPart(UriPartial.Authority);
				}
				catch (Exception ex)
				{
					Diagnostics.Trace(GetType(), ex);
				}
				return "";
			}
		}

		/// <summary>
		/// Opens the upgrade request of the home-call site for this machine.
		/// </summary>
		public void RequestFeatureUpgrade()
		{
			string site = HomeCallAddress;
			if (site.Length == 0)
				throw new ApplicationException("The home-call service is not configured");
			Process.Start(site + "/?MachineID=" + Uri.EscapeDataString(MachineId));
		}

		private string Value(string key)
		{
			lock (sync)
			{
				string value;
				return values.TryGetValue(key, out value) ? value : "";
			}
		}

		/// <summary>
		/// Reads the file again before changing it, so a change made by another program is kept.
		/// </summary>
		private void Change(Action<Dictionary<string, string>> change)
		{
			lock (sync)
			{
				Load();
				change(values);
				privileges = Decode(values);
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllLines(path, values.Select(kv => kv.Key + "\t" + Convert.ToBase64String(Encoding.UTF8.GetBytes(kv.Value))).ToArray());
				}
				catch (Exception ex)
				{
					Diagnostics.Trace(GetType(), "Unable to save {0}: {1}", path, ex);
				}
			}
		}

		private void Load()
		{
			lock (sync)
			{
				var read = new Dictionary<string, string>();
				try
				{
					if (File.Exists(path))
						foreach (string line in File.ReadAllLines(path))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								read[line.Substring(0, tab)] = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(tab + 1)));
						}
				}
				catch (Exception ex)
				{
					Diagnostics.Trace(GetType(), "Unable to read {0}: {1}", path, ex);
				}
				values = read;
				privileges = Decode(values);
			}
		}

		private static UserPrivilege Decode(Dictionary<string, string> v)
		{
			string key, machine;
			if (!v.TryGetValue("FeatureKey", out key) || string.IsNullOrEmpty(key) || !v.TryGetValue("MachineId", out machine))
				return UserPrivilege.None;
			UserPrivilege granted;
			string text = Coder(machine).Decrypt(key);
			return text != null && Enum.TryParse(text, out granted) ? granted : UserPrivilege.None;
		}
	}
}
