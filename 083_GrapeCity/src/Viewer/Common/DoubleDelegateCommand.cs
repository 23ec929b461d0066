using System;
using System.ComponentModel;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// Combines two delegate commands
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DoubleDelegateCommand : IDelegateCommand, IDisposable {
		/// <summary>
		/// This starts as the no-op command rather than null, so the wrapper can be used at once
		/// and CanExecute returns false.
		/// </summary>
		private IDelegateCommand _command = DelegateCommand.NullCommand;

		/// <summary>
		/// The target command.
		/// </summary>
		public IDelegateCommand Command {
			get { return _command; }
			set {
				// The old command is unsubscribed first, so a replaced command can no longer raise
				// events through this wrapper.
				if (_command != null) {
					_command.CanExecuteChanged -= CommandOnCanExecuteChanged;
				}
				_command = value;
				if (_command != null) {
					_command.CanExecuteChanged += CommandOnCanExecuteChanged;
				}
				// This fires on every assignment, including a reassignment of the same command, so
				// bound controls refresh their enabled state.
				RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// Events from the wrapped command are re-raised with this wrapper as sender.
		/// </summary>
		private void CommandOnCanExecuteChanged(object sender, EventArgs args) {
			RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Raises the <see cref="CanExecuteChanged"/> event.
		/// </summary>
		/// <param name="e">Event argument.</param>
		private void OnCanExecuteChanged(EventArgs e)
		{
			CanExecuteChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Defines the method to be called when the command is invoked.
		/// </summary>
		/// <param name="parameter">Command parameter.</param>
		public void Execute(object parameter) {
			if (_command != null)
				_command.Execute(parameter);
		}

		/// <summary>
		/// Defines the method that determines whether the command can execute in its current state.
		/// </summary>
		/// <param name="parameter">Command parameter.</param>
		/// <returns>true if this command can be executed; otherwise, false.</returns>
		public bool CanExecute(object parameter) {
			// Null is possible after Dispose or an explicit null assignment, and counts as not
			// executable.
			if (_command == null) return false;
			return _command.CanExecute(parameter);
		}


		/// <summary>
		/// Defines the method to be called when the can execute value is changed.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// Raise the CanExecuteChanged event.
		/// </summary>
		public void RaiseCanExecuteChanged() {
			OnCanExecuteChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources
		/// </summary>
		public void Dispose() {
			// Only the link to the wrapped command is broken. Handlers attached to this wrapper's
			// own event stay attached.
			if (_command != null) {
				_command.CanExecuteChanged -= CommandOnCanExecuteChanged;
				_command = null;
			}
		}
	}
}
