using System.Collections.Generic;
using Zendavan.Rets.Client;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Hands the client's reports to each of its statistics. Stop pauses those that are running,
    /// for example while a timed-out request waits for a decision, and Start resumes just those.
    /// </summary>
    public class StatsSet : IStats
    {
        private readonly Stats[] members;
        private readonly List<Stats> paused = new List<Stats>();

        public StatsSet(params Stats[] members)
        {
            this.members = members;
        }

        public void Stop()
        {
            foreach (Stats s in members)
                if (s.Running)
                {
                    s.Stop();
                    paused.Add(s);
                }
        }

        public void Start()
        {
            foreach (Stats s in paused)
                s.Continue();
            paused.Clear();
        }

        public void RegisterRequest(IHttpRequest request)
        {
            foreach (Stats s in members)
                s.RegisterRequest(request);
        }

        public void RegisterRequestData(byte[] data, int offset, int length)
        {
            foreach (Stats s in members)
                s.RegisterRequestData(data, offset, length);
        }

        public void RegisterResponse(IHttpResponse response)
        {
            foreach (Stats s in members)
                s.RegisterResponse(response);
        }

        public void RegisterResponseData(byte[] data, int offset, int length)
        {
            foreach (Stats s in members)
                s.RegisterResponseData(data, offset, length);
        }
    }
}
