using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GrapeCity.Viewer.Common {
	/// <summary>
	/// An abstract command to process.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class DelegateCommand : DelegateCommand<object>{
		/// <summary>
		/// The null command.
		/// </summary>
		public static readonly IDelegateCommand NullCommand = new NullDelegateCommand();

		/// <summary>
		/// Initializes a new instance of the <see cref="DelegateCommand"/> class.
		/// </summary>
		/// <param name="executeAction">The action to execute.</param>
		/// <param name="canExecute">Validation function which indicates whether a command may execute or not.</param>
		public DelegateCommand(Action executeAction, Func<bool> canExecute) : base(
			o =>
			{
				// The object parameter is dropped. The parameterless action is wrapped so it fits
				// the typed base.
				executeAction();
				return;
			}, o1 => canExecute()) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="DelegateCommand"/> class.
		/// </summary>
		/// <param name="executeAction">The action to execute.</param>
		public DelegateCommand(Action executeAction) : base(
			o =>
			{
				// As above, the parameter is ignored. With no predicate, CanExecute is always
				// true.
				executeAction();
				return;
			}) {}
	}

	/// <summary>
	/// An abstract command to process with typed parameter.
	/// </summary>
	public class DelegateCommand<TParm>: IDelegateCommand {

		/// <summary>
		/// This may be null. Null means the command can always execute.
		/// </summary>
		private readonly Predicate<TParm> _canExecute;
		private readonly Action<TParm> _execute;

		/// <summary>
		/// Initializes a new instance of the <see cref="DelegateCommand"/> class.
		/// </summary>
		/// <param name="executeAction">The action to execute.</param>
		/// <param name="canExecute">Validation function which indicates whether a command may execute or not.</param>
		/// <exception cref="ArgumentNullException">If executeAction is null.</exception>
		public DelegateCommand(Action<TParm> executeAction, Predicate<TParm> canExecute)
		{
			// Only the action is required. A missing predicate is allowed and treated as "always
			// executable".
			if (executeAction == null) {
				throw new ArgumentNullException(nameof(executeAction));
			}
			_execute = executeAction;
			_canExecute = canExecute;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DelegateCommand"/> class.
		/// </summary>
		/// <param name="executeAction">The action to execute.</param>
		/// <exception cref="ArgumentNullException">If executeAction is null.</exception>
		public DelegateCommand(Action<TParm> executeAction) : this(executeAction, null) { }

		/// <summary>
		/// Defines the method that determines whether the command can execute in its current state.
		/// </summary>
		/// <param name="parameter">Command parameter.</param>
		/// <returns>true if this command can be executed; otherwise, false.</returns>
		public bool CanExecute(object parameter) => _canExecute == null || _canExecute((TParm) parameter);

		/// <summary>
		/// Defines the method to be called when the command is invoked.
		/// </summary>
		/// <param name="parameter">Command parameter.</param>
		public void Execute(object parameter) {
			// The parameter is cast to TParm. A parameter of another type throws
			// InvalidCastException, and for a value-type TParm a null parameter throws
			// NullReferenceException.
			_execute((TParm) parameter);
		}

		/// <summary>
		/// Defines the method to be called when the can execute value is changed.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// Raises the <see cref="CanExecuteChanged"/> event.
		/// </summary>
		protected virtual void OnCanExecuteChanged(EventArgs e) {
			// The event is read once with ?., so a handler removed on another thread between the
			// check and the call cannot cause a null call.
			CanExecuteChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Raise the CanExecuteChanged event.
		/// </summary>
		public void RaiseCanExecuteChanged() {
			// Subscribers must re-query CanExecute after this. Nothing is re-evaluated here.
			OnCanExecuteChanged(EventArgs.Empty);
		}
	}
}
