/*
 * True only when the shared Task.EmailData exists and has both an SMTP sender and an SMTP host.
 */
using CYLATRA.Utils;

namespace Zendavan.Rets.Connector
{
    public class EmailSetting
    {
        public static bool EmailConfigured
        {
            get
            {
                return Task.EmailData != null &&
                    !string.IsNullOrEmpty(Task.EmailData.SmtpSender) && !string.IsNullOrEmpty(Task.EmailData.SmtpHost);
            }
        }
    }
}
