using System.ComponentModel;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.Framework.Commands
{
	/// <summary>
	/// Represents an WPF <see cref="ICommand"/> 
	/// with the added ability to invoke a handler when executed.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IDelegateCommand : ICommand
	{
		/// <summary>
		/// Raises <see cref="ICommand.CanExecuteChanged"/> so every 
		/// command invoker can requery <see cref="ICommand.CanExecute"/>.
		/// </summary>
		void RaiseCanExecuteChanged();
	}
}
