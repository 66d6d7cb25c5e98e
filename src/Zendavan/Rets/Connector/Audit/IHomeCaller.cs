using System;

namespace Zendavan.Rets.Connector.Audit
{
    /// <summary>
    /// The scheduler's view of the home call: the lease it keeps alive, the last connection error,
    /// and the task counts reported with the audit.
    /// </summary>
    public interface IHomeCaller
    {
        DateTime LastCall { get; }
        DateTime ExpirationDate { get; }
        bool IsAlive { get; }
        bool IsFresh { get; }
        int NumberOfTasks { get; set; }
        int NumberOfScheduledTasks { get; set; }
        ConnectionError LastConnectionError { get; set; }

        void CallHome();
        void CheckMachineStatus();
    }
}
