namespace Zendavan.Rets.Connector.Audit
{
    /// <summary>
    /// Columns of a user's audit record; each value is stored as one byte key.
    /// </summary>
    public enum UserColumn : byte
    {
        UserID,
        MachineId,
        LocalName,
        MetadataBrowsed,
        MinutesInDesktop,
        SessionLength
    }
}
