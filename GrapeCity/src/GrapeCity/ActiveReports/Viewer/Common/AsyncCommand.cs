/*
 * Wraps a task-returning delegate and a predicate as a command; Execute raises StateChanged with
 * Executing, awaits the delegate, then raises None even when the task fails.
 */
using System;
using System.Threading.Tasks;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Viewer.Common
{
	public sealed class AsyncCommand : IAsyncCommand
	{
		private readonly Func<object, Task> _executeAction;
		private readonly Func<object, bool> _canExecute;

		public AsyncCommand(Func<object, Task> executeAction, Func<object, bool> canExecute)
		{
			_executeAction = executeAction;
			_canExecute = canExecute;
		}

		/// <summary>
		/// Being async void, a failure in the task is not returned to the caller; it surfaces on
		/// the calling context after None has been raised.
		/// </summary>
		public async void Execute(object parameter)
		{
			StateChanged?.Invoke(this, CommandState.Executing);

			try
			{
				await ExecuteAsync(parameter);
			}
			finally
			{
				StateChanged?.Invoke(this, CommandState.None);
			}
		}

		public bool CanExecute(object parameter)
		{
			return _canExecute(parameter);
		}

		public event EventHandler<CommandState> StateChanged;

		public event EventHandler CanExecuteChanged;

		public Task ExecuteAsync(object parameter)
		{
			return _executeAction(parameter);
		}

		/// <summary>
		/// CanExecuteChanged fires only when this is called; nothing here watches the predicate's
		/// inputs.
		/// </summary>
		public void RaiseCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}
	}
}
