using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	/// Minimal command contract. Control.Bind passes null as the parameter to both Execute and
	/// CanExecute.
	/// </summary>
	public interface ICommand
	{
		void Execute(object parameter);
		bool CanExecute(object parameter);
		event EventHandler CanExecuteChanged;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDelegateCommand : ICommand
	{
		/// <summary>
		/// Raise this after state changes, so bound controls query CanExecute again and update
		/// Enabled.
		/// </summary>
		void RaiseCanExecuteChanged();
	}
}

namespace GrapeCity.ActiveReports.Viewer.Common
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IAsyncCommand : GrapeCity.Viewer.Common.IDelegateCommand, GrapeCity.Viewer.Common.ICommand
	{
		/// <summary>
		/// Async counterpart of Execute. It returns a Task the caller can await.
		/// </summary>
		Task ExecuteAsync(object parameter);
	}

	/// <summary>
	/// State of a command.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CommandState
	{
		/// <summary>
		/// The default state. The UI should enable this command if it can be executed.
		/// </summary>
		None,

		/// <summary>
		/// A command is being executed. The UI should disable the corresponding command control.
		/// </summary>
		Executing,
	}
}
