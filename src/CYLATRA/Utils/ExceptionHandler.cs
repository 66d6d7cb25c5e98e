using System;

namespace CYLATRA.Utils
{
    /// <summary>
    /// A Static class to provide exception content upon the level of detail the production team allows
    /// </summary>
    public static class ExceptionHandler
    {
        /// <summary>
        /// don't try to localise this, it is just a diagnostics tool
        /// (that English may be done better but anyway it will always remain a suspect
        /// English). The real message should be philosophically cared about in your code...
        /// </summary>
        /// <param name="ex">the exception</param>
        /// <returns>exception information string</returns>
        public static string ExceptionInfo(Exception ex)
        {
            // Only the message is kept. The type, stack trace and inner exceptions are left out.
            // ex must not be null.
            return ex.Message;
        }

        /// <summary>
        /// Extension form, so callers can write ex.Info().
        /// </summary>
        public static string Info(this Exception ex)
        {
            return ExceptionInfo(ex);
        }
    }
}
