using System;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// A command doing nothing.
	/// </summary>
	public sealed class NullDelegateCommand: IDelegateCommand {
		/// <summary>
		/// Execute command.
		/// </summary>
		/// <param name="parameter">null.</param>
		public void Execute(object parameter) { }
		/// <summary>
		/// Return always false.
		/// </summary>
		/// <returns><c>false</c>.</returns>
		/// <param name="parameter">null.</param>
		public bool CanExecute(object parameter) => false;
		/// <summary>
		/// Fired when command can execute state is changed.
		/// </summary>
		public event EventHandler CanExecuteChanged{add {} remove {}}
		/// <summary>
		/// Raise the CanExecuteChanged event.
		/// </summary>
		public void RaiseCanExecuteChanged() { }
	}
}
