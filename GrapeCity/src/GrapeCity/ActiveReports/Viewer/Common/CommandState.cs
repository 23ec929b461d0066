using System.Threading.Tasks;

namespace GrapeCity.ActiveReports.Viewer.Common
{
	/// <summary>
	/// Defines command state.
	/// </summary>
	public enum CommandState
	{
		/// <summary>
		/// Initial command state.
		/// </summary>
		None,

		/// <summary>
		/// Indicates that command is executing.
		/// Use this state to provide user with the visual cue that command is working.
		/// Gets set automatically by the <see cref="IAsyncCommand"/> implementation when <see cref="DelegateCommand.Execute(object)"/>
		/// call is pending for asynchronous invocation completion.
		/// Reset to <see cref="None"/> when <see cref="Task"/> returned by <see cref="IAsyncCommand.ExecuteAsync(object)"/>
		/// gets completed or faulted.
		/// </summary>
		Executing
	}
}
