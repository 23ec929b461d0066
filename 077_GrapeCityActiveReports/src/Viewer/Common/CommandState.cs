using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Common
{
	/// <summary>
	/// Represents available command execution states.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CommandState
	{
		/// <summary>
		/// There are no command executions in progress.
		/// </summary>
		None,

		/// <summary>
		/// Command execution is in progress.
		/// </summary>
		Executing
	}
}
