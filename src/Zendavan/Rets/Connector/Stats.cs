using System;
using System.Diagnostics;
using Zendavan.Rets.Client;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Traffic and timing of one part of a run (the task, its searches, its media, a step). It
    /// takes the client's reports only while it runs: Start begins anew, Stop pauses and Continue
    /// resumes. Bytes are the bytes received; a delay is the wait from a request to its response.
    /// </summary>
    public class Stats : IStats
    {
        private readonly Stopwatch watch = new Stopwatch();
        private DateTime? requested;
        private int responses;
        private TimeSpan totalDelay;

        public Stats(bool start)
        {
            if (start)
                Start();
        }

        public bool Running
        {
            get { return watch.IsRunning; }
        }

        public long Bytes { get; private set; }

        public TimeSpan Span
        {
            get { return watch.Elapsed; }
        }

        public TimeSpan MaxDelayTime { get; private set; }

        public TimeSpan AvgDelayTime
        {
            get { return responses == 0 ? TimeSpan.Zero : TimeSpan.FromTicks(totalDelay.Ticks / responses); }
        }

        public double BytesPerSec
        {
            get { return Span.TotalSeconds > 0 ? Bytes / Span.TotalSeconds : 0; }
        }

        public void Start()
        {
            Bytes = 0;
            responses = 0;
            totalDelay = MaxDelayTime = TimeSpan.Zero;
            requested = null;
            watch.Reset();
            watch.Start();
        }

        public void Stop()
        {
            watch.Stop();
        }

        public void Continue()
        {
            watch.Start();
        }

        public void RegisterRequest(IHttpRequest request)
        {
            requested = Running ? DateTime.Now : (DateTime?)null;
        }

        public void RegisterRequestData(byte[] data, int offset, int length)
        {
        }

        public void RegisterResponse(IHttpResponse response)
        {
            if (Running && requested != null && response != null)
            {
                TimeSpan delay = DateTime.Now - requested.Value;
                responses++;
                totalDelay += delay;
                if (delay > MaxDelayTime)
                    MaxDelayTime = delay;
            }
            requested = null;
        }

        public void RegisterResponseData(byte[] data, int offset, int length)
        {
            if (Running)
                Bytes += length;
        }
    }
}
