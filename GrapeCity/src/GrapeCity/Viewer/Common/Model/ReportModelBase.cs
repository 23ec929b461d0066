using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.ActiveReports.Viewer.Common.Properties;
using static GrapeCity.Viewer.Common.Model.ActiveModelListenExtensions;

namespace GrapeCity.Viewer.Common.Model
{
	using Action = System.Action;
	/// <summary>
	/// Base model for report.
	/// </summary>
	public abstract class ReportModelBase : ActiveModel, IDisposable
	{
		/// <summary>
		/// Max total page count.
		/// </summary>
		public const int MaxTotalPageCount = 1000000;

		#region Data Binding

		private bool _galleyMode;
		private bool _disableRefreshCancel;
		private bool _isRemoteReport;
		private ViewerType _viewerType;

		/// <summary>
		/// Accepts a null array or null entries, so callers can pass commands that were never
		/// created, such as _runCommand before Run is first read.
		/// </summary>
		private static void SafeRaiseCanExecute(params IDelegateCommand[] commands)
		{
			if (commands == null)
				return;
			foreach (var command in commands)
				command?.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Access to parameter properties
		/// </summary>
		public bool HasParameters => this is IParameterizedReport p && p.Parameters.Count > 0;

		/// <summary>
		/// Total number of pages.
		/// </summary>
		public int NumberOfPages { get; set; }

		/// <summary>
		/// A flag which determines whether to turn iteractivity off or not.
		/// </summary>
		public bool InteractiveOff { get; set; }

		/// <summary>
		/// Gets or sets the viewer's type.
		/// </summary>
		public ViewerType ViewerType
		{
			get => _viewerType;
			set => SetProperty(() => ViewerType, ref _viewerType, value);
		}

		/// <summary>
		/// Set this property to disable Refresh button
		/// </summary>
		public bool DisableRefreshCancel
		{
			get => _disableRefreshCancel;
			set
			{
				SetProperty(() => DisableRefreshCancel, ref _disableRefreshCancel, value, by =>
				{
					// Both commands test this flag in their can-execute checks, so bound buttons
					// must be told to re-query.
					SafeRaiseCanExecute(_runCommand, Cancel);
				});
			}
		}
		/// <summary>
		/// Remote report published at the portal.
		/// Not Json report and not RDL file
		/// </summary>
		public bool IsRemoteReport
		{
			get => _isRemoteReport;
			set
			{
				SetProperty(() => IsRemoteReport, ref _isRemoteReport, value, by =>
				{
					// Re-query Run and Cancel so bound buttons pick up the new value.
					SafeRaiseCanExecute(_runCommand, Cancel);
				});
			}
		}

		/// <summary>
		/// Handles errors
		/// </summary>
		/// <param name="errorHandler">The errors are handled by this handler.</param>
		/// <param name="exception">The exception to handle.</param>
		protected void HandleError(IErrorHandler errorHandler, Exception exception)
		{
			if (exception == null)
			{
				throw new ArgumentNullException(nameof(exception));
			}
			if (errorHandler == null)
			{
				throw new ArgumentNullException(nameof(errorHandler));
			}

			// Error is set before LoadState because the LoadState setter clears Error for any
			// state other than Error.
			Error = exception;
			LoadState = LoadState.Error;
			// The handler is called last, so it already sees Error and LoadState.Error set.
			errorHandler.HandleError(exception);
		}

		/// <summary>
		/// Retrieves whether all parameters are valid.
		/// </summary>
		public bool AllParametersValid { get; private set; }

		/// <summary>
		/// Enabled in for galley (page) mode.
		/// </summary>
		public bool GalleyMode
		{
			get => _galleyMode;
			// The stored value is forced to false when AllowGalleyMode is false, so reading
			// GalleyMode back may not return what was assigned.
			set => SetProperty(() => GalleyMode, ref _galleyMode, value && AllowGalleyMode);
		}
		#endregion Data Binding

		/// <summary>
		/// Gets the report's culture.
		/// </summary>
		public CultureInfo ReportCulture
		{
			get; protected set;
		}
		#region Commands


		/// <summary>
		/// Gets a value indicating whether galley (page) mode is allowed for this report.
		/// </summary>
		public virtual bool AllowGalleyMode => false;

		/// <summary>
		/// Gets a value indicating whether back to original report is allowed for this report.
		/// </summary>
		public virtual bool AllowBackToParent => false;

		private IDelegateCommand _runCommand;
		/// <summary>
		/// Runs the report.
		/// </summary>
		public IDelegateCommand Run
		{
			// Created lazily on first access; a derived class may return null here, so _runCommand
			// can stay null.
			get { return _runCommand ?? (_runCommand = CreateExecuteCommand()); }
		}

		/// <summary>
		/// Implements the cancellation of report run.
		/// </summary>
		protected virtual void CancelLoad()
		{
			// Only moves to Cancelling; derived classes do the actual stopping and set the final
			// state.
			LoadState = LoadState.Cancelling;
		}



		private IDelegateCommand _cancelCommand;
		/// <summary>
		/// Cancels report loading and processing.
		/// </summary>
		public IDelegateCommand Cancel
		{
			get
			{
				// Cancel is possible only while a load is in progress and refresh/cancel is not
				// disabled.
				return _cancelCommand
					?? (_cancelCommand = new DelegateCommand(CancelLoad,
						() => !DisableRefreshCancel && LoadState == LoadState.InProgress));
			}
		}

		#endregion

		private LoadState _executeState;
		/// <summary>
		/// Current state of report execution.
		/// </summary>
		public LoadState LoadState
		{
			get
			{
				return _executeState;
			}
			protected set
			{
				// Leaving the Error state drops the stored exception, so Error is non-null only
				// while LoadState is Error.
				if (value != LoadState.Error)
					Error = null;
				SetProperty(() => LoadState, ref _executeState, value,
					by =>
				{
					// Reading Cancel here creates the cancel command if needed; Run is passed by
					// field so it is not created as a side effect.
					SafeRaiseCanExecute(_runCommand, Cancel);
				});
				// LoadCompleted fires on every assignment of Completed, even when the state was
				// already Completed.
				if (value == LoadState.Completed)
					_onLoadComplete?.Invoke(this, EventArgs.Empty);
			}
		}

		private EventHandler _onLoadComplete;
		/// <summary>
		/// Raised when the report has been loaded and ready to display.
		/// </summary>
		public event EventHandler LoadCompleted
		{
			add { _onLoadComplete += value; }
			remove { _onLoadComplete -= value; }
		}

		/// <summary>
		/// If processing report knows about a problem it should set this property
		/// which automatically bubbles this information up to viewer's level.
		/// This exception will be reported by viewer object.
		/// </summary>
		public Exception Error
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets a value indicating whether this report should be run automatically on first
		/// viewer load. This allows simple whitebox usage of the viewer control.
		/// </summary>
		/// <returns>
		/// The default value is <see langword="true"/>
		/// </returns>
		public virtual bool AutoRun => true;

		/// <summary>
		/// Subscribes to the state of report parameters and updates their validity.
		/// </summary>
		protected void OnParametersUpdate()
		{
			if (this is IParameterizedReport p)
			{
				// Validation data
				_subscriptions = (from param in p.Parameters
								  select param.Listen(m => m.State, UpdateIsValid)).ToList();
			}
			// Run even for reports without parameters so AllParametersValid becomes true.
			UpdateIsValid();
		}

		/// <summary>
		/// Starts as an empty array so Dispose works when OnParametersUpdate was never called.
		/// </summary>
		private IList<IDisposable> _subscriptions = new IDisposable[0];

		/// <summary>
		/// Creates the command which is intended to launch generation of report(s).
		/// </summary>
		/// <returns>Command to launch generation of report(s).</returns>
		/// <remarks>Inheritors are allowed to return null value (or, which is the same, to not overload this method) if this report type does not support run.</remarks>
		protected abstract IDelegateCommand CreateExecuteCommand();

		/// <summary>
		/// Provide access to the information about current page.
		/// </summary>
		public virtual PageSettings PageSettings
		{
			get;
		}

		/// <summary>
		/// Setups execution context which usually means call to Load.
		/// </summary>
		/// <param name="context">Synchronization context.</param>
		/// <param name="consumer">Object which will consume final documents.</param>
		/// <summary>
		/// The context the report was set up with (SetupExecutionContext); null until then.
		/// </summary>
		internal virtual SynchronizationContext ExecutionContext => null;

		public virtual void SetupExecutionContext(SynchronizationContext context, IDocumentConsumer consumer)
		{
		}

		/// <summary>
		/// Loads report and converts it to report document model.
		/// </summary>
		/// <param name="input">Access to report document stream.</param>
		public abstract void Load(IDocumentLoader input);

		private void UpdateIsValid()
		{
			var p = this as IParameterizedReport;
			// A report with no parameters, or not parameterized at all, counts as valid.
			var valid = p == null || p.Parameters.All(param => param.State == ErrorState.Ok);
			// PropertyChanged is raised only on an actual change of validity.
			if (AllParametersValid != valid)
			{
				AllParametersValid = valid;
				RaisePropertyChanged(() => AllParametersValid);
			}
		}

		internal static ReportModelBase NullReport => NullReportModel.Instance;

		#region IDisposable Members

		/// <summary>
		/// Performs cleanup work around report.
		/// </summary>
		public virtual void Dispose()
		{
			if (_subscriptions != null)
			{
				// All is used only to walk the list; the lambda returns true so every subscription
				// is disposed.
				_subscriptions.All(d => { d.Dispose(); return true; });
				// Nulled so a second Dispose call does nothing.
				_subscriptions = default;
			}
		}

		#endregion

		/// <summary>
		/// Shared placeholder report for when no report is loaded; its run command is the null
		/// command.
		/// </summary>
		private sealed class NullReportModel : ReportModelBase
		{
			private NullReportModel()
			{

			}
			public static readonly ReportModelBase Instance = new NullReportModel();
			protected override IDelegateCommand CreateExecuteCommand()
			{
				return DelegateCommand.NullCommand;
			}
			#region Property PageSettings
			public override PageSettings PageSettings { get; }
			#endregion
			public override void Load(IDocumentLoader input)
			{
			}
			/// <summary>
			/// Ignores handler subscription, so the shared instance never holds listeners and never
			/// raises PropertyChanged.
			/// </summary>
			protected override void AddPropertyChanged(PropertyChangedEventHandler value)
			{
			}

			protected override void RemovePropertyChanged(PropertyChangedEventHandler value)
			{
			}
		}


		/// <summary>
		/// Force clear of bookmarks
		/// </summary>
		public void ClearBookmarks()
		{
			if (ClearBookmarksAction != null)
				ClearBookmarksAction();
		}

		/// <summary>
		/// Extracts bookmarks from the current document.
		/// </summary>
		public void RefreshBookmarks()
		{
			if (ExtractBookmarksAction != null)
				ExtractBookmarksAction();
		}


		/// <summary>
		/// Extracts bookmarks from the current document.
		/// </summary>
		protected Action ExtractBookmarksAction;

		/// <summary>
		/// Clears Bookmarks
		/// </summary>
		protected Action ClearBookmarksAction;

		/// <summary>Gracefull shutdown timeout in Ms</summary>
		public const int GracefulShutdownTimeoutMs = 5000;
	}

}
