using System;
using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.Viewer.Common
{
	/// <summary>
	///     Dual delegate command allowing to set execution delegate definitively
	///     along with providing mutable command that can be set externally.
	/// </summary>
	public sealed class DoubleDelegateCommand : IDelegateCommand
	{
	    /// <summary>
	    /// Starts as the null-object command so CanExecute and Execute work before any command is
	    /// assigned.
	    /// </summary>
	    private IDelegateCommand _command = DelegateCommand.NullCommand;

	    /// <summary>
		///     Command that will be used as a mutable runtime command
		///     to provide events and command execution from delegate.
		/// </summary>
		/// <remarks>
		///     Command usually set from delegate
		/// </remarks>
		public IDelegateCommand Command
		{
			get => _command;
		    set
		    {
		        // Unhook from the old command first so a replaced command no longer raises this
		        // wrapper's event.
		        if (_command != null)
		        {
		            _command.CanExecuteChanged -= CommandOnCanExecuteChanged;
		        }
                _command = value;
                if (_command != null)
		        {
                    _command.CanExecuteChanged += CommandOnCanExecuteChanged;
                }
		        // Listeners re-query CanExecute because the new command may differ from the old
		        // one.
		        RaiseCanExecuteChanged();
		    }
		}

        private void CommandOnCanExecuteChanged(object sender, EventArgs args)
        {
            RaiseCanExecuteChanged();
        }

        private void OnCanExecuteChanged(EventArgs e)
        {
            EventHandler changed = this.CanExecuteChanged;
            changed?.Invoke((object) this, e);
        }

        /// <inheritdoc />
        public void Execute(object parameter)
		{
			_command?.Execute(parameter);
		}

		/// <inheritdoc />
		public bool CanExecute(object parameter)
		{
			// A null command, as after Dispose or an explicit null assignment, makes CanExecute
			// always false.
			return _command != null && _command.CanExecute(parameter);
		}

		/// <inheritdoc />
		public event EventHandler CanExecuteChanged;


		/// <summary>
		///     Raises <see cref="EventHandler" /> for CanExecute on listeners
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			OnCanExecuteChanged(EventArgs.Empty);
		}

		public void Dispose()
		{
			// After Dispose, Execute does nothing and CanExecute returns false.
			if (_command != null)
			{
				_command.CanExecuteChanged -= CommandOnCanExecuteChanged;
                _command = null;
			}
		}
    }
}
