/*
 * Exception subclass that also implements IRetsException, so it can be caught through either type.
 */
using System;

namespace Zendavan.Rets.Metadata
{
    public class RetsMetadataException : Exception, IRetsException
    {
        public RetsMetadataException()
            : base()
        {
        }

        public RetsMetadataException(string errorMessage)
            : base(errorMessage)
        {
        }

        /// <summary>
        /// Keeps the caught exception as InnerException, so its stack trace survives the wrapping.
        /// </summary>
        public RetsMetadataException(string errorMessage, Exception ex)
            : base(errorMessage, ex)
        {
        }

    }
}
