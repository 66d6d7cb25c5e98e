using System;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Thrown when a server definition is added beyond what the user's version allows.
    /// </summary>
    public class ServerLimitException : ApplicationException
    {
        public ServerLimitException(string message)
            : base(message)
        {
        }
    }
}
