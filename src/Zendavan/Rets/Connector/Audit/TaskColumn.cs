namespace Zendavan.Rets.Connector.Audit
{
    /// <summary>
    /// Columns of a task run's audit record; each value is stored as one byte key.
    /// </summary>
    public enum TaskColumn : byte
    {
        ServerUrl,
        UserName,
        UserAgent,
        Started,
        Version,
        Payload,
        TaskSeconds,
        TaskStatus
    }
}
