using System.Collections.Generic;

namespace Zendavan.Rets.Connector
{
    /// <summary>
    /// Finds the tasks that use a server and assigns a server to a task; the main window is the
    /// one that knows the tasks, and the server dialogs and the metadata browser reach it through
    /// this interface.
    /// </summary>
    public interface ITaskServerAssigner
    {
        /// <summary>
        /// All tasks of the task folder.
        /// </summary>
        IEnumerable<Task> Tasks();

        /// <summary>
        /// The tasks assigned to the server by name, or using the same login details.
        /// </summary>
        IEnumerable<Task> Tasks(RetsServerInfo server, string url, string username, string useragent, string payload);

        /// <summary>
        /// The names of the tasks Tasks(server, ...) returns.
        /// </summary>
        IEnumerable<string> TaskNames(RetsServerInfo server, string url, string username, string useragent, string payload);

        /// <summary>
        /// Gives the server's details to the task, saving it when it had no pending edits.
        /// </summary>
        bool Assign(Task task, RetsServerInfo server);

        /// <summary>
        /// Drops the cached metadata of the server when its login details changed.
        /// </summary>
        bool HandleCache(RetsServerInfo server);
    }
}
