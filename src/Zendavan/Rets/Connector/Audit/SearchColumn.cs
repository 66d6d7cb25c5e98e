namespace Zendavan.Rets.Connector.Audit
{
    /// <summary>
    /// Columns of a search step's audit record; each value is stored as one byte key.
    /// </summary>
    public enum SearchColumn : byte
    {
        Class,
        Count,
        Format,
        Incremental,
        Limit,
        Query,
        Records,
        Media,
        Seconds,
        SearchTransactions,
        MediaTransactions,
        Indexed,
        RetsStatusCode,
        RetsStatusText
    }
}
