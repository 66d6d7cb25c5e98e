/*
 * Lets code report plain, error and warning status messages to a view.
 */
namespace CYLATRA
{
    public interface IStatusView
    {
        void ShowStatus(string message);
        void ShowErrorStatus(string message);
        void ShowWarningStatus(string message);
    }
}
