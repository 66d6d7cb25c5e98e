/*
 * Keeps the server entry list in the application's user settings. Save replaces the stored
 * collection's contents and persists it. Load tries three sources in order: the current setting,
 * the same setting from the previous version, then user.config files left in older version folders
 * on disk. It moves to the next source only while nothing has been found. The private Load
 * overload feeds each source into the result and drops blank entries on the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Diagnostics;
using System.Xml;
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector.ServerInfo
{
    class LocalRetsServerInfoRepository : IRetsServerInfoRepository
    {
        #region IRetsServerInfoRepository Members

        /// <summary>
        /// Entries are stored exactly as given, blanks and duplicates included; blanks are dropped
        /// only when loading.
        /// </summary>
        public void Save(IEnumerable<string> data)
        {
            StringCollection sc = Properties.Settings.Default.Servers;
            sc.Clear();
            foreach (String s in data)
            {
                sc.Add(s);
            }
            // Assigned back so the setting counts as changed: Mono's settings write only those.
            Properties.Settings.Default.Servers = sc;
            // Persists to the user config file; a write failure propagates to the caller.
            Properties.Settings.Default.Save();
        }

        public IEnumerable<string> Load()
        {
            List<String> list = new List<string>();
            Load(Properties.Settings.Default.Servers, list);
            // One non-blank current entry is enough to skip both fallbacks.
            if (list.Count == 0)
            {
                // The as-cast gives null when the value is missing or is not a StringCollection,
                // and the overload ignores a null source.
                Load(Properties.Settings.Default.GetPreviousVersion("Servers") as StringCollection, list);
            }
            if (list.Count == 0)
            {
                LoadOlderVersions(list);
            }
            return list;
        }

        IDEScoder coder = RetsServerInfo.DefCoder;
        public IDEScoder Coder
        {
            get { return coder; }
        }

        #endregion

        /// <summary>
        /// Appends source entries whose trimmed text is non-empty but keeps the untrimmed text, so
        /// {"a", " ", ""} adds only "a". A null source adds nothing.
        /// </summary>
        private void Load(StringCollection source, List<String> list)
        {
            if (source != null)
            {
                foreach (String s in source)
                {
                    if (s.Trim().Length > 0)
                        list.Add(s);
                }
            }
        }

        /// <summary>
        /// Try to retreive the server settings from the previous version.
        /// </summary>
        private void LoadOlderVersions(List<String> list)
        {
            // Entries reach list only after every folder is read, so an exception anywhere in the
            // scan is logged and leaves list empty.
            try
            {
                // Scans every version folder named "RetsConnector.*" under the local application
                // data "Zendavan" folder and each settings subfolder inside it.
                String dir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                dir = Path.Combine(dir, "Zendavan");
                if (!Directory.Exists(dir))
                {
                    Diagnostics.Trace("RetsServerInfo", "Cannot retreive previous server settings since folder '{0}' does not exist", dir);
                    EventLog.WriteEntry("Rets Connector", "Cannot retreive previous server settings since folder '" + dir + "' does not exist");
                }
                else
                {
                    Dictionary<String, String> dict = new Dictionary<string, string>();

                    // dict is keyed by an entry's first tab field, so a server seen in several
                    // folders keeps the value read last.
                    foreach (String vdir in Directory.GetDirectories(dir, "RetsConnector.*"))
                    {
                        foreach (String cfgdir in Directory.GetDirectories(vdir))
                        {
                            String filename = Path.Combine(cfgdir, "user.config");
                            if (File.Exists(filename))
                            {
                                XmlDocument doc = new XmlDocument();
                                doc.Load(filename);
                                // Looks for the string array under the Connector settings section
                                // first, then under the ServerInfo section; only the first match
                                // in each file is read.
                                XmlNode node = doc.DocumentElement.SelectSingleNode("/configuration/userSettings/Zendavan.Rets.Connector.Properties.Settings/setting/value/ArrayOfString");
                                if (node == null)
                                    node = doc.DocumentElement.SelectSingleNode("/configuration/userSettings/Zendavan.Rets.Connector.ServerInfo.Properties.Settings/setting/value/ArrayOfString");
                                if (node != null)
                                {
                                    Diagnostics.Trace("RetsServerInfo", "{0} servers found in {1}", node.SelectNodes("string").Count, filename);
                                    foreach (XmlElement item in node.SelectNodes("string"))
                                    {
                                        String val = item.InnerText;
                                        String[] parts = val.Split(new[] { '\t' });
                                        // Entries are tab-separated, and those with fewer than
                                        // four fields are skipped: "srv\tuser\tpw\tx" is kept
                                        // under key "srv", while "a\tb\tc" is not.
                                        if (parts.Length > 3)
                                        {
                                            EventLog.WriteEntry("Rets Connector", "Server '" + parts[0] + "' found in " + filename);
                                            dict[parts[0]] = val;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                Diagnostics.Trace("RetsServerInfo", "No user.config found in {0}", vdir);
                            }
                        }
                    }
                    if (dict.Count > 0)
                    {
                        StringCollection sc = new StringCollection();
                        // Going through the shared overload also drops entries whose text trims to
                        // nothing.
                        foreach (String val in dict.Values)
                            sc.Add(val);
                        Load(sc, list);
                    }
                    else
                    {
                        Diagnostics.Trace("RetsServerInfo", "No servers found in config files in " + dir);
                        EventLog.WriteEntry("Rets Connector", "No servers found in config files in " + dir);
                    }
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry("Rets Connector", "Failed to load old version of server list: \r\n" + ex.ToString());
            }
        }

    }
}
