/*
 * Writes server entries to the "RetsConnectorScheduler" broadcast pipe as one newline-joined,
 * encoded message prefixed with "V", but reads them from the current user's serialized server
 * string, so saving and loading use different stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVOLIX.NamedPipe;
using Zendavan.Rets.UserAuth;

namespace Zendavan.Rets.Connector.ServerInfo
{
    class GlobalRetsServerInfoRepository : IRetsServerInfoRepository
    {
        #region IRetsServerInfoRepository Members

        public void Save(IEnumerable<string> data)
        {
            using (var pipe = new BroadcastListener("RetsConnectorScheduler"))
            {
                pipe.Connect();
                pipe.Write("V" + Pipe.Encode(string.Join("\n", data.ToArray())));
            }
        }

        public IEnumerable<string> Load()
        {
            // Blank lines are dropped, so "a\n\nb\n" yields "a" and "b".
            return AppUser.Current.SerializedServers.Trim().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
        }

        IDEScoder coder = RetsServerInfo.DefCoder;
        public IDEScoder Coder
        {
            get { return coder; }
        }

        #endregion
    }
}
