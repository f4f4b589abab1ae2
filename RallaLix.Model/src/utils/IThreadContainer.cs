namespace RallaLix.Model.utils
{
	/// <summary>
	/// The work a ThreadHelper runs on its thread.
	/// </summary>
	public delegate void MethodThread();

	/// <summary>
	/// Told by a ThreadHelper when its named thread starts and when it has stopped.
	/// </summary>
	public interface IThreadContainer
	{
		void StartThread(string propertyName, ThreadHelper thread);

		void StopedThread(string propertyName, ThreadHelper thread);
	}
}
