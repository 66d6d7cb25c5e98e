namespace Zendavan.Rets
{
    /// <summary>
    /// Marks the exceptions raised by the RETS libraries, so they can be caught through this interface.
    /// </summary>
    public interface IRetsException
    {
    }
}
