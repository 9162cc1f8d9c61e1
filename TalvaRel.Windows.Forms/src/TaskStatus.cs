namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Status of a <see cref="Task"/>. The order matters: every status up to Aborting (3) counts
	/// as still running.
	/// </summary>
	public enum TaskStatus
	{
		Initializing = 0,
		Awaiting = 1,
		Processing = 2,
		Aborting = 3,
		Success = 4,
		Warning = 5,
		Failure = 6
	}

	/// <summary>
	/// Represents the method that handles the TaskStatusChanged event of <see cref="Tasks"/>.
	/// </summary>
	public delegate void TaskStatusChangedEventHandler(object sender, TaskStatusChangedEventArgs e);
}
