/*
 * Runs the report wizard as a sequence of steps supplied by chained view models (IStepViewModel).
 * The Back, Next, Finish, Skip and Create and Cancel commands move between steps, and button
 * visibility and enabled states are recomputed after every move, step event or view model change.
 * _wizardSteps keeps the visited steps in order, _viewModels the added view models, and
 * _previousSteps the step that was current each time a later view model was added, which Back uses
 * to cross back over a view model boundary. A step's optional BeforeNext yields a StepResult that
 * allows the move, refuses silently, or refuses with an error shown in InfoViewModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using IAsyncCommand = GrapeCity.ActiveReports.Viewer.Common.IAsyncCommand;
using AsyncCommand = GrapeCity.ActiveReports.Viewer.Common.AsyncCommand;
using CommandState = GrapeCity.ActiveReports.Viewer.Common.CommandState;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal partial class WizardModel2 : ActiveModel, WizardManager, INotifyPropertyChanged, AlertManager, BusyStateUpdater
	{
		/// <summary>
		/// True only while BackCmd runs after it has removed a step, so code reacting to the change
		/// can tell a backward move from a forward one.
		/// </summary>
		public bool InProgressToPreviousStep { get; private set; } = false;
		private readonly List<IStepViewModel> _viewModels;
		public IStepViewModel RootViewModel { get; private set; }

		private IStepViewModel _activeViewModel;
		public IStepViewModel ActiveViewModel
		{
			get => _activeViewModel;
			private set => SetProperty(ref _activeViewModel, value);
		}

		private bool _isBusy;
		public bool IsBusy
		{
			get => _isBusy;
			private set => SetProperty(ref _isBusy, value);
		}

		private string _title;
		public string Title
		{
			get => _title;
			private set => SetProperty(ref _title, value);
		}

		/// <summary>
		/// Covariant (out), so a step typed to a specific reference-type view model can be stored
		/// as IWizardStep&lt;INotifyPropertyChanged&gt; in CurrentStep and the step lists.
		/// </summary>
		internal interface IWizardStep<out T0> where T0 : INotifyPropertyChanged
		{
			event Action CanGoNextChanged;
			T0 ViewModel { get; }
			bool CanGoNext();
			bool CanFinish();
		}

		private IWizardStep<INotifyPropertyChanged> _currentStep;
		public IWizardStep<INotifyPropertyChanged> CurrentStep
		{
			get => _currentStep;
			set => SetProperty(ref _currentStep, value);
		}

		/// <summary>
		/// Both CanGoNext and CanFinish default to true; CanGoNextChanged fires only when a
		/// subclass calls RaiseCanGoNextChanged.
		/// </summary>
		protected internal class WizardStepBase<T0> : IWizardStep<T0> where T0 : INotifyPropertyChanged
		{
			protected WizardStepBase(T0 viewModel)
			{
				ViewModel = viewModel;
			}

			public T0 ViewModel { get; }

			public virtual bool CanGoNext() => true;

			public virtual bool CanFinish() => true;

			public event Action CanGoNextChanged;

			protected void RaiseCanGoNextChanged() => CanGoNextChanged?.Invoke();
		}

		/// <summary>
		/// Step that was current each time another view model was added; GetPreviousViewModel pops
		/// from its end.
		/// </summary>
		private readonly List<IWizardStep<INotifyPropertyChanged>> _previousSteps = new List<IWizardStep<INotifyPropertyChanged>>();
		/// <summary>
		/// Visited steps in order. GoTo appends and BackCmd removes from the end, and its count
		/// drives Back's visibility.
		/// </summary>
		private readonly List<IWizardStep<INotifyPropertyChanged>> _wizardSteps = new List<IWizardStep<INotifyPropertyChanged>>();
		private FinishState _currentFinishState = FinishState.Unknown;
		public FinishState CurrentFinishState
		{
			get => _currentFinishState;
			private set => SetProperty(ref _currentFinishState, value);
		}
		public IDelegateCommand CancelCmd { get; private set; }
		public IDelegateCommand BackCmd { get; private set; }

		public IAsyncCommand NextCmd { get; private set; }

		public IAsyncCommand FinishCmd { get; private set; }

		public InfoPanelViewModel InfoViewModel { get; } = new InfoPanelViewModel();

		private bool _nextButtonVisible = true;

		public bool NextButtonVisible
		{
			get => _nextButtonVisible;
			private set => SetProperty(ref _nextButtonVisible, value);
		}

		private bool _helpButtonVisible = true;

		private string _helpButtonLink;

		public string HelpButtonLink
		{
			get => _helpButtonLink;
			private set => SetProperty(ref _helpButtonLink, value);
		}

		public bool HelpButtonVisible
		{
			get => _helpButtonVisible;
			private set => SetProperty(ref _helpButtonVisible, value);
		}

		private bool _backButtonVisible;
		public bool BackButtonVisible
		{
			get => _backButtonVisible;
			private set => SetProperty(ref _backButtonVisible, value);
		}

		private bool _skipAndCreateVisible = false;

		public bool SkipAndCreateVisible
		{
			get => _skipAndCreateVisible;
			private set => SetProperty(ref _skipAndCreateVisible, value);
		}

		public IDelegateCommand SkipAndCreateCmd { get; private set; }

		private bool _isDndApiCall;

		private readonly IWizardContext _services;

		/// <summary>
		/// InitCommands runs here, so every command exists before the first AddViewModel.
		/// </summary>
		public WizardModel2(IWizardContext services, bool isDndApiCall = false)
		{
			_isDndApiCall = isDndApiCall;
			_services = services;
			_viewModels = new List<IStepViewModel>();
			InitCommands();
		}

		public void AddViewModel(IStepViewModel viewModel)
		{
			_viewModels.Add(viewModel);

			// When the current view model chains into another, the new model becomes its SubModel
			// and inherits its page settings and report type.
			if (ActiveViewModel?.Model is IChainedReportWizardModel scenarioModel)
			{
				scenarioModel.SubModel = viewModel.Model;
				UpdateSubModel(scenarioModel);
			}

			ActiveViewModel = viewModel;

			if (RootViewModel == null)
			{
				RootViewModel = ActiveViewModel;
			}

			// Only the first view model navigates, to its FirstStep. Later ones leave the current
			// step in place and remember it in _previousSteps for Back.
			if (CurrentStep == null)
			{
				GoTo(ActiveViewModel.FirstStep);
			}
			else
			{
				_previousSteps.Add(CurrentStep);
			}
		}

		public async Task<bool> BeforeNextAsync()
		{
			if (CurrentStep.ViewModel is IValidatable baseVm)
			{
				// IValidatable view models are checked first; any error code other than
				// SuccessValidation stops with the returned title, header and message.
				var test = baseVm.Validate();
				if (test.ErrorCode != PageSettingsValidator.ErrorCodes.SuccessValidation)
				{
					ShowError(test.Title, test.Header, test.Message);
					return false;
				}
			}

			if (!(CurrentStep is IValidatingStep beforeNextStep))
			{
				return true;
			}

			// Success messages are suppressed only around the step's own BeforeNext call.
			InfoViewModel.SuppressSuccessMsg(true);
			var result = await beforeNextStep.BeforeNext();
			InfoViewModel.SuppressSuccessMsg(false);
			// CannotSilently refuses without a message, Cannot shows its title, message and
			// details, and Can or any other result allows the move.
			switch (result)
			{
				case StepResult.CannotSilently _:
					return false;
				case StepResult.Cannot cannotSilently:
					ShowError(cannotSilently.Title, cannotSilently.Message, cannotSilently.Details);
					return false;
				default:
					return true;
			}
		}

		public static bool TryGetWizardAction(Type controlType, out DesignerAction? result, IAutoInvokeSettings wizardSettings = null)
		{
			// With no settings, auto-invoke counts as on. When it is off, only the DataRegion type
			// still yields an action; e.g. a Table with AutoInvokeDataRegionWizard false returns
			// false, while a DataSet returns OpenDataRegionWizard.
			var wizardType = wizardSettings == null || wizardSettings.AutoInvokeDataRegionWizard;

			(var type, var action) = GetActionType(controlType);
			if (type == WizardType.None || action == null || (!wizardType && type != WizardType.DataRegion))
			{
				result = null;
				return false;
			}

			result = action;
			return true;
		}

		private static (WizardType, DesignerAction?) GetActionType(Type controlType)
		{
			// Exact type matches only; subclasses of these report types fall through to None.
			if (controlType == typeof(GrapeCity.ActiveReports.PageReportModel.Table))
				return (WizardType.Table, DesignerAction.OpenTableWizard);
			if (controlType == typeof(GrapeCity.ActiveReports.PageReportModel.Tablix))
				return (WizardType.Tablix, DesignerAction.OpenTablixWizard);
			if (controlType == typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart))
				return (WizardType.Chart, DesignerAction.OpenChartWizard);
			if (controlType == typeof(GrapeCity.ActiveReports.PageReportModel.DataSet))
				return (WizardType.DataRegion, DesignerAction.OpenDataRegionWizard);
			return (WizardType.None, null);
		}

		private void InitCommands()
		{
			CancelCmd = new DelegateCommand(() => { });
			SkipAndCreateCmd = new DelegateCommand
			(
				() =>
				{
					// Only records the finish state; the code that observes CurrentFinishState
					// acts on it.
					CurrentFinishState = FinishState.SkipAndCreate;
				},
				() => CurrentStep is ISkippableStep && _isDndApiCall
			);

			BackCmd = new DelegateCommand(() =>
			{
				// The first visited step is never removed, and the command is enabled only with
				// more than one step.
				if (_wizardSteps.Count > 1)
				{
					_wizardSteps.RemoveAt(_wizardSteps.Count - 1);
					InProgressToPreviousStep = true;
				}

				if (_wizardSteps.Count > 0)
				{
					// The view model is told which step is about to become current before
					// listeners move.
					ActiveViewModel.BeforeGoBack(_wizardSteps[_wizardSteps.Count - 1]);
				}

				_stepListener?.Dispose();
				if (CurrentStep != null)
				{
					CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
				}
				var tmpCurrentVm = _wizardSteps[_wizardSteps.Count - 1];
				// If the step now on top is ISkipOnBackStep, the last view model is dropped and
				// the step remembered when it was added becomes current instead.
				if (tmpCurrentVm is ISkipOnBackStep)
				{
					tmpCurrentVm = GetPreviousViewModel();
				}

				CurrentStep = tmpCurrentVm;
				if (CurrentStep != null)
				{
					CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
				}

				// Re-subscribes to the new step's view model so its changes update the buttons,
				// mirroring GoTo but without appending to _wizardSteps.
				_stepListener = CurrentStep.ViewModel.Listen(_ =>
				{
					UpdateButtonsState();
				});
				UpdateButtonsState();
				UpdateTitle();

				InProgressToPreviousStep = false;
			}, () => _wizardSteps.Count > 1);

			NextCmd = CreateAsyncCommand
			(
				async _ => await Next(),
				_ => CurrentStep?.CanGoNext() ?? false
			);

			FinishCmd = CreateAsyncCommand
			(
				async finish =>
				{
					// Finishing runs the active view model's BeforeNextAsync too; on failure
					// CurrentFinishState stays unchanged.
					if (await ActiveViewModel.BeforeNextAsync())
					{
						var currentState = (FinishState)finish;
						// Filters run from the last added view model to the first, each receiving
						// the state produced by the later one; the command parameter is cast to
						// FinishState as the starting value.
						for (int i = _viewModels.Count - 1; i >= 0; i--)
						{
							if (_viewModels[i] is IFinishFilter finishFilter)
							{
								currentState = finishFilter.BeforeFinish(currentState);
							}
						}
						CurrentFinishState = currentState;
					}
				},
				_ => (CurrentStep is IFinalStep || CurrentStep is IFinishableStep) && (CurrentStep?.CanFinish() ?? false)
			);
		}

		private void UpdateHelpButtonState()
		{
			if (CurrentStep is IHelpLinkStep haveHelpLink)
			{
				if (!string.IsNullOrWhiteSpace(haveHelpLink.HelpButtonLink))
				{
					HelpButtonVisible = true;
					HelpButtonLink = haveHelpLink.HelpButtonLink;
					return;
				}
			}
			HelpButtonVisible = false;
		}

		private void UpdateButtonsState()
		{
			UpdateHelpButtonState();
			BackButtonVisible = _wizardSteps.Count > 1;
			// Next is hidden only on a final step that is not also finishable.
			NextButtonVisible = !(CurrentStep is IFinalStep) || CurrentStep is IFinishableStep;
			SkipAndCreateVisible = CurrentStep is ISkippableStep && _isDndApiCall;

			BackCmd.RaiseCanExecuteChanged();
			NextCmd.RaiseCanExecuteChanged();
			FinishCmd.RaiseCanExecuteChanged();

		}

		private void UpdateTitle()
		{
			if (ActiveViewModel != null)
			{
				Title = ActiveViewModel.GetFormTitle();
			}
		}

		private bool SetBusyState(bool isBusy)
		{
			// Returns whether the state changed; setting the same value again raises no property
			// change.
			if (isBusy == IsBusy)
				return false;
			IsBusy = isBusy;
			return true;
		}
		/// <summary>
		/// Moves only when the active view model passes validation, its finish filter (if any)
		/// allows Next, and it supplies a next step; otherwise the page stays.
		/// </summary>
		private async Task Next()
		{
			if (!await ActiveViewModel.BeforeNextAsync())
			{
				return;
			}

			if (!(ActiveViewModel is IFinishFilter finishFilter) || finishFilter.CanGoNext())
			{
				if (ActiveViewModel.TryGetNextStep(out IWizardStep<INotifyPropertyChanged> nextStep))
				{
					GoTo(nextStep);
				}
			}
		}

		private IWizardStep<INotifyPropertyChanged> GetPreviousViewModel()
		{
			// ActiveViewModel becomes the second-to-last view model, or null when only one
			// remains, before the last is removed.
			ActiveViewModel = _viewModels.Count > 1 ? _viewModels[_viewModels.Count - 2] : null;
			if (_viewModels.Count > 0)
			{
				_viewModels.RemoveAt(_viewModels.Count - 1);
			}

			// Pops the step remembered when the dropped view model was added; null when none was
			// remembered.
			var prevStep = _previousSteps.LastOrDefault();
			if (prevStep != null)
			{
				_previousSteps.Remove(prevStep);
			}
			return prevStep;
		}

		private AsyncCommand CreateAsyncCommand(Func<object, Task> action, Func<object, bool> canExecute)
		{
			var command = new AsyncCommand(action, canExecute);
			// IsBusy is true while the command executes and false in any other state, so both
			// async commands drive one busy flag.
			command.StateChanged += (_, e) => SetBusyState(e == CommandState.Executing);
			return command;
		}

		private void GoTo(IWizardStep<INotifyPropertyChanged> nextStep)
		{
			// Detaches from the old step before attaching to the new one, so only the current step
			// can update buttons, then records the step in _wizardSteps.
			_stepListener?.Dispose();
			if (CurrentStep != null)
			{
				CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
			}
			CurrentStep = nextStep;
			if (CurrentStep != null)
			{
				CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
			}

			_stepListener = nextStep.ViewModel.Listen(_ => UpdateButtonsState());
			_wizardSteps.Add(nextStep);
			UpdateButtonsState();
			UpdateTitle();
		}

		private static void UpdateSubModel(IChainedReportWizardModel previousViewModel)
		{
			var prevWithSubModel = previousViewModel.SubModel;
			if (prevWithSubModel == null)
				return;

			// Copies page settings and report type down into the sub-model; nothing happens when
			// there is no sub-model.
			prevWithSubModel.PageSettings = previousViewModel.PageSettings;
			prevWithSubModel.ReportType = previousViewModel.ReportType;
		}

		private void CurrentStepOnCanGoNextChanged()
		{
			UpdateButtonsState();
		}

		private IDisposable _stepListener;

		void AlertManager.ShowError(string title, string message, string divailsMessage) => ShowError(title, message, divailsMessage);

		void AlertManager.ShowSuccess(string message) => InfoViewModel?.ShowSuccess(message);

		void AlertManager.HideInfo() => InfoViewModel?.Hide();

		void AlertManager.SuppressSuccessMsg(bool val) => InfoViewModel?.SuppressSuccessMsg(val);

		bool BusyStateUpdater.SetBusyState(bool isBusy) => SetBusyState(isBusy);

		private void ShowError(string title, string message, string divailsMessage)
		{
			InfoViewModel?.ShowError(title, message, divailsMessage);
		}

		internal record QueryValidationSettings
		{
			public string ConnectionString { get; }
			public string DataProvider { get; }
			public Query Query { get; }
			public QueryValidationSettings(string connectionString, string dataProvider, Query query)
			{
				ConnectionString = connectionString;
				DataProvider = dataProvider;
				Query = query;
			}

			public void Deconstruct(out string connectionString, out string dataProvider, out Query query)
			{
				connectionString = ConnectionString;
				dataProvider = DataProvider;
				query = Query;
			}
		}

		internal record TestConnectionSettings
		{
			public string ConnectionString { get; }
			public DataSourceDescriptor DataSource { get; }

			public TestConnectionSettings(string connectionString, DataSourceDescriptor dataSource)
			{
				ConnectionString = connectionString;
				DataSource = dataSource;
			}

			public void Deconstruct(out string connectionString, out DataSourceDescriptor dataSource)
			{
				connectionString = ConnectionString;
				dataSource = DataSource;
			}
		}

		public enum FinishState
		{
			Unknown,
			SectionNext,
			CommonFinish,
			SkipAndCreate
		}

		internal interface IValidatingStep
		{
			Task<StepResult> BeforeNext();
		}

		protected interface IHelpLinkStep
		{
			string HelpButtonLink { get; }
		}

		internal interface IDataSetsProvider
		{
			IEnumerable<IDataSetInfo> DataSets { get; }
		}

		internal interface IGroupingsProvider
		{
			IEnumerable<IGroupItem> Groupings { get; }
		}

		internal interface IConnectionSettingsProvider
		{
			TestConnectionSettings Settings { get; }
		}

		/// <summary>
		/// Outcome of a step's BeforeNext. The protected constructor limits subclasses to the
		/// nested Can, CannotSilently and Cannot types, and Can and CannotSilently are shared
		/// single instances, while Cannot is created per error with its texts.
		/// </summary>
		internal abstract class StepResult
		{
			public static StepResult CannotInstance(string title, string message, string details)
			{
				return new Cannot(title, message, details);
			}

			protected StepResult()
			{
			}

			public static readonly StepResult CanInstance = new Can();
			public static readonly StepResult CannotSilentlyInstance = new CannotSilently();

			public class Can : StepResult
			{
			}

			public class CannotSilently : StepResult
			{
			}

			public class Cannot : StepResult
			{
				public string Title;
				public string Message;
				public string Details;
				public Cannot(string title, string message, string details)
				{
					Title = title;
					Message = message;
					Details = details;
				}
			}
		}
	}
}
