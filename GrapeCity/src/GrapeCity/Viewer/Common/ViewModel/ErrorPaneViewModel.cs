/*
 * Drives the error panel and its details dialog. It mirrors the model's Errors into an observable
 * collection, exposes the latest error's text, and offers commands to hide the panel, open and
 * close the dialog, clear the errors and copy them. Each command's can-execute check reads the
 * visibility flags or the error count, so every change to those is followed by UpdateCommandStatus
 * on the affected commands. The collection is refilled only by the model's Errors listener, which
 * is attached only outside the design tool.
 */
using System.Collections.ObjectModel;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using System.Security;
using System.Text;

namespace GrapeCity.Viewer.Common.ViewModel
{
	public class ErrorPaneViewModel : ActiveModel
	{
		private const string NewLineText = "\r\n";

		private bool _isPanelVisible;
		private bool _isDialogVisible;
		private ViewerModel _model;
		private IApplicationContext _context;

		public IDelegateCommand HidePanel
		{
			get; private set;
		}

		public IDelegateCommand ShowDialog
		{
			get; private set;
		}

		public IDelegateCommand HideDialog
		{
			get; private set;
		}

		public IDelegateCommand ClearErrors
		{
			get; private set;
		}

		public IDelegateCommand Copy
		{
			get; private set;
		}

		private readonly ObservableCollection<ErrorInfo> _errors = new ObservableCollection<ErrorInfo>();

		public ErrorPaneViewModel(ViewerModel model, IApplicationContext applicationContext)
		{
			_model = model;
			_context = applicationContext;

			if (DesignToolState.NotInDesignTool)
				SubscribeToModelChanges();

			HidePanel = new DelegateCommand(() => { IsPanelVisible = false; }, () => IsPanelVisible);

			// The dialog can open only from a visible panel, and not while it is already open.
			ShowDialog = new DelegateCommand(() => { IsDialogVisible = true; }, () => IsPanelVisible && !IsDialogVisible);

			HideDialog = new DelegateCommand(() => { IsDialogVisible = false; }, () => IsDialogVisible);

			ClearErrors = new DelegateCommand(() =>
			{
				// Only the model is cleared here; the local collection changes when the Errors
				// listener runs.
				_model.ClearErrors(); UpdateCommandStatus(ClearErrors);
			}, () => _errors.Count > 0);
			Copy = new DelegateCommand(CopyAdvancedInfoAction, () => _errors.Count > 0);
		}

		private void SubscribeToModelChanges()
		{
			_model.Listen(m => m.Errors, () =>
			{
				// The whole collection is rebuilt on each change rather than patched.
				_errors.Clear();

				_model.Errors.ForEach(x => _errors.Add(x));
				UpdateCommandStatus(Copy);
				// notify bound controls that properties are changed 
				RaisePropertyChanged(() => LastError);
				RaisePropertyChanged(() => Errors);

				if (_errors.Count > 0)
				{
					// update information in a dialog window
					RaisePropertyChanged(() => MessageText);
					RaisePropertyChanged(() => DetailText);
					UpdateCommandStatus(ClearErrors);
					IsPanelVisible = true;
				}
				else
				{
					// With no errors left, both the panel and the dialog close. MessageText and
					// DetailText are not re-raised in that case.
					IsPanelVisible = IsDialogVisible = false;
				}
			});
		}

		private void CopyToClipBoard(string text)
		{
			try
			{
				// If no copy service is found, nothing is copied. A SecurityException goes to the
				// model's error handler, and other exceptions propagate.
				var copyService = _context.ServiceContainer.GetService<ICopySelectionService>();
				if (copyService != null)
				{
					copyService.CopyToClipBoard(text);
				}
			}
			catch (SecurityException e)
			{
				_model.HandleError(e);
			}
		}

		private void CopyAdvancedInfoAction()
		{
			var info = new StringBuilder();
			// Example: an error with an exception adds its message, CRLF, stack trace and two
			// CRLFs. An error without one adds its Info and one CRLF.
			foreach (var error in Errors)
			{
				if (error.Exception != null)
				{
					info.Append(error.Exception.Message).Append(NewLineText);
					info.Append(error.Exception.StackTrace).Append(NewLineText).Append(NewLineText);
				}
				else
				{
					info.Append(error.Info).Append(NewLineText);
				}
			}
			CopyToClipBoard(info.ToString());
		}

		public bool IsPanelVisible
		{
			get { return _isPanelVisible; }
			set
			{
				SetProperty(() => IsPanelVisible, ref _isPanelVisible, value);
				UpdateCommandStatus(HidePanel);
				UpdateCommandStatus(ShowDialog);
			}
		}

		public bool IsDialogVisible
		{
			get { return _isDialogVisible; }
			set
			{
				SetProperty(() => IsDialogVisible, ref _isDialogVisible, value);
				RaisePropertyChanged(() => IsDialogVisibleInvert);
				UpdateCommandStatus(ShowDialog);
				UpdateCommandStatus(HideDialog);
			}
		}

		public bool IsDialogVisibleInvert => !IsDialogVisible;

		public string MessageText => Errors.Count > 0 ? (Errors[Errors.Count - 1].Exception != null ? Errors[Errors.Count - 1].Exception.Message : Errors[Errors.Count - 1].Info) : string.Empty;

		/// <summary>
		/// With an exception, DetailText shows the same message as MessageText; Detail is used only
		/// when there is no exception.
		/// </summary>
		public string DetailText => Errors.Count > 0 ? (Errors[Errors.Count - 1].Exception != null ? Errors[Errors.Count - 1].Exception.Message : Errors[Errors.Count - 1].Detail) : string.Empty;

		public ObservableCollection<ErrorInfo> Errors
		{
			get { return _errors; }
		}

		/// <summary>
		/// With no errors, each read returns a new Info-level ErrorInfo built from "Null".
		/// </summary>
		public ErrorInfo LastError => Errors.Count > 0 ? Errors[Errors.Count - 1] : new ErrorInfo(ErrorInfo.Level.Info, "Null");
	}
}
