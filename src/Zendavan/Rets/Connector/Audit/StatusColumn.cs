namespace Zendavan.Rets.Connector.Audit
{
    /// <summary>
    /// Columns of the machine's status record; each value is stored as one byte key.
    /// </summary>
    public enum StatusColumn : byte
    {
        Version,
        LocalIP,
        ExtraFeatures,
        TimeZone,
        PrimaryServerUrl,
        NumberOfTasks,
        NumberOfScheduledTasks,
        AndroidDevices,
        MacAddressList,
        OS
    }
}
