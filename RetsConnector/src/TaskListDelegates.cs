namespace Zendavan.Rets.Connector {
	/// <summary>
	/// A task file of the list's folder was added or changed on disk.
	/// </summary>
	public delegate void TaskFileChangedDelegate(object sender, TaskEventArgs e);

	/// <summary>
	/// Another task is about to be selected; a handler sets Cancel to keep the current one.
	/// </summary>
	public delegate void TaskSelectionChangingDelegate(object sender, TaskPlusEventArgs e);

	/// <summary>
	/// Another task was selected; an empty FileName means no task is left.
	/// </summary>
	public delegate void TaskSelectionChangedDelegate(object sender, TaskEventArgs e);

	/// <summary>
	/// The selected task was double clicked.
	/// </summary>
	public delegate void TaskDoubleclickedDelegate(object sender, TaskEventArgs e);
}
