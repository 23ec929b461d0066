/*
 * Runs a multi-page data-binding wizard over a stack of view models, each of which supplies its
 * own pages (steps). AddViewModel pushes a view model and makes it active. The manager tracks the
 * current step, a history of steps entered going forward, and a second list holding the step that
 * was current whenever a nested view model was pushed. Next awaits the active view model's check
 * before leaving, asks it for the following step and enters that step through GoTo. Back pops the
 * history and, when it lands on a step that changed view model, pops the view-model stack as well.
 * Button visibility and command states are recomputed whenever the current step's view model
 * changes a property or the step raises its CanGoNext or CanGoFinish events, and the nested Step
 * types decide for each page when Next or Finish is allowed.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Csv;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.GaugeChart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupings;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixGrouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TablixValues;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Properties;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using Action = System.Action;
using Table = GrapeCity.ActiveReports.PageReportModel.Table;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal partial class WizardManager : ActiveModel, IWizardManager, IAlertManager, IStateUpdater
    {
        /// <summary>
        /// Holds, for each AddViewModel call made after navigation began, the step that was current
        /// at that moment. GetPreviousViewModel takes the last entry back out when Back crosses
        /// from a nested view model into the one below it, so the wizard returns to the step that
        /// was showing when the nesting happened.
        /// </summary>
        private List<IStep<INotifyPropertyChanged>> _previousSteps = new List<IStep<INotifyPropertyChanged>>();
        /// <summary>
        /// History of the steps entered through GoTo, with the current one last. Back removes the
        /// last entry and shows the new last one, so Back is only offered while more than one entry
        /// exists. Back itself never appends here, so the list only grows when moving forward.
        /// </summary>
        private List<IStep<INotifyPropertyChanged>> _wizardSteps = new List<IStep<INotifyPropertyChanged>>();
        /// <summary>
        /// Starts at FinishState.Unknown, the enum's first member. Only FinishCmd and
        /// SkipAndCreateCmd assign it, through the private setter of CurrentFinishState.
        /// </summary>
        private FinishState _currentFinishState;

        /// <summary>
        /// Stack of view models in the order AddViewModel received them; the last one is normally
        /// the active one. FinishCmd walks it from the end toward the start, and
        /// GetPreviousViewModel drops its last entry when Back leaves a nested view model.
        /// </summary>
        private List<IWizardViewModel> _viewModels;

        private IWizardViewModel _activeViewModel;
        private IStep<INotifyPropertyChanged> _currentStep;
        private IDataWizardService _services;
        /// <summary>
        /// Subscription on the current step's view model that calls UpdateButtonsState on every
        /// property change. GoTo and Back dispose it before creating a new one, so only the step
        /// now showing drives the buttons.
        /// </summary>
        private IDisposable _stepListener;
        private bool _backButtonVisible;
        /// <summary>
        /// Next and Help start visible before any step exists; the first GoTo recomputes both
        /// through UpdateButtonsState.
        /// </summary>
        private bool _nextButtonVisible = true;
        private bool _skipAndCreateVisible;
        private bool _helpButtonVisible = true;
        private string _helpButtonLink;
        private string _title;
        private bool _isBusy;
        /// <summary>
        /// Panel model for error and success messages; ShowError and the IAlertManager members all
        /// forward to it.
        /// </summary>
        public InfoViewModel InfoViewModel { get; } = new InfoViewModel();

        /// <summary>
        /// Set once by the constructor. Skip and Create is shown and executable only when this is
        /// true and the current step implements IStepSkipAndCreate.
        /// </summary>
        private bool _isDndApiCall;

        /// <summary>
        /// Only stores the arguments and builds the commands. No step exists until the first
        /// AddViewModel call, which navigates to that view model's first step.
        /// </summary>
        public WizardManager(
            IDataWizardService services,
            bool isDndApiCall = false)
        {
            _isDndApiCall = isDndApiCall;
            _services = services;
            _viewModels = new List<IWizardViewModel>();
            InitCommands();
        }

        /// <summary>
        /// True only while the Back command body runs after a history entry has been removed, so
        /// the active view model's BeforeGoBack and the button refresh that follow can tell a
        /// backward move from a forward one. When history holds a single step nothing is removed
        /// and this stays false.
        /// </summary>
        public bool InProgressToPreviousStep { get; private set; }

        /// <summary>
        /// Raised with the requested value on every assignment to IsBusy and before the suppression
        /// check. A handler may therefore set SuppessBusyState and decide whether this very change
        /// is stored; the ReportFromImage step does exactly that.
        /// </summary>
        public event Action<bool> BeforeBusyStateChanged;
        
        /// <summary>
        /// While true, assignments to IsBusy raise BeforeBusyStateChanged but are then dropped,
        /// leaving the stored busy value unchanged.
        /// </summary>
        public bool SuppessBusyState { get; set; } = false;

        /// <summary>
        /// The first view model ever passed to AddViewModel. Later AddViewModel calls and Back
        /// leave it unchanged.
        /// </summary>
        public IWizardViewModel RootViewModel { get; private set; }

        public IWizardViewModel ActiveViewModel
        {
            get => _activeViewModel;
            private set => SetProperty(ref _activeViewModel, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                BeforeBusyStateChanged?.Invoke(value);

                // When suppressed, the stored value stays as it was. SetBusyState compares against
                // the stored value, so a later request with the same target value is tried again
                // instead of being treated as already applied.
                if (SuppessBusyState) return;
                
                SetProperty(ref _isBusy, value);
            }                
        }

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// The public setter only stores the value. Unlike GoTo it does not move event handlers or
        /// the listener and does not add to history, so navigation should go through GoTo or
        /// BackCmd.
        /// </summary>
        public IStep<INotifyPropertyChanged> CurrentStep
        {
            get => _currentStep;
            set => SetProperty(ref _currentStep, value);
        }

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

        public bool BackButtonVisible
        {
            get => _backButtonVisible;
            private set => SetProperty(ref _backButtonVisible, value);
        }

        public bool NextButtonVisible
        {
            get => _nextButtonVisible;
            private set => SetProperty(ref _nextButtonVisible, value);
        }

        /// <summary>
        /// Set only by FinishCmd, which stores the state after every view model has had a chance to
        /// change it, and by SkipAndCreateCmd, which stores SkipAndCreate directly.
        /// </summary>
        public FinishState CurrentFinishState
        {
            get => _currentFinishState;
            private set => SetProperty(ref _currentFinishState, value);
        }

        public IDelegateCommand CancelCmd { get; private set; }

        public IDelegateCommand BackCmd { get; private set; }

        public IAsyncCommand NextCmd { get; private set; }

        public IAsyncCommand FinishCmd { get; private set; }

        public bool SkipAndCreateVisible
        {
            get => _skipAndCreateVisible;
            private set => SetProperty(ref _skipAndCreateVisible, value);
        }

        public IDelegateCommand SkipAndCreateCmd { get; private set; }

        /// <summary>
        /// Pushes a view model and makes it active. If the outgoing active view model's model is a
        /// container, the incoming model becomes its SubModel and inherits its page settings and
        /// report type. The first view model becomes the root and starts navigation at its
        /// FirstStep; a later one records the current step in _previousSteps without navigating.
        /// Example: root A showing S1, then AddViewModel(B) gives _viewModels [A, B],
        /// _previousSteps [S1], active B, and CurrentStep still S1, so the next Next asks B for its
        /// step.
        /// </summary>
        public void AddViewModel(IWizardViewModel viewModel)
        {
            _viewModels.Add(viewModel);
            // Tested before ActiveViewModel is replaced, so the link always runs from the outgoing
            // view model's model to the incoming one's.
            if (ActiveViewModel?.Model is IWizardModelContainer modelContainer)
            {
                modelContainer.SubModel = viewModel.Model;
                UpdateSubModel(modelContainer);
            }
            ActiveViewModel = viewModel;
            if (RootViewModel == null)
            {
                RootViewModel = ActiveViewModel;
            }
            // CurrentStep is null only before the first navigation, so in that case the new view
            // model's first step is entered immediately.
            if (CurrentStep == null)
            {
                GoTo(ActiveViewModel.FirstStep);
            }
            else
            {
                _previousSteps.Add(CurrentStep);
            }
        }

        /// <summary>
        /// Copies the container's PageSettings and ReportType onto its SubModel. With no SubModel
        /// set nothing happens.
        /// </summary>
        private static void UpdateSubModel(IWizardModelContainer model)
        {
            var subModel = model.SubModel;
            if (subModel != null)
            {
                subModel.PageSettings = model.PageSettings;
                subModel.ReportType = model.ReportType;
            }
        }

        /// <summary>
        /// Gate for leaving the current step. An IValidatable step view model is validated first,
        /// and any error code other than None shows the error and blocks. A step implementing
        /// IStepWithBeforeNext then runs its async check with success messages muted: Cannot shows
        /// its texts and blocks, CannotSilently blocks without a message, and any other result,
        /// such as Can, lets navigation go on.
        /// </summary>
        public async Task<bool> BeforeNextAsync()
        {
            if (CurrentStep?.ViewModel is IValidatable validatable)
            {
                var validationResult = validatable.Validate();
                if (validationResult.ErrorCode != ValidationErrorCode.None)
                {
                    ShowError(validationResult.Title, validationResult.Header, validationResult.Message);
                    return false;
                }
            }

            // A step without its own async check passes as soon as synchronous validation is
            // clean.
            if (!(CurrentStep is IStepWithBeforeNext stepWithValidationBeforeGoNext)) return true;

            // Success messages are muted only while the step's own check runs and are unmuted
            // before its result is examined, so a blocking result is still reported normally.
            InfoViewModel.SuppressSuccessMsg(true);
            var res = await stepWithValidationBeforeGoNext.BeforeNext();
            InfoViewModel.SuppressSuccessMsg(false);
            // CannotSilently blocks without touching the info panel.
            if (res is BeforeGoNextResult.CannotSilently)
            {
                return false;
            }

            if (res is BeforeGoNextResult.Cannot cannot)
            {
                // Cannot's Title, Message and Details fill ShowError's error type, caption and
                // details in that order.
                ShowError(cannot.Title, cannot.Message, cannot.Details);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Maps a report item type to the designer action that opens its wizard. With no
        /// configurator, auto-invocation counts as enabled. When it is disabled, only a type mapped
        /// to WizardType.DataRegion still yields an action. Examples: Table with auto-invocation
        /// disabled returns false with a null action; DataSet with it disabled returns true with
        /// OpenDataRegionWizard; an unmapped type always returns false.
        /// </summary>
        public static bool TryGetWizardAction(
            Type reportItemType,
            out DesignerAction? action,
            IAutoInvokeDataRegionWizardConfigurator autoInvokeDataRegionWizardConfigurator = null
        )
        {
            bool isAutoInvokeDataRegionWizardEnabled =
                (autoInvokeDataRegionWizardConfigurator == null)
                || autoInvokeDataRegionWizardConfigurator.AutoInvokeDataRegionWizard;

            var (type, _action) = GetActionType(reportItemType);

            // && binds tighter than ||, so the last test reads: auto-invocation disabled and the
            // type is not DataRegion.
            if (type == WizardType.None || _action == null || !isAutoInvokeDataRegionWizardEnabled && (type != WizardType.DataRegion))
            {
                action = default;

                return false;
            }

            action = _action;

            return true;
        }

        /// <summary>
        /// Compares exact types, so a subclass of one of these types falls through to (None, null).
        /// </summary>
        private static (WizardType, DesignerAction?) GetActionType(Type reportItemType)
        {
            if (reportItemType == typeof(Table))
                return (WizardType.Table, DesignerAction.OpenTableWizard);
            if (reportItemType == typeof(Tablix))
                return (WizardType.Tablix, DesignerAction.OpenTablixWizard);
            if (reportItemType == typeof(GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition.Chart))
                return (WizardType.Chart, DesignerAction.OpenChartWizard);
            if (reportItemType == typeof(PageReportModel.DataSet))
                return (WizardType.DataRegion, DesignerAction.OpenDataRegionWizard);
            return (WizardType.None, null);
        }

        /// <summary>
        /// Builds the five commands. Next and Finish are async commands whose execution state
        /// drives IsBusy through CreateAsyncCommand; the others are plain delegate commands.
        /// </summary>
        private void InitCommands()
        {
            // Cancel only hands the current step to the active view model; it changes neither the
            // history nor the finish state. With no current step nothing happens.
            CancelCmd = new DelegateCommand(() =>
            {
                if (CurrentStep != null)
                {
                    ActiveViewModel.BeforeCancel(CurrentStep);
                }
            });
            // Stores SkipAndCreate directly, without the BeforeNextAsync and BeforeFinish checks
            // that FinishCmd runs. The can-execute test repeats the rule behind
            // SkipAndCreateVisible.
            SkipAndCreateCmd = new DelegateCommand(
                () =>
                {
                    CurrentFinishState = FinishState.SkipAndCreate;
                },
                () => CurrentStep is IStepSkipAndCreate && _isDndApiCall);
            // Goes back one step. The current history entry is dropped, the active view model is
            // told about the move from the current step to the new last entry, the event handlers
            // and listener are moved, and the last entry becomes current. If that entry opened a
            // nested view model, the nested view model is popped and the step saved by
            // AddViewModel is shown instead. Enabled only while history holds more than one step.
            BackCmd = new DelegateCommand(() =>
                {
                    // With a single entry nothing is removed and the same step would be shown
                    // again; the can-execute test keeps this case from running through the
                    // command.
                    if (_wizardSteps.Count > 1)
                    {
                        _wizardSteps.RemoveAt(_wizardSteps.Count - 1);
                        InProgressToPreviousStep = true;
                    }
                    if (_wizardSteps.Count > 0)
                    {
                        // BeforeGoBack receives the destination, the new last entry, first and the
                        // step being left second, and runs before CurrentStep changes.
                        ActiveViewModel.BeforeGoBack(_wizardSteps[_wizardSteps.Count - 1], CurrentStep);
                    }
                    // Detaches from the step being left, as GoTo does, so its events and property
                    // changes no longer refresh the buttons.
                    _stepListener?.Dispose();
                    if (CurrentStep != null)
                    {
                        CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
                        CurrentStep.CanGoFinishChanged -= CurrentStepOnCanGoNextChanged;
                    }
                    // The destination is read from history before any view-model pop. Example:
                    // history [Source, Conn, DS*, N1] where DS* implements
                    // IStepWithViewModelChange, _viewModels [Root, Nested], _previousSteps [DS*].
                    // Back from N1 leaves history [Source, Conn, DS*], makes Root active with
                    // _viewModels [Root], empties _previousSteps and shows DS*.
                    var step = _wizardSteps[_wizardSteps.Count - 1];
                    if (step is IStepWithViewModelChange)
                    {
                        step = GetPreviousViewModel();
                    }
                    // Assigned directly instead of through GoTo, so going back does not add the
                    // destination to history a second time.
                    CurrentStep = step;
                    if (CurrentStep != null)
                    {
                        CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
                        CurrentStep.CanGoFinishChanged += CurrentStepOnCanGoNextChanged;
                    }
                    // Listens to the destination step's view model so that its property changes
                    // refresh the buttons from now on.
                    _stepListener = ActiveModelListenExtensions.Listen(
                        CurrentStep.ViewModel, _ =>
                        {
                            UpdateButtonsState();
                        }
                    );
                    UpdateButtonsState();
                    UpdateTitle();
                    // Cleared only after the buttons and title have been refreshed, so handlers
                    // run during that refresh still see a backward move.
                    InProgressToPreviousStep = false;
                },
                () => _wizardSteps.Count > 1
            );

            // The body awaits Next, so the command stays in its executing state, and IsBusy stays
            // set, until validation and navigation have finished. Its can-execute test is
            // CanGoNext.
            NextCmd = CreateAsyncCommand(async _ => { await Next(); }, _ => CanGoNext());

            // The command parameter is the requested FinishState; a null parameter or no active
            // view model does nothing. After the active view model's BeforeNextAsync passes, each
            // view model from last added to first may replace the state, and the result becomes
            // CurrentFinishState. Example: parameter CommonFinish with stack [Root, Nested]:
            // Nested.BeforeFinish(CommonFinish) runs first and its return value is what
            // Root.BeforeFinish receives.
            FinishCmd = CreateAsyncCommand(async finish =>
            {
                if (ActiveViewModel == null || finish == null)
                {
                    return;
                }
                if (!await ActiveViewModel.BeforeNextAsync())
                {
                    return;
                }
                // An unboxing cast: the parameter must be a boxed FinishState, otherwise the cast
                // throws.
                var finishState = (FinishState)finish;
                for (int i = _viewModels.Count - 1; i >= 0; i--)
                {
                    var vm = _viewModels[i];
                    if (vm is IViewModelWithFinishChecks viewModelWithFinishChecks)
                    {
                        finishState = viewModelWithFinishChecks.BeforeFinish(finishState);
                    }
                }
                CurrentFinishState = finishState;
            }, _ => CanGoFinish());
        }

        /// <summary>
        /// Finishing needs a step marked IStepFinal or IStepNextOrFinal, then CanFinish true, then
        /// CanGoFinish true. The base Step makes both true, so a marked step without overrides can
        /// always finish. Examples: ChartDataGroupings has no marker and so never finishes;
        /// AIDataRegionsSelector needs multi-selection mode and at least one selected item.
        /// </summary>
        private bool CanGoFinish()
        {
            if (!(CurrentStep is IStepFinal)
                && !(CurrentStep is IStepNextOrFinal))
            {
                return false;
            }
            // The null fallbacks matter only for a null CurrentStep, which the type tests above
            // already turn into false.
            bool canFinish = CurrentStep?.CanFinish() ?? false;
            if (!canFinish)
            {
                return false;
            }
            bool canGoFinish = CurrentStep?.CanGoFinish() ?? true;
            return canFinish && canGoFinish;
        }

        /// <summary>
        /// An active view model that implements IViewModelWithFinishChecks can refuse Next, except
        /// when its first step is a NewReport step; then only the current step decides. With no
        /// current step Next is disabled.
        /// </summary>
        private bool CanGoNext()
        {
            if (ActiveViewModel is IViewModelWithFinishChecks top && !(ActiveViewModel.FirstStep is Step.NewReport) && !top.CanGoNext())
            {
                return false;
            }
            return CurrentStep?.CanGoNext() ?? false;
        }

        /// <summary>
        /// Help is shown only for a step implementing IStepWithHelpButton with a non-blank link.
        /// When Help is hidden, HelpButtonLink keeps its previous value.
        /// </summary>
        private void UpdateHelpButtonState()
        {
            if (CurrentStep is IStepWithHelpButton stepWithHelpButton && !string.IsNullOrWhiteSpace(stepWithHelpButton.HelpButtonLink))
            {
                HelpButtonVisible = true;
                HelpButtonLink = stepWithHelpButton.HelpButtonLink;
            }
            else
            {
                HelpButtonVisible = false;
            }
        }

        /// <summary>
        /// Recomputes Help, Back, Next and Skip and Create visibility, then raises can-execute
        /// changes for Back, Next and Finish so bound controls query them again. Cancel and
        /// SkipAndCreate are not re-queried here.
        /// </summary>
        private void UpdateButtonsState()
        {
            UpdateHelpButtonState();
            BackButtonVisible = _wizardSteps.Count > 1;
            // Next is hidden only for a step that is IStepFinal without also being
            // IStepNextOrFinal. Examples: ReportColors hides it; NewReport and unmarked steps such
            // as TableColumns keep it.
            NextButtonVisible = !(CurrentStep is IStepFinal) || CurrentStep is IStepNextOrFinal;
            SkipAndCreateVisible = CurrentStep is IStepSkipAndCreate && _isDndApiCall;
            BackCmd.RaiseCanExecuteChanged();
            NextCmd.RaiseCanExecuteChanged();
            FinishCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// With no active view model the previous title stays.
        /// </summary>
        private void UpdateTitle()
        {
            if (ActiveViewModel != null)
            {
                Title = ActiveViewModel.GetFormTitle();
            }
        }

        /// <summary>
        /// Returns false when the requested state already holds. Otherwise it assigns IsBusy and
        /// returns true, even if SuppessBusyState then leaves the stored value unchanged.
        /// </summary>
        private bool SetBusyState(bool isBusy)
        {
            if (isBusy == IsBusy)
            {
                return false;
            }
            IsBusy = isBusy;
            return true;
        }

        /// <summary>
        /// Asks the active view model, not the manager's own BeforeNextAsync, whether the step may
        /// be left, then asks it for the next step. A false result from either keeps the wizard
        /// where it is; a found step is entered through GoTo and added to history.
        /// </summary>
        private async Task Next()
        {
            var result = await ActiveViewModel.BeforeNextAsync();
            if (!result)
            {
                return;
            }
            // The bool result says whether a step was found; the out value is the step itself.
            var nextStep = ActiveViewModel.TryGetNextStep(out var _nextStep);
            if (nextStep)
            {
                GoTo(_nextStep);
            }
        }

        /// <summary>
        /// Pops the view-model stack and the saved-step list together. The new active view model is
        /// the entry below the top, or null when at most one remains. Example: _viewModels [Root,
        /// Nested] and _previousSteps [S] give active Root, _viewModels [Root], return value S and
        /// an empty _previousSteps. With an empty saved list the result is null.
        /// </summary>
        private IStep<INotifyPropertyChanged> GetPreviousViewModel()
        {
            ActiveViewModel = _viewModels.Count > 1 ? _viewModels[_viewModels.Count - 2] : null;
            if (_viewModels.Count > 0)
            {
                _viewModels.RemoveAt(_viewModels.Count - 1);
            }
            var result = _previousSteps.LastOrDefault();
            if (result != null)
            {
                // The returned step leaves the list, so a later Back across another view-model
                // change restores the step saved before it.
                _previousSteps.Remove(result);
            }
            return result;
        }

        /// <summary>
        /// Wraps an async body so that IsBusy follows the command: it is requested true while the
        /// command reports Executing and false for any other reported state.
        /// </summary>
        private AsyncCommand CreateAsyncCommand(Func<object, Task> task, Func<object, bool> canExecute)
        {
            var cmd = new AsyncCommand(task, canExecute);
            cmd.StateChanged += (_, state) => SetBusyState(state == CommandState.Executing);
            return cmd;
        }

        /// <summary>
        /// Forward navigation. Detaches from the old step's events and listener, attaches to the
        /// new step, appends it to history and refreshes buttons and title. The step must not be
        /// null, because its ViewModel is read for the listener.
        /// </summary>
        private void GoTo(IStep<INotifyPropertyChanged> step)
        {
            _stepListener?.Dispose();
            if (CurrentStep != null)
            {
                CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
                CurrentStep.CanGoFinishChanged -= CurrentStepOnCanGoNextChanged;
            }

            CurrentStep = step;

            if (CurrentStep != null)
            {
                CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
                CurrentStep.CanGoFinishChanged += CurrentStepOnCanGoNextChanged;
            }
            _stepListener = ActiveModelListenExtensions.Listen(step.ViewModel, _ => { UpdateButtonsState(); });
            // History only grows here; BackButtonVisible, computed just after, becomes true once a
            // second step has been entered.
            _wizardSteps.Add(step);
            UpdateButtonsState();
            UpdateTitle();
        }

        /// <summary>
        /// One handler serves both CanGoNextChanged and CanGoFinishChanged; either event
        /// re-evaluates every button, not only the one that changed.
        /// </summary>
        private void CurrentStepOnCanGoNextChanged()
        {
            UpdateButtonsState();
        }

        /// <summary>
        /// All error display goes through here to the info panel, including the IAlertManager route
        /// used by steps.
        /// </summary>
        private void ShowError(string errorType, string caption, string details)
        {
            this.InfoViewModel?.ShowError(errorType, caption, details);
        }

        #region IStateUpdater

        /// <summary>
        /// Explicit interface member with the same result as the private method: false when nothing
        /// was requested to change.
        /// </summary>
        bool IStateUpdater.SetBusyState(bool isBusy)
        {
            return this.SetBusyState(isBusy);
        }

        #endregion

        #region IAlertManager

        /// <summary>
        /// The IAlertManager members route to InfoViewModel, letting objects that receive the
        /// manager as an IAlertManager, such as the CSV datasets view model, report messages
        /// through the wizard's own panel.
        /// </summary>
        void IAlertManager.ShowError(string errorType, string caption, string details)
        {
            this.ShowError(errorType, caption, details);
        }

        void IAlertManager.ShowSuccess(string message)
        {
            this.InfoViewModel?.ShowSuccess(message);
        }

        void IAlertManager.HideInfo()
        {
            this.InfoViewModel?.Hide();
        }

        /// <summary>
        /// The same mute switch BeforeNextAsync uses around a step's own check.
        /// </summary>
        void IAlertManager.SuppressSuccessMsg(bool suppress)
        {
            this.InfoViewModel?.SuppressSuccessMsg(suppress);
        }

        #endregion

        /// <summary>
        /// Outcome of the wizard. Unknown holds until a finish command runs; SkipAndCreate is set
        /// only by SkipAndCreateCmd, while FinishCmd stores whatever its parameter became after the
        /// view models' BeforeFinish calls.
        /// </summary>
        public enum FinishState
        {
            Unknown,
            SectionNext,
            CommonFinish,
            SkipAndCreate
        }

        /// <summary>
        /// Contract between the manager and one page. The manager polls the three Can methods to
        /// set command states, and the two events ask it to poll again. The out parameter makes the
        /// interface covariant, so any step can be held as IStep&lt;INotifyPropertyChanged&gt;.
        /// </summary>
        internal interface IStep<out TViewModel> where TViewModel : INotifyPropertyChanged
        {
            event Action CanGoNextChanged;
            event Action CanGoFinishChanged;

            TViewModel ViewModel { get; }

            bool CanGoNext();
            bool CanFinish();
            bool CanGoFinish();
        }

        /// <summary>
        /// Connection data a step exposes through IStepWithTestConnection: the connection string to
        /// try, after parameter substitution where the step performs it, and the data source kind
        /// it targets.
        /// </summary>
        internal record TestConnectionSettings(string ConnectionString, DataSourceDescriptor DataSource);
        internal record QueryValidationSettings(string ConnectionString, string DataProvider, Query Query);

        /// <summary>
        /// Closed set of results for IStepWithBeforeNext. Can lets navigation go on, CannotSilently
        /// blocks without a message (used for failed dataset validation or cancelled image
        /// recognition), and Cannot blocks while carrying the texts to show.
        /// </summary>
        internal abstract class BeforeGoNextResult
        {
            public class Can : BeforeGoNextResult
            {
            }

            public class CannotSilently : BeforeGoNextResult
            {
            }

            public class Cannot : BeforeGoNextResult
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

            /// <summary>
            /// Can and CannotSilently carry no data, so one shared instance of each serves every
            /// step; BeforeNextAsync matches results by type, not by reference.
            /// </summary>
            public static readonly BeforeGoNextResult CanInstance = new Can();
            public static readonly BeforeGoNextResult CannotSilentlyInstance = new CannotSilently();

            /// <summary>
            /// A new Cannot is created per call because its texts differ each time.
            /// </summary>
            public static BeforeGoNextResult CannotInstance(string title, string message, string details)
            {
                return new Cannot(title, message, details);
            }
        }

        /// <summary>
        /// Immutable title, message and details triple, the same shape as Cannot's fields.
        /// </summary>
        internal class ErrorMessage
        {
            public string Title { get; }
            public string Message { get; }
            public string Details { get; }

            public ErrorMessage(string title, string message, string details)
            {
                Title = title;
                Message = message;
                Details = details;
            }
        }

        /// <summary>
        /// Base for every page: stores the view model and defaults all three checks to true, so a
        /// subclass overrides only what restricts it. Subclasses call the protected Raise methods
        /// when a value their checks read has changed; the manager responds by re-evaluating all
        /// buttons.
        /// </summary>
        protected internal class Step<TViewModel> : IStep<TViewModel> where TViewModel : INotifyPropertyChanged
        {
            protected Step(TViewModel viewModel)
            {
                ViewModel = viewModel;
            }

            public TViewModel ViewModel { get; }

            public event Action CanGoNextChanged;
            public event Action CanGoFinishChanged;

            public virtual bool CanGoNext() => true;

            public virtual bool CanFinish() => true;

            public virtual bool CanGoFinish() => true;

            protected void RaiseCanGoNextChanged()
            {
                CanGoNextChanged?.Invoke();
            }

            protected void RaiseCanGoFinishChanged()
            {
                CanGoFinishChanged?.Invoke();
            }
        }

        /// <summary>
        /// Holds the concrete page types and factory methods for the SQL connection pages.
        /// </summary>
        internal class Step
        {
            /// <summary>
            /// Builds the SQL Server connection page. Unlike the other SQL factories it obtains its
            /// connection-string builder from ConnectionStringBuilderFactory instead of taking a
            /// DbProviderFactory. The same parameters go to the connection view model and to the
            /// step, which substitutes them into the connection string for Settings.
            /// </summary>
            public static Step.SqlConnection<MsSqlConnectionViewModel> MsSqlConnection(
                Action<Action<ParameterInfo>, string> setParameter,
                Action<ConnectionStringKeysViewModel, string> advancedOptions,
                IReportWizardService wizardService,
                bool settingsAllowsStringsFromConfig,
                IEnumerable<ParameterViewModel> parameters)
            {
                return new Step.SqlConnection<MsSqlConnectionViewModel>(
                    new SelectConnectionPageViewModel<MsSqlConnectionViewModel>(
                        new MsSqlConnectionViewModel(GrapeCity.ActiveReports.Design.Win.Internal.ConnectionStringBuilderFactory.Create("SQL"), setParameter, advancedOptions, parameters),
                        wizardService,
                        settingsAllowsStringsFromConfig), DataSourceDescriptor.MSSQLServer, parameters);
            }

            /// <summary>
            /// Same layering as the other SQL factories: connection view model inside a
            /// SelectConnectionPageViewModel inside a SqlConnection step tagged with the MySQL
            /// descriptor.
            /// </summary>
            public static Step.SqlConnection<MySqlConnectionViewModel> MySqlConnection(
                Action<Action<ParameterInfo>, string> setParameter,
                Action<ConnectionStringKeysViewModel, string> advancedOptions,
                IReportWizardService wizardService,
                bool settingsAllowsStringsFromConfig,
                DbProviderFactory factory,
                IEnumerable<ParameterViewModel> parameters)
            {
                return new Step.SqlConnection<MySqlConnectionViewModel>(
                    new SelectConnectionPageViewModel<MySqlConnectionViewModel>(
                        new MySqlConnectionViewModel(setParameter, advancedOptions, factory, parameters),
                        wizardService,
                        settingsAllowsStringsFromConfig), DataSourceDescriptor.MySQL, parameters);
            }
            /// <summary>
            /// Builds the PostgreSQL page with the same layering, tagged with the PostgreSQL
            /// descriptor.
            /// </summary>
            public static Step.SqlConnection<PgSqlConnectionViewModel> PgSqlConnection(
                Action<Action<ParameterInfo>, string> setParameter,
                Action<ConnectionStringKeysViewModel, string> advancedOptions,
                IReportWizardService packageService,
                bool settingsAllowsStringsFromConfig,
                DbProviderFactory factory,
                IEnumerable<ParameterViewModel> parameters)
            {
                return new Step.SqlConnection<PgSqlConnectionViewModel>(new SelectConnectionPageViewModel<PgSqlConnectionViewModel>(
                    new PgSqlConnectionViewModel(setParameter, advancedOptions, factory, parameters),
                    packageService,
                    settingsAllowsStringsFromConfig), DataSourceDescriptor.PostgreSQL, parameters);
            }

            /// <summary>
            /// Builds the SQLite page with the same layering, tagged with the SQLite descriptor.
            /// </summary>
            public static Step.SqlConnection<SqliteConnectionViewModel> SqliteConnection(
                Action<Action<ParameterInfo>, string> setParameter,
                Action<ConnectionStringKeysViewModel, string> advancedOptions,
                IReportWizardService packageService,
                bool settingsAllowsStringsFromConfig,
                DbProviderFactory factory,
                IEnumerable<ParameterViewModel> parameters)
            {
                return
                    new Step.SqlConnection<SqliteConnectionViewModel>(
                        new SelectConnectionPageViewModel<SqliteConnectionViewModel>(
                            new SqliteConnectionViewModel(setParameter, advancedOptions, factory, parameters),
                            packageService,
                            settingsAllowsStringsFromConfig), DataSourceDescriptor.SQLite, parameters);
            }
            /// <summary>
            /// Final page listing generated data regions. Next is never allowed; Finish needs
            /// multi-selection mode and at least one selected item. The Finish state is
            /// re-evaluated whenever an item is updated and whenever generation leaves the
            /// in-progress state.
            /// </summary>
            public sealed class AIDataRegionsSelector : Step<AIDataRegionsSelectorPageViewModel>, IStepFinal
            {
                private AIDataRegionsSelectorPageViewModel _viewModel;

                public AIDataRegionsSelector(AIDataRegionsSelectorPageViewModel viewModel) : base(viewModel)
                {
                    _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                    // Finishing a generation run or cancelling it changes what may be finished, so
                    // every status other than InProgress re-evaluates the Finish state.
                    _viewModel.GenerationStatusChanged += GenerationStatusChanged;
                    ViewModel.DataRegionsSelectorViewModel.ItemUpdated += RaiseCanGoFinishChanged;
                }

                private void GenerationStatusChanged(DataRegion.AIBased.DataRegionsSelector.GenerationStatus state)
                {
                    if(state != DataRegion.AIBased.DataRegionsSelector.GenerationStatus.InProgress)
                    {
                        RaiseCanGoFinishChanged();
                    }
                }

                /// <summary>
                /// Only forwards the cancel to the view model; navigation state is untouched.
                /// </summary>
                public void CancelSelector()
                {
                    _viewModel.CancelGeneration();
                }
                /// <summary>
                /// Each Get method keeps selected items whose report item has the matching builder
                /// type and casts it to that type; a null item list gives an empty sequence.
                /// Example: items [Table selected, Chart selected, Table unselected] give one table
                /// from GetSelectedTables and one chart from GetSelectedCharts.
                /// </summary>
                public IEnumerable<Table> GetSelectedTables() => ViewModel.DataRegionsSelectorViewModel.Items?
                    .Where(x => x.IsSelected && x.WizardModel.ReportItem.GetReportItemType() == DataRegionBuilderType.Table)
                    .Select(x => (Table)x.WizardModel.ReportItem) ?? Enumerable.Empty<Table>();

                public IEnumerable<Tablix> GetSelectedTablixes() => ViewModel.DataRegionsSelectorViewModel.Items?
                    .Where(x => x.IsSelected && x.WizardModel.ReportItem.GetReportItemType() == DataRegionBuilderType.Tablix)
                    .Select(x => (Tablix)x.WizardModel.ReportItem) ?? Enumerable.Empty<Tablix>();

                public IEnumerable<PageReportModel.DV.Chart> GetSelectedCharts() => ViewModel.DataRegionsSelectorViewModel.Items?
                    .Where(x => x.IsSelected && x.WizardModel.ReportItem.GetReportItemType() == DataRegionBuilderType.Chart)
                    .Select(x => (PageReportModel.DV.Chart)x.WizardModel.ReportItem) ?? Enumerable.Empty<PageReportModel.DV.Chart>();

                public override bool CanGoNext() => false;

                public override bool CanFinish() => !ViewModel.DataRegionsSelectorViewModel.IsSingleSelectionMode;

                /// <summary>
                /// Counts selected items of every type, so a single selected chart is enough to
                /// finish.
                /// </summary>
                public override bool CanGoFinish() => ViewModel.DataRegionsSelectorViewModel.Items.Count(x => x.IsSelected) > 0;
            }

            /// <summary>
            /// Field selection for the AI-based flow. Next needs at least one selected field, and
            /// with no final marker this page cannot finish.
            /// </summary>
            public sealed class AISettings : Step<FieldsViewModel>
            {
                private FieldsViewModel _fieldsViewModel;
                /// <summary>
                /// Rebuilt on every read from the current selection: each field's name and data
                /// type, plus the selected dataset and data source names.
                /// </summary>
                public FieldsSettingsModel FieldsSettingsModel
                {
                    get
                    {
                        var settings = new List<FieldSettings>();
                        // Null entries are skipped, so the model may list fewer fields than
                        // SelectedFields.Count.
                        for (int i = 0; i < _fieldsViewModel.SelectedFields.Count; i++)
                        {
                            var selectedField = _fieldsViewModel.SelectedFields.ElementAt(i);
                            if (selectedField == null)
                            {
                                continue;
                            }

                            var fieldSettings = new FieldSettings
                            {
                                SourceFieldName = selectedField.Name,
                                Type = selectedField.DataType,
                            };
                            settings.Add(fieldSettings);
                        }
                        return new FieldsSettingsModel()
                        {
                            Fields = settings,
                            DataSetName = _fieldsViewModel.SelectedDatasetDescriptor.DataSetName,
                            DataSourceName = _fieldsViewModel.SelectedDatasetDescriptor.DataSourceName
                        };
                    }
                }
                public override bool CanGoNext() => ViewModel.SelectedFields.Count > 0;

                public AISettings(FieldsViewModel viewModel) : base(viewModel)
                {
                    _fieldsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }
            }
            /// <summary>
            /// Ranges page of the gauge chart flow. Next is always enabled and Finish never;
            /// BeforeNext blocks with the range-count error when there is no view model or the
            /// count is zero or less.
            /// </summary>
            public sealed class GaugeRanges : Step<GaugeRangesViewModel>, IStepWithBeforeNext
            {
                private GaugeRangesViewModel _viewModel;

                public GaugeRanges(GaugeRangesViewModel viewModel) : base(viewModel)
                {
                    _viewModel = viewModel;
                }

                public override bool CanFinish() => false;

                public override bool CanGoNext() => true;

                Task<BeforeGoNextResult> IStepWithBeforeNext.BeforeNext()
                {
                    if (_viewModel == null || _viewModel.CountValues <= 0)
                    {
                        return Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.ChartRangesTitle,
                            DataBindingWizardResources.ChartRangesCountErrorHeader,
                            DataBindingWizardResources.ChartRangesCountErrorBody));
                    }

                    return Task.FromResult(BeforeGoNextResult.CanInstance);
                }
            }

            /// <summary>
            /// Pass-through chart page: Next is always enabled, Finish never.
            /// </summary>
            public sealed class ChartDataGroupings : Step<ChartDataGroupingsViewModel>
            {
                public ChartDataGroupings(ChartDataGroupingsViewModel viewModel) : base(viewModel)
                {
                }

                public override bool CanFinish() => false;

                public override bool CanGoNext() => true;
            }
            /// <summary>
            /// First chart page: Next needs both a query and a plot type. As IStepSkipAndCreate it
            /// also offers Skip and Create when the wizard was started by a drag and drop.
            /// </summary>
            public sealed class ChartQuery : Step<ChartQueryViewModel>, IStepSkipAndCreate
            {
                public ChartQuery(ChartQueryViewModel viewModel) : base(viewModel)
                {
                }

                public override bool CanGoNext()
                {
                    return ViewModel.SelectedQuery != null && ViewModel.SelectedPlotType != null;
                }
            }

            /// <summary>
            /// Values page for every chart kind; the plot type only selects wording, gauge texts
            /// for pointers and others for values. Next is always enabled and Finish never.
            /// BeforeNext blocks first when no value is selected, then when two values share a
            /// caption.
            /// </summary>
            public sealed class ChartValues<TViewModel> : Step<TViewModel>, IStepWithBeforeNext
                where TViewModel : ChartValuesBaseViewModel
            {
                private TViewModel _viewModel;
                private DvChartTemplateType _plotType;

                public ChartValues(TViewModel viewModel, DvChartTemplateType plotType) : base(viewModel)
                {
                    _plotType = plotType;
                    _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }

                public override bool CanFinish() => false;

                public override bool CanGoNext() => true;

                Task<BeforeGoNextResult> IStepWithBeforeNext.BeforeNext()
                {
                    if (_viewModel == null || _viewModel.CountSelectedValues <= 0)
                    {
                        return Task.FromResult(BeforeGoNextResult.CannotInstance(
                            _plotType == DvChartTemplateType.Gauge ? DataBindingWizardResources.ChartPointersTitle : DataBindingWizardResources.ChartValueTitle,
                            _plotType == DvChartTemplateType.Gauge ? DataBindingWizardResources.ChartPointersCountErrorHeader : DataBindingWizardResources.ChartValueCountErrorHeader,
                            _plotType == DvChartTemplateType.Gauge ? DataBindingWizardResources.ChartPointersCountErrorBody : DataBindingWizardResources.ChartValueCountErrorBody));
                    }
                    // Only the first repeated caption is reported. Example: captions Sales, Cost,
                    // Sales report Sales, with the same formatted text as both header and details.
                    var notUniqueValueCaption = _viewModel.TryGetFirstNotUniqueValueCaption();
                    if (!string.IsNullOrEmpty(notUniqueValueCaption))
                    {
                        string msg = string.Format(CommonResources.NameAlreadyExists, notUniqueValueCaption);
                        return Task.FromResult(BeforeGoNextResult.CannotInstance(CommonResources.ChartDataValuesVlalidationErrorTitle, msg, msg));
                    }
                    return Task.FromResult(BeforeGoNextResult.CanInstance);
                }
            }

            /// <summary>
            /// Page for choosing which data region to add. It passes the allowed types and the
            /// manager's Next command into its view model and keeps the dataset-to-fields map for
            /// reading by other code. As IStepWithViewModelChange, Back landing on it pops the
            /// nested view model.
            /// </summary>
            public sealed class AddDataRegion : Step<AddDataRegionViewModel>,
                IStepWithHelpButton, IStepWithViewModelChange
            {
                public string HelpButtonLink => DataBindingWizardResources.AddDataRegionHelpButtonLink;

                public Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> DataSetFields { get; }
                public DataRegionType SelectedDataRegion => ViewModel.DataRegionType;

                public AddDataRegion(Dictionary<DataSetFieldsMapProvider.DataSetDescriptor, ISchemaField[]> dataSetFields,
                    List<DataRegionType> allowedDataRegionTypes,
                    IAsyncCommand nextCommand) : base(new AddDataRegionViewModel(allowedDataRegionTypes, nextCommand))
                {
                    DataSetFields = dataSetFields;
                }
            }

            /// <summary>
            /// Columns page of the table flow. It never finishes, and its BeforeNext requires at
            /// least one column and a non-blank header on every column.
            /// </summary>
            public sealed class TableColumns : Step<TableColumnsViewModel>, IStepWithBeforeNext
            {
                private TableColumnsViewModel _tableColumnsViewModel;

                public TableColumns(TableColumnsViewModel viewModel) : base(viewModel)
                {
                    _tableColumnsViewModel = viewModel;
                }

                public override bool CanFinish() => false;

                /// <summary>
                /// Built on every read from the column view models, skipping null entries;
                /// alignment and format come from the column's getters and the summary flags are
                /// copied as they are.
                /// </summary>
                public ColumnsSettings TableColumnsSettings
                {
                    get
                    {
                        var settings = new List<ColumnSettings>();
                        for (int i = 0; i < _tableColumnsViewModel.Groupings.Items.Count; i++)
                        {
                            var columnVM = _tableColumnsViewModel.Groupings.Items[i];
                            if (columnVM == null)
                            {
                                continue;
                            }

                            var columnSettings = new ColumnSettings
                            {
                                IncludeSum = columnVM.IncludeSum,
                                IncludeCount = columnVM.IncludeCount,
                                IncludeMax = columnVM.IncludeMax,
                                IncludeMin = columnVM.IncludeMin,
                                IncludeAverage = columnVM.IncludeAverage,
                                AlignmentType = columnVM.GetAlignmentType(),
                                FormatType = columnVM.GetFormatType(),
                                SortingItem = columnVM.SortingValue,
                                HeaderText = columnVM.HeaderText,
                                SourceFieldName = columnVM.SourceFieldName,
                                SourceFieldType = columnVM.SourceFieldType
                            };
                            settings.Add(columnSettings);
                        }

                        return new ColumnsSettings
                        {
                            Columns = settings,
                        };
                    }
                }

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    // Awaiting Task.FromResult just yields the result, so the whole check
                    // completes synchronously.
                    if (_tableColumnsViewModel.Groupings.Items.Count <= 0)
                    {
                        return await Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.TableColumnsErrorTitle,
                            DataBindingWizardResources.TableColumnsCountFieldHeader,
                            DataBindingWizardResources.TableColumnsCountFieldsError));
                    }
                    // Stops at the first column with a blank header and names it through its group
                    // name in the details.
                    foreach (var tableColumn in _tableColumnsViewModel.Groupings.Items)
                    {
                        if (string.IsNullOrWhiteSpace(tableColumn.HeaderText))
                        {
                            return await Task.FromResult(BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.TableColumnsErrorTitle,
                                DataBindingWizardResources.TableColumnHeaderTextError,
                                string.Format(DataBindingWizardResources.TableColumnsEmptyHeaderTextDetails, tableColumn.GroupName)));
                        }
                    }
                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Field selection for the table flow, offering Skip and Create. Like AISettings but
            /// its model keeps only each field's name; with no final marker it cannot finish.
            /// </summary>
            public sealed class TableFields : Step<FieldsViewModel>, IStepSkipAndCreate
            {
                private FieldsViewModel _fieldsViewModel;
                public FieldsSettingsModel FieldsSettingsModel
                {
                    get
                    {
                        var settings = new List<FieldSettings>();
                        for (int i = 0; i < _fieldsViewModel.SelectedFields.Count; i++)
                        {
                            var selectedField = _fieldsViewModel.SelectedFields.ElementAt(i);
                            if (selectedField == null)
                            {
                                continue;
                            }

                            var tableFieldSettings = new FieldSettings
                            {
                                SourceFieldName = selectedField.Name
                            };
                            settings.Add(tableFieldSettings);
                        }
                        return new FieldsSettingsModel()
                        {
                            Fields = settings,
                            DataSetName = _fieldsViewModel.SelectedDatasetDescriptor.DataSetName,
                            DataSourceName = _fieldsViewModel.SelectedDatasetDescriptor.DataSourceName
                        };
                    }
                }
                public override bool CanGoNext() => ViewModel.SelectedFields.Count > 0;

                public TableFields(FieldsViewModel viewModel) : base(viewModel)
                {
                    _fieldsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }
            }

            /// <summary>
            /// Groupings page of the table flow: it never finishes, and a null view model aborts
            /// construction.
            /// </summary>
            public sealed class TableGrouping : Step<TableGroupingsViewModel>
            {
                private TableGroupingsViewModel _tableGroupingsViewModel;

                public TableGrouping(TableGroupingsViewModel viewModel) : base(viewModel)
                {
                    _tableGroupingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }

                public override bool CanFinish() => false;

                /// <summary>
                /// Built on every read, skipping null entries: each group's source field and type,
                /// header and footer choices, repetition, sorting, page break and expand or
                /// collapse flag, plus the rows-layout flag.
                /// </summary>
                public TableGroupingsSettingsModel TableGroupingsSettings
                {
                    get
                    {
                        var settings = new List<TableGroupingSettings>();
                        for (int i = 0; i < _tableGroupingsViewModel.Groupings.Items.Count; i++)
                        {
                            var groupingVM = _tableGroupingsViewModel.Groupings.Items[i];
                            if (groupingVM == null)
                            {
                                continue;
                            }

                            var groupingSettings = new TableGroupingSettings
                            {
                                SourceFieldName = groupingVM.SourceFieldName,
                                SourceFieldType = groupingVM.SourceFieldType,
                                IncludeGroupFooter = groupingVM.IncludeGroupFooter,
                                IncludeGroupHeader = groupingVM.IncludeGroupHeader,
                                RepeatGroupFooter = groupingVM.RepeatGroupFooter,
                                RepeatGroupHeader = groupingVM.RepeatGroupHeader,
                                SortingItem = groupingVM.SortingValue,
                                StartGroupOnNewPage = groupingVM.StartEachGroupOnNewPage,
                                ExpandCollapseGroup = groupingVM.IsExpandCollapse
                            };
                            settings.Add(groupingSettings);
                        }

                        return new TableGroupingsSettingsModel
                        {
                            TableGroupings = settings,
                            IsRowsLayout = _tableGroupingsViewModel.IsRowsLayout
                        };
                    }
                }
            }

            /// <summary>
            /// Column groups page of the tablix flow. Next is allowed when the earlier page
            /// produced row groups or at least one column group exists, and every change to the
            /// grouping list re-evaluates it. Example: no row groups and an empty list disable
            /// Next; adding one group raises CanGoNextChanged and enables it.
            /// </summary>
            public sealed class TablixColumnGrouping : Step<TablixColumnGroupingsViewModel>
            {
                private bool _existsRowGroups;

                public TablixColumnGrouping(TablixColumnGroupingsViewModel viewModel, bool existRowGroups) : base(viewModel)
                {
                    _existsRowGroups = existRowGroups;

                    ViewModel.Groupings.Items.ListChanged += (object s, ListChangedEventArgs e) =>
                    {
                        RaiseCanGoNextChanged();
                    };
                }

                public override bool CanGoNext()
                {
                    return _existsRowGroups || ViewModel.Groupings.Items.Count > 0;
                }

                /// <summary>
                /// Built on every read from the grouping view models, skipping null entries.
                /// </summary>
                public TablixGroupingsSettings TablixColumnGroupingsSettings
                {
                    get
                    {
                        var settings = new List<TablixGroupingSettings>();
                        for (int i = 0; i < ViewModel.Groupings.Items.Count; i++)
                        {
                            var groupingVM = ViewModel.Groupings.Items[i];
                            if (groupingVM == null)
                            {
                                continue;
                            }

                            var groupingSettings = new TablixGroupingSettings
                            {
                                SourceFieldName = groupingVM.SourceFieldName,
                                SourceFieldType = groupingVM.SourceFieldType,
                                SortingItem = groupingVM.SortingValue,
                                ExpandCollapseGroup = groupingVM.IsExpandCollapse,
                                StartGroupOnNewPage = groupingVM.StartEachGroupOnNewPage,
                                DisplayTotalRowFirst = groupingVM.DisplayTotalRowFirst,
                                IncludeTotalRow = groupingVM.IncludeTotalRow
                            };
                            settings.Add(groupingSettings);
                        }

                        return new TablixGroupingsSettings
                        {
                            Groupings = settings,
                        };
                    }
                }
            }

            /// <summary>
            /// Field selection for the tablix flow, offering Skip and Create; its model keeps only
            /// each field's name. Next needs at least one selected field, and with no final marker
            /// it cannot finish.
            /// </summary>
            public sealed class TablixFields : Step<FieldsViewModel>, IStepSkipAndCreate
            {
                private FieldsViewModel _fieldsViewModel;

                public TablixFields(FieldsViewModel viewModel) : base(viewModel)
                {
                    _fieldsViewModel = viewModel;
                }

                public override bool CanGoNext() => ViewModel.SelectedFields.Count > 0;

                public FieldsSettingsModel FieldsSettingsModel
                {
                    get
                    {
                        var settings = new List<FieldSettings>();
                        for (int i = 0; i < _fieldsViewModel.SelectedFields.Count; i++)
                        {
                            var selectedField = _fieldsViewModel.SelectedFields.ElementAt(i);
                            if (selectedField == null)
                            {
                                continue;
                            }

                            var fieldSettings = new FieldSettings
                            {
                                SourceFieldName = selectedField.Name
                            };
                            settings.Add(fieldSettings);
                        }
                        return new FieldsSettingsModel()
                        {
                            Fields = settings,
                            DataSetName = _fieldsViewModel.SelectedDatasetDescriptor.DataSetName,
                            DataSourceName = _fieldsViewModel.SelectedDatasetDescriptor.DataSourceName
                        };
                    }
                }
            }

            /// <summary>
            /// Row groups page with no checks of its own: Next uses the base default and is always
            /// enabled, and with no final marker it cannot finish.
            /// </summary>
            public sealed class TablixRowGrouping : Step<TablixRowGroupingsViewModel>
            {
                private TablixRowGroupingsViewModel _tablixRowGroupingsViewModel;

                public TablixRowGrouping(TablixRowGroupingsViewModel viewModel) : base(viewModel)
                {
                    _tablixRowGroupingsViewModel = viewModel;
                }

                /// <summary>
                /// Per-group settings built on every read, skipping null entries, plus the
                /// stepped-row-groups flag read from the view model.
                /// </summary>
                public TablixRowGroupingsSettings TablixRowGroupingsSettings
                {
                    get
                    {
                        var settings = new List<TablixGroupingSettings>();
                        for (int i = 0; i < _tablixRowGroupingsViewModel.Groupings.Items.Count; i++)
                        {
                            var groupingVM = _tablixRowGroupingsViewModel.Groupings.Items[i];
                            if (groupingVM == null)
                            {
                                continue;
                            }

                            var groupingSettings = new TablixGroupingSettings
                            {
                                SourceFieldName = groupingVM.SourceFieldName,
                                SourceFieldType = groupingVM.SourceFieldType,
                                SortingItem = groupingVM.SortingValue,
                                StartGroupOnNewPage = groupingVM.StartEachGroupOnNewPage,
                                ExpandCollapseGroup = groupingVM.IsExpandCollapse,
                                DisplayTotalRowFirst = groupingVM.DisplayTotalRowFirst,
                                IncludeTotalRow = groupingVM.IncludeTotalRow
                            };
                            settings.Add(groupingSettings);
                        }

                        return new TablixRowGroupingsSettings
                        {
                            Groupings = settings,
                            SteppedRowGroups = ViewModel.SteppedRowGroups
                        };
                    }
                }
            }

            /// <summary>
            /// Values page of the tablix flow. Next needs at least one value, and every change to
            /// the list re-evaluates it.
            /// </summary>
            public sealed class TablixValues : Step<TablixValuesViewModel>
            {
                public TablixValues(TablixValuesViewModel viewModel) : base(viewModel)
                {
                    ViewModel.Groupings.Items.ListChanged += (object s, ListChangedEventArgs e) =>
                    {
                        RaiseCanGoNextChanged();
                    };
                }

                public override bool CanGoNext() => ViewModel.Groupings.Items.Count > 0;

                /// <summary>
                /// Each value contributes its field name with format, aggregate and display types;
                /// null entries are skipped.
                /// </summary>
                public TablixValuesSettingsModel TablixValuesSettingsModel
                {
                    get
                    {
                        var valueSettings = new List<TablixValueSettingsModel>();
                        for (int i = 0; i < ViewModel.Groupings.Items.Count; i++)
                        {
                            var valueVM = ViewModel.Groupings.Items[i];
                            if (valueVM == null)
                            {
                                continue;
                            }

                            var settings = new TablixValueSettingsModel
                            {
                                SourceFieldName = valueVM.SourceFieldName,
                                FormatType = valueVM.GetFormatType(),
                                AggregateType = valueVM.GetAggregateType(),
                                DisplayType = valueVM.GetDisplayType()
                            };
                            valueSettings.Add(settings);
                        }
                        return new TablixValuesSettingsModel
                        {
                            TablixValuesSettings = valueSettings,
                        };
                    }
                }
            }

            /// <summary>
            /// Class selection for object data sources; its view model is built from the assembly
            /// path chosen on the ObjectConnection page passed in. Finish needs a selected class.
            /// Next needs the same and is refused for the report-from-image type, so in that flow
            /// this page can only finish.
            /// </summary>
            public sealed class ObjectDataSets : Step<ObjectCreateDatasetViewModel>, IStepNextOrFinal, IStepWithViewModelChange
            {
                private ReportWizardReportType _selectedReportType;

                public ObjectDataSets(
                    Step.ObjectConnection prevStep,
                    IObjectDataSourceProvider packageService,
                    ReportWizardReportType selectedReportType)
                    : base(new ObjectCreateDatasetViewModel(prevStep.ViewModel.AssemblyPath, packageService))
                {
                    _selectedReportType = selectedReportType;
                }

                private bool Validate()
                {
                    return ViewModel.SelectedClasses.Count > 0;
                }

                public override bool CanFinish()
                {
                    return Validate();
                }

                public override bool CanGoNext() =>
                    Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;
            }

            /// <summary>
            /// Queries page for SQL sources. Finish needs at least one dataset with query text,
            /// Next needs the same outside the report-from-image flow, and every change to the
            /// dataset list re-evaluates Next.
            /// </summary>
            public sealed class SqlDataSets : Step<SqlDataSetsViewModel>,
                IStepWithBeforeNext, IStepNextOrFinal, IStepWithViewModelChange, IDataSetsStep
            {
                private ReportWizardReportType _selectedReportType;
                public readonly DataSources DataSource;
                public SqlDataSets(
                    IValidator validator,
                    string connectionString,
                    string providerName,
                    DataSources dataSource,
                    Action<Action<ParameterInfo>, string> selectParameterFn,
                    IEnumerable<ParameterViewModel> parameters,
                    ReportWizardReportType selectedReportType)
                    : base(new SqlDataSetsViewModel(validator, selectParameterFn, providerName,
                        q =>
                        {
                            // The callback handed to the view model substitutes parameter values
                            // into the query's command text, changing the passed query object
                            // itself, and into the connection string, and returns both with the
                            // provider name.
                            q.CommandText = ParameterSubstitutionService.SubstituteParameters(q.CommandText, parameters);
                            return new(
                                ParameterSubstitutionService.SubstituteParameters(connectionString, parameters),
                                providerName, q);
                        }))
                {
                    _selectedReportType = selectedReportType;
                    DataSource = dataSource;

                    ViewModel.DataSets.Items.ListChanged += (object sender, ListChangedEventArgs args) =>
                    {
                        RaiseCanGoNextChanged();
                    };
                }

                private bool Validate() => ViewModel.DataSets.Items
                    .Any(d => !string.IsNullOrEmpty(d.Query));

                public override bool CanGoNext() => Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;

                public override bool CanFinish() => Validate();

                /// <summary>
                /// Validates datasets one after another and stops at the first one not validated,
                /// blocking without a message; datasets after it are not validated in that run.
                /// </summary>
                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    foreach (var ds in ViewModel.DataSets.Items)
                    {
                        await ds.ValidateAsync();
                        if (!ds.IsValidated)
                        {
                            return BeforeGoNextResult.CannotSilentlyInstance;
                        }
                    }

                    return BeforeGoNextResult.CanInstance;
                }

                /// <summary>
                /// One model per dataset row, rows with empty queries included; a row that is not
                /// text type becomes a stored procedure.
                /// </summary>
                public DataSetModel[] CreateModel()
                {
                    return ViewModel.DataSets.Items
                        .Select(x => new DataSetModel
                        {
                            DataSetName = x.DataSetName,
                            CommandText = x.Query,
                            QueryParameters = x.QueryParameters,
                            CommandType = x.IsTextType ? QueryCommandType.Text : QueryCommandType.StoredProcedure,
                        })
                        .ToArray();
                }
            }

            /// <summary>
            /// Connection page shared by the SQL sources. The connection comes either from a named
            /// configuration entry or from the connection view model's string with parameters
            /// substituted. Next needs a non-blank entry name in the first case and the connection
            /// view model's own CanGoNext in the second.
            /// </summary>
            public sealed class SqlConnection<TConnectionType> : Step<SelectConnectionPageViewModel<TConnectionType>>,
                IStepWithTestConnection, Step.ISqlConnection
                where TConnectionType : IConnectionViewModel
            {
                private DataSourceDescriptor _dataSource;
                private IDisposable _sqllistener;
                private IEnumerable<ParameterViewModel> _parameters;

                internal SqlConnection(SelectConnectionPageViewModel<TConnectionType> viewModel, DataSourceDescriptor dataSources, IEnumerable<ParameterViewModel> parameters)
                    : base(viewModel)
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _dataSource = dataSources;
                    // Listens on the connection view model rather than the page view model, so
                    // editing connection fields re-evaluates Next.
                    _sqllistener = ActiveModelListenExtensions.Listen(DsViewModel, _ => { RaiseCanGoNextChanged(); });
                }

                /// <summary>
                /// Example: with FromConfig and the name Main, the first configured entry named
                /// exactly Main supplies the string; when none matches, the settings carry a null
                /// connection string.
                /// </summary>
                public TestConnectionSettings Settings =>
                    FromConfig
                        ? new TestConnectionSettings(ConnectionStringFromConfig, _dataSource)
                        : new TestConnectionSettings(ParameterSubstitutionService.SubstituteParameters(
                            ViewModel.DataSourceViewModel.ConnectionString, _parameters), _dataSource);
                public bool FromConfig => ViewModel.IsConnectionStringFromConfig;
                public string ConnectionStringName => ViewModel.ConnectionName;

                public string ConnectionStringFromConfig =>
                    ViewModel.ConnectionStrings.FirstOrDefault(x => x.Name == ConnectionStringName)
                        ?.ConnectionString;

                public IConnectionViewModel DsViewModel => ViewModel.DataSourceViewModel;

                public override bool CanGoNext() =>
                    (!FromConfig && (DsViewModel.CanGoNext)) ||
                    (FromConfig && !string.IsNullOrWhiteSpace(ConnectionStringName));
            }

            /// <summary>
            /// CSV file page. CanGoNext is the quick check: a non-empty, valid path, a valid start
            /// row and, unless the file is fixed width, a delimiter. BeforeNext then checks that
            /// the resource exists and test-connects, turning each failure, thrown exceptions
            /// included, into a CSV connection error.
            /// </summary>
            public sealed class CsvConnection : Step<CsvConnectionViewModel>, IStepWithBeforeNext
            {
                private readonly IEnumerable<ParameterViewModel> _parameters;
                private readonly IValidator _validator;
                private readonly IReportWizardService _services;

                internal ExpressionInfo Uri =>
                    ParameterSubstitutionService.SubstituteParameters(ViewModel.Uri, _parameters);

                internal ExpressionInfo ConnectionString =>
                    ParameterSubstitutionService.SubstituteParameters(ViewModel.ConnectionString, _parameters);

                public CsvConnection(Action<Action<ParameterInfo>, string> selectParameterFn, IEnumerable<ParameterViewModel> parameters, IValidator validator, IReportWizardService services) : base(new CsvConnectionViewModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                    _services = services ?? throw new ArgumentNullException(nameof(services));
                }

                private bool Validate()
                {
                    bool isValid = !Uri.IsNullOrEmpty() && Uri.IsValid() && ViewModel.IsValidStartRowValue(ViewModel.DataStartsRow);
                    if (!ViewModel.Fixed)
                    {
                        isValid = isValid && !string.IsNullOrEmpty(ViewModel.ColumnDelimiter);
                    }
                    return isValid;
                }

                public override bool CanGoNext() => Validate();

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    if (Uri.IsNullOrEmpty())
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.CsvConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            DataBindingWizardResources.CSVFilePathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource(Uri))
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.CsvConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.CSVFileNotFound);
                        }

                        // A null result counts as success; only an explicit IsSuccess of false
                        // blocks.
                        var result = await _services.TestConnectionAsync(DataSourceDescriptor.CSV.Provider, ConnectionString);
                        if (result != null && result.IsSuccess == false)
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.CsvConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                result.ErrorMessage);
                        }
                    }
                    catch (Exception e)
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.CsvConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            e.Message);
                    }

                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Column setup page for CSV. Its view model starts from a new builder over the
            /// previous page's connection string, with fixed or delimited mode taken from that
            /// page, and the dataset name comes from that builder's file. Next is refused only in
            /// the report-from-image flow.
            /// </summary>
            public sealed class CsvDataSets : Step<CsvDataSetViewModel>, IStepWithBeforeNext, IStepNextOrFinal, IStepWithViewModelChange, IDataSetsStep
            {
                private readonly CsvConnectionString _csvConnectionBuilderFromPreviousStep;
                private ReportWizardReportType _selectedReportType;

                /// <summary>
                /// Copies this page's column layout onto the previous page's builder and serializes
                /// it, so the result keeps that page's settings with these columns. Each read
                /// changes that earlier builder; without one, this page's own builder is used.
                /// </summary>
                internal ExpressionInfo ConnectionString
                {
                    get
                    {
                        if (_csvConnectionBuilderFromPreviousStep == null)
                        {
                            return ViewModel.Builder.ToString();
                        }

                        _csvConnectionBuilderFromPreviousStep.Columns = ViewModel.Builder.Columns;

                        return _csvConnectionBuilderFromPreviousStep.ToString();
                    }
                }

                public CsvDataSets(
                    IValidator validator,
                    CsvConnection step,
                    IReportWizardService services,
                    IAlertManager alertManager,
                    ReportWizardReportType selectedReportType)
                    : base(new CsvDataSetViewModel(services, new CsvConnectionString(step.ConnectionString),
                        step.ViewModel.Fixed ? CsvDataType.Fixed : CsvDataType.Delimited, alertManager, validator))
                {
                    _selectedReportType = selectedReportType;
                    _csvConnectionBuilderFromPreviousStep = step.ViewModel.Builder;
                    ViewModel.DataSetName = DataSetUtils.GetCsvDataSetNameFromFile(ViewModel.Builder);
                }

                public override bool CanGoNext() => _selectedReportType != ReportWizardReportType.ReportFromImage;

                /// <summary>
                /// Any column with an invalid type blocks with one general message whose
                /// placeholder is filled with fixed error text, not the column names. Otherwise the
                /// view model's error state chooses between Can and a silent block.
                /// </summary>
                public Task<BeforeGoNextResult> BeforeNext()
                {
                    var invalidColumnName = ViewModel.GetInvalidColumnNames();
                    if (invalidColumnName.Count() > 0)
                    {
                        var error = DataBindingWizardResources.CSVInvalidColumnTypes.Replace("%ERROR%", DataBindingWizardResources.CsvTypeErrorText);
                        return Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.CSVDataSetErrorTitle,
                            DataBindingWizardResources.CSVDataSetError,
                            error));
                    }

                    return Task.FromResult(ViewModel.HasNoError() ? BeforeGoNextResult.CanInstance : BeforeGoNextResult.CannotSilentlyInstance);
                }

                /// <summary>
                /// A single dataset carrying only its name, with no command text.
                /// </summary>
                public DataSetModel[] CreateModel()
                {
                    return new DataSetModel[] { new DataSetModel { DataSetName = ViewModel.DataSetName } };
                }
            }

            /// <summary>
            /// Settings pairs the view model's raw connection string, without parameter
            /// substitution, with the SQLite descriptor.
            /// </summary>
            public sealed class CustomConnection : Step<CustomConnectionViewModel>, IStepWithTestConnection
            {
                public CustomConnection() : base(new CustomConnectionViewModel())
                {
                }

                public TestConnectionSettings Settings => new TestConnectionSettings(ViewModel.ConnectionString, DataSourceDescriptor.SQLite);
            }

            /// <summary>
            /// Excel file page. Next needs a non-empty, valid path; BeforeNext checks that the
            /// resource exists, then loads the schema into the public Schema field, which has the
            /// DataSchema type that ExcelDataSets takes.
            /// </summary>
            public sealed class ExcelConnection : Step<ExcelConnectionViewModel>, IStepWithBeforeNext
            {
                public DataSchema Schema;
                private readonly IReportWizardService _service;
                private IEnumerable<ParameterViewModel> _parameters;
                private readonly IValidator _validator;

                public ExcelConnection(Action<Action<ParameterInfo>, string> selectParameterFn, DbProviderFactory dbFactory,
                    IEnumerable<ParameterViewModel> parameters, IValidator validator, IReportWizardService service)
                    : base(new ExcelConnectionViewModel(selectParameterFn, dbFactory))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _service = service ?? throw new ArgumentNullException(nameof(service));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                }

                /// <summary>
                /// Builds a data source with the Excel provider and the substituted connection
                /// string, asks the service for its schema, and reports whether one came back.
                /// Schema is overwritten even with null.
                /// </summary>
                public async Task<bool> LoadSchema()
                {
                    var dataSource = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new ConnectionProperties
                        {
                            DataProvider = "EXCEL",
                            ConnectString = ParameterSubstitutionService.SubstituteParameters(ViewModel.ConnectionString, _parameters)
                        }
                    };
                    var schema = await _service.GetSchemaAsync(dataSource, parameters: _parameters);
                    Schema = schema;
                    return Schema != null;
                }

                internal ExpressionInfo Path =>
                    ParameterSubstitutionService.SubstituteParameters(ViewModel.Path, _parameters);

                private bool Validate()
                {
                    return !(Path.IsNullOrEmpty()) && Path.IsValid();
                }

                public override bool CanGoNext() => Validate();

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    if (Path.IsNullOrEmpty())
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.ExcelFileConnectionErrorTitle,
                            DataBindingWizardResources.ConnectionError,
                            DataBindingWizardResources.Error_ExcelPathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource(Path))
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.ExcelFileConnectionErrorTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.ExcelFileNotFound);
                        }

                        if (!await LoadSchema())
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.ExcelFileConnectionErrorTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.Error_CantGetTheExcelSchema);
                        }
                    }
                    catch (Exception e)
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.ExcelFileConnectionErrorTitle,
                            DataBindingWizardResources.ConnectionError,
                            e.Message);
                    }
                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Sheet query page for Excel. One dataset is added at construction when the add
            /// command exists. Next and Finish follow the same rules as the other dataset pages,
            /// and every change to the dataset list re-evaluates Next.
            /// </summary>
            public sealed class ExcelDataSets : Step<ExcelDataSetsViewModel>, IStepWithBeforeNext, IStepNextOrFinal, IStepWithViewModelChange, IDataSetsStep
            {
                private ReportWizardReportType _selectedReportType;

                public ExcelDataSets(
                    IValidator validator,
                    DataSchema schema,
                    ReportWizardReportType selectedReportType)
                    : base(new ExcelDataSetsViewModel(schema, validator))
                {
                    _selectedReportType = selectedReportType;
                    ViewModel.DataSets.AddCommand?.Execute(null);
                    ViewModel.DataSets.Items.ListChanged += (object sender, ListChangedEventArgs args) =>
                    {
                        RaiseCanGoNextChanged();
                    };
                }

                private bool Validate() => ViewModel.DataSets.Items.Any(d => !string.IsNullOrEmpty(d.Query));

                public override bool CanGoNext() => Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;

                public override bool CanFinish() => Validate();

                /// <summary>
                /// Validation here is synchronous; it stops at the first dataset not validated and
                /// blocks without a message.
                /// </summary>
                public Task<BeforeGoNextResult> BeforeNext()
                {
                    foreach (var ds in ViewModel.DataSets.Items)
                    {
                        ds.ValidateViewModel();
                        if (!ds.IsValidated)
                        {
                            return Task.FromResult(BeforeGoNextResult.CannotSilentlyInstance);
                        }
                    }
                    return Task.FromResult(BeforeGoNextResult.CanInstance);
                }

                public DataSetModel[] CreateModel()
                {
                    return ViewModel.DataSets.Items
                        .Select(x => new DataSetModel
                        {
                            DataSetName = x.DataSetName,
                            CommandText = x.Query,
                        }).ToArray();
                }
            }

            /// <summary>
            /// JSON file page. Next needs a non-empty, valid path. BeforeNext checks that the
            /// resource exists, test-connects, then loads the schema into Schema, the ISchemaView
            /// type JsonDataSets takes, with each failure reported as a JSON connection error.
            /// </summary>
            public sealed class JsonConnection : Step<JsonConnectionViewModel>, IStepWithBeforeNext
            {
                private IEnumerable<ParameterViewModel> _parameters;
                private readonly IReportWizardService _service;
                private IValidator _validator;

                public ISchemaView Schema;

                public JsonConnection(Action<Action<ParameterInfo>, string> selectParameterFn,
                    IEnumerable<ParameterViewModel> parameters, IValidator validator, IReportWizardService service) : base(new JsonConnectionViewModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _service = service ?? throw new ArgumentNullException(nameof(service));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                }

                /// <summary>
                /// Uses the service passed as argument, not the stored one, with a fixed "$" query
                /// and the substituted connection string; BeforeNext passes the stored service.
                /// </summary>
                public async Task<bool> LoadSchema(IReportWizardService service)
                {
                    var ds = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new ConnectionProperties
                        {
                            DataProvider = "JSON",
                            ConnectString = ConnectionString,
                        },
                    };
                    var schema = await service.GetSchemaAsync(ds, new Query { CommandText = "$" }, parameters: _parameters);
                    Schema = schema;
                    return Schema != null;
                }

                internal ExpressionInfo Path =>
                    ParameterSubstitutionService.SubstituteParameters(ViewModel.Path, _parameters);

                internal ExpressionInfo ConnectionString =>
                    ParameterSubstitutionService.SubstituteParameters(ViewModel.ConnectionString, _parameters);

                public override bool CanGoNext() => !Path.IsNullOrEmpty() && Path.IsValid();

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    if (Path.IsNullOrEmpty())
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.JsonConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            DataBindingWizardResources.Error_JsonPathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource(Path))
                        {
                            return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.JsonConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            DataBindingWizardResources.Error_JsonFileNotFound);
                        }

                        // A null result counts as success; only an explicit IsSuccess of false
                        // blocks.
                        var result = await _service.TestConnectionAsync(DataSourceDescriptor.Json.Provider, ConnectionString);
                        if (result != null && result.IsSuccess == false)
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.JsonConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                result.ErrorMessage);
                        }

                        if (!await LoadSchema(_service))
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.JsonConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.Error_CantGetTheSchema);
                        }
                    }
                    catch (Exception e)
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.JsonConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            e.Message);
                    }
                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Queries page for JSON. One dataset is added at construction when the add command
            /// exists, and the given schema is loaded into the query editor. Next and Finish follow
            /// the same rules as the other dataset pages.
            /// </summary>
            public sealed class JsonDataSets : Step<JsonXmlDataSetsViewModel>, IStepWithBeforeNext, IStepNextOrFinal, IStepWithViewModelChange, IDataSetsStep
            {
                private ReportWizardReportType _selectedReportType;

                public JsonDataSets(
                    IValidator validator,
                    string jsonConnectionstringFromModel,
                    string dataProvider,
                    ISchemaView schema,
                    Action<Action<ParameterInfo>, string> selectParameterFn,
                    IEnumerable<ParameterViewModel> parameters,
                    ReportWizardReportType selectedReportType)
                    : base(new JsonXmlDataSetsViewModel(validator, selectParameterFn,
                        q =>
                        {
                            // Changes the passed query's command text itself, then returns the
                            // substituted connection string, provider and query together.
                            q.CommandText = ParameterSubstitutionService.SubstituteParameters(q.CommandText, parameters);
                            return new(ParameterSubstitutionService.SubstituteParameters(jsonConnectionstringFromModel, parameters), dataProvider, q);
                        }))
                {
                    _selectedReportType = selectedReportType;
                    ViewModel.DataSets.AddCommand?.Execute(null);
                    ViewModel.DataSets.Items.ListChanged += (object sender, ListChangedEventArgs args) =>
                    {
                        RaiseCanGoNextChanged();
                    };
                    ViewModel.QueryEditor.LoadSchema(schema);
                }

                private bool Validate() => ViewModel.DataSets.Items
                    .Any(d => !string.IsNullOrEmpty(d.Query));

                public override bool CanGoNext() => Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;

                public override bool CanFinish() => Validate();

                /// <summary>
                /// Stops at the first dataset not validated and blocks without a message.
                /// </summary>
                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    foreach (var ds in ViewModel.DataSets.Items)
                    {
                        await ds.ValidateAsync();
                        if (!ds.IsValidated)
                        {
                            return BeforeGoNextResult.CannotSilentlyInstance;
                        }
                    }

                    return BeforeGoNextResult.CanInstance;
                }

                /// <summary>
                /// Unlike the SQL and XML versions, query parameters are not copied into the
                /// models.
                /// </summary>
                public DataSetModel[] CreateModel()
                {
                    var datasets = new List<DataSetModel>();
                    foreach (var ds in ViewModel.DataSets.Items)
                    {
                        var dsModel = new DataSetModel
                        {
                            DataSetName = ds.DataSetName,
                            CommandText = ds.Query
                        };
                        datasets.Add(dsModel);
                    }

                    return datasets.ToArray();
                }
            }

            /// <summary>
            /// Next needs a non-empty assembly path, which ObjectDataSets later reads from this
            /// page.
            /// </summary>
            public sealed class ObjectConnection : Step<ObjectCreateConnectionViewModel>
            {
                public ObjectConnection(IObjectDataSourceProvider dataSourceProvider) : base(
                    new ObjectCreateConnectionViewModel(dataSourceProvider))
                {
                }

                public override bool CanGoNext() => !string.IsNullOrEmpty(ViewModel.AssemblyPath);
            }

            /// <summary>
            /// Next needs a selected data source; nothing else is checked.
            /// </summary>
            public sealed class DataSource : Step<SelectDataSourceViewModel>
            {
                public DataSource(SelectDataSourceViewModel viewModel) : base(viewModel)
                {
                }

                public override bool CanGoNext() => ViewModel.SelectedDataSource != null;
            }

            /// <summary>
            /// Web API page. Settings and the schema load both use the view model's connection
            /// string with parameters substituted, while Next only needs a non-empty, valid URL.
            /// BeforeNext runs the synchronous schema request on a thread-pool task, and a thrown
            /// exception or a missing schema blocks with an error.
            /// </summary>
            public sealed class WebApiConnection : Step<WebApiConnectionViewModel>, IStepWithTestConnection, IStepWithBeforeNext
            {
                private IEnumerable<ParameterViewModel> _parameters;
                private IReportWizardService _services;
                public ISchemaView Schema;

                public WebApiConnection(Action<Action<ParameterInfo>, string> selectParameterFn, IEnumerable<ParameterViewModel> parameters, IReportWizardService services) : base(new WebApiConnectionViewModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _services = services ?? throw new ArgumentNullException(nameof(services));
                }

                public TestConnectionSettings Settings => new TestConnectionSettings(ParameterSubstitutionService.SubstituteParameters(ViewModel.ConnectionString, _parameters), DataSourceDescriptor.JsonAPI);

                internal ExpressionInfo Url =>
                    ParameterSubstitutionService.SubstituteParameters(ViewModel.Url, _parameters);

                /// <summary>
                /// False for a null or empty header collection.
                /// </summary>
                internal bool HasHeaders => ViewModel.HttpHeaders != null && ViewModel.HttpHeaders.Count > 0;

                public override bool CanGoNext() => !Url.IsNullOrEmpty() && Url.IsValid();

                /// <summary>
                /// A DataSourceException is caught here, so the result then depends on whatever
                /// Schema already held; other exceptions reach the catch in BeforeNext.
                /// </summary>
                private bool LoadSchema()
                {
                    PageReportModel.DataSource dataSource = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new ConnectionProperties
                        {
                            DataProvider = "JSON",
                            ConnectString = ParameterSubstitutionService.SubstituteParameters(ViewModel.ConnectionString, _parameters)
                        }
                    };
                    try
                    {
                        Schema = _services.SchemaProvider.GetSchema(dataSource, new Query { CommandText = "$" }, new GrapeCity.ActiveReports.Design.CredentialsHelper.Credentials());
                    }
                    catch (DataSourceException e)
                    {
                        var errorMessage = string.Format(CommonResources.ErrorRetrievingSchemaMessage, e.Message);
                    }
                    return Schema != null;
                }

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    if (Url.IsNullOrEmpty())
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.WebApiRequestErrorTitle,
                            DataBindingWizardResources.ConnectionError,
                            DataBindingWizardResources.Error_UrlIsEmpty);
                    }

                    try
                    {
                        if (!await Task.Run(() => LoadSchema()))
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.WebApiRequestErrorTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.Error_CantGetTheSchema);
                        }
                    }
                    catch (Exception e)
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.WebApiRequestErrorTitle,
                            DataBindingWizardResources.ConnectionError,
                            e.Message);
                    }
                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// XML page with an optional XSLT. When an XSLT path is given it must be valid for Next
            /// and must exist for BeforeNext. BeforeNext then test-connects and loads the schema,
            /// and a null schema blocks.
            /// </summary>
            public sealed class XmlConnection : Step<XmlConnectionViewModel>, IStepWithBeforeNext
            {
                private readonly IEnumerable<ParameterViewModel> _parameters;
                private readonly IReportWizardService _services;
                private readonly IValidator _validator;

                public XmlConnection(
                    Action<Action<ParameterInfo>, string> selectParameterFn,
                    IEnumerable<ParameterViewModel> parameters,
                    IValidator validator, IReportWizardService service)
                    : base(new XmlConnectionViewModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                    _services = service;
                }

                public async Task<DataSchema> LoadSchema()
                {
                    PageReportModel.DataSource ds = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new ConnectionProperties
                        {
                            DataProvider = "XML",
                            ConnectString = ConnectionString,
                        },
                    };
                    Schema = await _services.GetSchemaAsync(ds, parameters: _parameters);
                    return Schema;
                }

                /// <summary>
                /// The connection string, data path and XSLT path all go through the same parameter
                /// substitution.
                /// </summary>
                private ExpressionInfo EvaluateExpression(string expression) => ParameterSubstitutionService.SubstituteParameters(expression, _parameters);

                internal ExpressionInfo ConnectionString => EvaluateExpression(ViewModel.ConnectionString);

                internal ExpressionInfo Uri => EvaluateExpression(ViewModel.Uri);

                internal ExpressionInfo XsltUri => EvaluateExpression(ViewModel.XsltUri);

                public DataSchema Schema { get; private set; }

                public override bool CanGoNext()
                {
                    bool isValid = !Uri.IsNullOrEmpty() && Uri.IsValid();
                    if (!XsltUri.IsNullOrEmpty())
                    {
                        isValid = isValid && !XsltUri.IsNullOrEmpty() && XsltUri.IsValid();
                    }
                    return isValid;
                }

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    if (Uri.IsNullOrEmpty())
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.XmlConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            DataBindingWizardResources.Error_XmlPathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource(Uri))
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.XmlConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.XmlFileNotFound);
                        }

                        if (!XsltUri.IsNullOrEmpty() && !_validator.ValidateResource(XsltUri))
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.XmlConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.XsltFileNotFound);
                        }

                        // A null result counts as success; only an explicit IsSuccess of false
                        // blocks.
                        var result = await _services.TestConnectionAsync(DataSourceDescriptor.XML.Provider, ConnectionString);
                        if (result != null && result.IsSuccess == false)
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.XmlConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                result.ErrorMessage
                                );
                        }

                        if (await LoadSchema() == null)
                        {
                            return BeforeGoNextResult.CannotInstance(
                                DataBindingWizardResources.XmlConnectionTitle,
                                DataBindingWizardResources.ConnectionError,
                                DataBindingWizardResources.Error_CantGetTheXmlSchema);
                        }
                    }
                    catch (Exception e)
                    {
                        return BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.XmlConnectionTitle,
                            DataBindingWizardResources.ConnectionError,
                            e.Message);
                    }
                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Queries page for XML. Works like JsonDataSets, except the schema is loaded before
            /// the first dataset is added and CreateModel also copies query parameters.
            /// </summary>
            public sealed class XmlDataSets : Step<JsonXmlDataSetsViewModel>, IStepWithBeforeNext, IStepNextOrFinal, IStepWithViewModelChange, IDataSetsStep
            {
                private ReportWizardReportType _selectedReportType;

                public XmlDataSets(IValidator validator,
                    string providerName,
                    DataSchema schema,
                    Action<Action<ParameterInfo>, string> selectParameterFn,
                    IEnumerable<ParameterViewModel> parameters,
                    string connectionStringFromModel,
                    ReportWizardReportType selectedReportType)
                        : base(new JsonXmlDataSetsViewModel(validator, selectParameterFn,
                            q =>
                            {
                                // Substitutes the connection string first, then changes the passed
                                // query's command text itself.
                                var c = ParameterSubstitutionService.SubstituteParameters(connectionStringFromModel, parameters);
                                q.CommandText = ParameterSubstitutionService.SubstituteParameters(q.CommandText, parameters);
                                return new(c, providerName, q);
                            }))
                {
                    _selectedReportType = selectedReportType;
                    ViewModel.QueryEditor.LoadSchema(schema);
                    ViewModel.DataSets.AddCommand?.Execute(null);
                    ViewModel.DataSets.Items.ListChanged += (object sender, ListChangedEventArgs args) =>
                    {
                        RaiseCanGoNextChanged();
                    };
                }

                private bool Validate() => ViewModel.DataSets.Items
                    .Any(d => !string.IsNullOrEmpty(d.Query));

                public override bool CanGoNext() => Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;

                public override bool CanFinish() => Validate();

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    foreach (var ds in ViewModel.DataSets.Items)
                    {
                        await ds.ValidateAsync();
                        if (!ds.IsValidated)
                        {
                            return BeforeGoNextResult.CannotSilentlyInstance;
                        }
                    }

                    return BeforeGoNextResult.CanInstance;
                }

                public DataSetModel[] CreateModel()
                {
                    return ViewModel.DataSets.Items
                        .Select(x => new DataSetModel
                        {
                            DataSetName = x.DataSetName,
                            CommandText = x.Query,
                            QueryParameters = x.QueryParameters
                        }).ToArray();
                }
            }

            /// <summary>
            /// Page setup page. Both Finish and BeforeNext need a valid paper size with width from
            /// 2 to 160 inches and height from 2 to 1000 inches. BeforeNext checks width before
            /// height and names the limits in its message. Example: 8.5 by 11 passes, a width of
            /// 1.5 fails with the width message, and 8.5 by 1200 fails with the height message.
            /// </summary>
            public sealed class PageSettingsStep : Step<PageSettingsViewModel>,
                IStepNextOrFinal, IStepWithBeforeNext
            {
                private PageSettingsViewModel viewModel;
                /// <summary>
                /// A new snapshot on each read; BeforeNext reads it once for width and again for
                /// height.
                /// </summary>
                internal PageSettings PageSettings => new PageSettings
                {
                    Orientation = viewModel.Orientation,
                    IncludePageFooter = viewModel.IncludePageFooter,
                    IncludePageHeader = viewModel.IncludePageHeader,
                    MarginValue = viewModel.MarginValue,
                    PaperSize = viewModel.PaperSize,
                    ShowCurrentDate = viewModel.ShowCurrentDate,
                    ShowPageNumbers = viewModel.ShowPageNumbers,
                    ShowReportName = viewModel.ShowReportName
                };

                /// <summary>
                /// Bounds in inches, compared after ToInches and inclusive at both ends.
                /// </summary>
                private const float minHeight = 2f;
                private const float maxHeight = 1000f;
                private const float minWidth = 2f;
                private const float maxWidth = 160f;

                public PageSettingsStep(PageSettingsViewModel viewModel) : base(viewModel)
                {
                    this.viewModel = viewModel;
                }

                public override bool CanFinish()
                {
                    var paper = viewModel.PaperSize;
                    var width = paper.Width.ToInches();
                    var height = paper.Height.ToInches();
                    return
                        paper.Width.IsValid &&
                        paper.Height.IsValid &&
                        width >= minWidth &&
                        width <= maxWidth &&
                        height >= minHeight &&
                        height <= maxHeight;
                }

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    var width = this.PageSettings.PaperSize.Width.ToInches();

                    if (!this.PageSettings.PaperSize.Width.IsValid || width < minWidth || width > maxWidth)
                    {
                        return await Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.PageSettingsErrorTitle,
                            DataBindingWizardResources.PageSettingsPageSizeError,
                            string.Format(DataBindingWizardResources.PageSettingsIncorrectWidthError, minWidth, maxWidth)));
                    }

                    var height = this.PageSettings.PaperSize.Height.ToInches();

                    if (!this.PageSettings.PaperSize.Height.IsValid || height < minHeight || height > maxHeight)
                    {
                        return await Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.PageSettingsErrorTitle,
                            DataBindingWizardResources.PageSettingsPageSizeError,
                            string.Format(DataBindingWizardResources.PageSettingsIncorrectHeightError, minHeight, maxHeight)));
                    }

                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Final colors page: Next is never allowed, and finishing uses the base defaults, so
            /// it is always allowed.
            /// </summary>
            public sealed class ReportColors : Step<ReportColorsViewModel>, IStepFinal
            {
                public ReportColors(ReportColorsViewModel viewModel) : base(viewModel)
                {
                }

                public override bool CanGoNext() => false;
            }

            /// <summary>
            /// Builds a report from an image. Next and Finish need an image path and no recognition
            /// in progress, and Finish also needs a valid paper size within the same inch bounds as
            /// PageSettingsStep. BeforeNext checks the size, runs recognition on the selected
            /// bitmap, stores the OCR result, and blocks without a message when recognition failed
            /// without a message or was cancelled meanwhile.
            /// </summary>
            public sealed class ReportFromImage : Step<ReportFromImageViewModel>, IStepNextOrFinal, IStepWithBeforeNext
            {
                private const float MinHeight = 2f;
                private const float MaxHeight = 1000f;
                private const float MinWidth = 2f;
                private const float MaxWidth = 160f;
                private readonly IWizardManager _wizardManager;
                private bool _isCancelRequested;

                public ReportImageOcrResult ReportImageOcrResult { get; private set; }
                public ReportFromImage(ReportFromImageViewModel viewModel, IWizardManager wizardManager) : base(viewModel)
                {
                    _wizardManager = wizardManager;
                    SubscribeToEvents();
                }

                private void SubscribeToEvents()
                {
                    // Each busy request from the manager is copied into SuppessBusyState before it
                    // is applied, so a request for true is swallowed and a request for false goes
                    // through. Example: Next starts, the event gets true, suppression turns on and
                    // IsBusy stays false; Next ends, the event gets false, suppression turns off
                    // and false is stored.
                    _wizardManager.BeforeBusyStateChanged += (executionCommandState) =>
                    {
                        _wizardManager.SuppessBusyState = executionCommandState;
                    };
                    // Both Next and Finish read the recognition status, so any status change
                    // re-evaluates both.
                    ViewModel.ReportFromImageRecognizer.RecognitionStatusChanged += (recognitionStatus) =>
                    {
                        RaiseCanGoFinishChanged();
                        RaiseCanGoNextChanged();
                    };
                }

                /// <summary>
                /// The flag makes a BeforeNext still waiting on recognition end with a silent
                /// block, even when recognition then reports success.
                /// </summary>
                public void CancelRecognizer()
                {
                    ViewModel.ReportFromImageRecognizer.CancelRecognition();
                    _isCancelRequested = true;
                }

                public override bool CanGoFinish() =>
                    !string.IsNullOrWhiteSpace(ViewModel.ImagePath) &&
                    ViewModel.ReportFromImageRecognizer.CurrentRecognitionStatus != RecognitionStatus.InProgress;

                public override bool CanGoNext() =>
                    !string.IsNullOrWhiteSpace(ViewModel.ImagePath) &&
                    ViewModel.ReportFromImageRecognizer.CurrentRecognitionStatus != RecognitionStatus.InProgress;

                public override bool CanFinish()
                {
                    if (!CanGoNext())
                    {
                        return false;
                    }

                    var paper = ViewModel.PaperSize;
                    var width = paper.Width.ToInches();
                    var height = paper.Height.ToInches();
                    return
                        paper.Width.IsValid &&
                        paper.Height.IsValid &&
                        width >= MinWidth &&
                        width <= MaxWidth &&
                        height >= MinHeight &&
                        height <= MaxHeight;
                }

                public async Task<BeforeGoNextResult> BeforeNext()
                {
                    // Reset at the start of each run, so a cancel from an earlier attempt does not
                    // block this one.
                    _isCancelRequested = false;
                    var width = ViewModel.PaperSize.Width.ToInches();

                    if (!ViewModel.PaperSize.Width.IsValid || width < MinWidth || width > MaxWidth)
                    {
                        return await Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.ReportFromImageErrorTitle,
                            DataBindingWizardResources.PageSettingsPageSizeError,
                            string.Format(DataBindingWizardResources.PageSettingsIncorrectWidthError, MinWidth, MaxWidth)));
                    }

                    var height = ViewModel.PaperSize.Height.ToInches();

                    if (!ViewModel.PaperSize.Height.IsValid || height < MinHeight || height > MaxHeight)
                    {
                        return await Task.FromResult(BeforeGoNextResult.CannotInstance(
                            DataBindingWizardResources.ReportFromImageErrorTitle,
                            DataBindingWizardResources.PageSettingsPageSizeError,
                            string.Format(DataBindingWizardResources.PageSettingsIncorrectHeightError, MinHeight, MaxHeight)));
                    }

                    var imageStream = ViewModel.ConvertSelectedBitmapToStream();
                    ReportFromImageRecognizerResult result = null;
                    // The stream is disposed whether recognition returns or throws.
                    try {
                        result = await ViewModel.ReportFromImageRecognizer.RecognizeReportFromImage(imageStream);
                    }
                    finally
                    {
                        imageStream?.Dispose();
                    }

                    // A null result throws instead of returning a blocking result, so the
                    // exception leaves BeforeNext.
                    if(result == null)
                    {
                        throw new ArgumentNullException(nameof(result));
                    }

                    // A failure that carries a message blocks with that message before the OCR
                    // result is stored; a failure without one stores the result and then takes the
                    // silent block below.
                    if(!result.IsSuccess && (result.ErrorMessage != null))
                    {
                        return await Task.FromResult(BeforeGoNextResult.CannotInstance(result.ErrorMessage.Title, result.ErrorMessage.Message, result.ErrorMessage.Details));
                    }
                    
                    ReportImageOcrResult = result.ReportImageOcrResult;

                    if(_isCancelRequested || !result.IsSuccess)
                    {
                        return BeforeGoNextResult.CannotSilentlyInstance;
                    }

                    return BeforeGoNextResult.CanInstance;
                }
            }

            /// <summary>
            /// Final page for sample reports: Finish needs a selected report whose file exists on
            /// disk at the moment of the check; Next is never allowed.
            /// </summary>
            public sealed class SampleReportStep : Step<SampleReportViewModel>, IStepFinal
            {
                private readonly SampleReportViewModel _viewModel;

                public override bool CanGoNext() => false;

                public override bool CanFinish()
                {
                    return (_viewModel.SelectedReport.HasValue && System.IO.File.Exists(_viewModel.SelectedReport.Value.Path));
                }

                public SampleReportStep(SampleReportViewModel viewModel) : base(viewModel)
                {
                    _viewModel = viewModel;
                }
            }

            /// <summary>
            /// Report-type page that starts the flow and may finish it. Next needs any type other
            /// than Unknown; Finish is refused for the sample and image-based types. Example:
            /// SampleReport enables Next and disables Finish. The manager also skips its view-model
            /// veto on Next when a NewReport is the first step.
            /// </summary>
            public sealed class NewReport : Step<NewReportViewModel>, IStepNextOrFinal, IStepWithHelpButton
            {
                private readonly NewReportViewModel _viewModel;

                public string HelpButtonLink => DataBindingWizardResources.HelpButtonLink;

                public NewReport(NewReportViewModel viewModel) : base(viewModel)
                {
                    _viewModel = viewModel;
                }

                public override bool CanFinish() => _viewModel.ReportType != ReportWizardReportType.SampleReport && _viewModel.ReportType != ReportWizardReportType.ReportFromImage;

                public override bool CanGoNext() => _viewModel.ReportType != ReportWizardReportType.Unknown;
            }

            /// <summary>
            /// Lets code read the SQL connection choices without knowing the generic connection
            /// view-model type.
            /// </summary>
            public interface ISqlConnection
            {
                bool FromConfig { get; }
                string ConnectionStringName { get; }
                IConnectionViewModel DsViewModel { get; }
            }
        }

        /// <summary>
        /// Among the pages here it is implemented by SqlConnection, CustomConnection and
        /// WebApiConnection.
        /// </summary>
        internal interface IStepWithTestConnection
        {
            TestConnectionSettings Settings { get; }
        }

        /// <summary>
        /// UpdateHelpButtonState reads the link; a blank link hides Help.
        /// </summary>
        protected interface IStepWithHelpButton
        {
            string HelpButtonLink { get; }
        }

        internal interface IStepWithDataSets
        {
            IEnumerable<IDataSetViewModel> DataSets { get; }
        }

        /// <summary>
        /// The async check that the manager's BeforeNextAsync awaits after synchronous validation
        /// has passed.
        /// </summary>
        internal interface IStepWithBeforeNext
        {
            Task<BeforeGoNextResult> BeforeNext();
        }

        /// <summary>
        /// Implemented by the SQL, CSV, Excel, JSON and XML dataset pages; each returns the dataset
        /// models built from its current rows.
        /// </summary>
        internal interface IDataSetsStep
        {
            DataSetModel[] CreateModel();
        }

        internal interface IStepWithGroupings
        {
            IEnumerable<IGroupingViewModel> Groupings { get; }
        }

        /// <summary>
        /// Marks a step after which the wizard can only finish: Next is hidden on it.
        /// </summary>
        internal interface IStepFinal
        {
        }

        /// <summary>
        /// Marks a step that may finish or go on: Next stays visible and finishing is allowed.
        /// </summary>
        internal interface IStepNextOrFinal
        {
        }

        /// <summary>
        /// Marks a step offering Skip and Create when the wizard was started by a drag and drop.
        /// </summary>
        internal interface IStepSkipAndCreate
        {
        }

        /// <summary>
        /// Marks a step that opened a nested view model: going back over it returns to the previous one.
        /// </summary>
        internal interface IStepWithViewModelChange
        {
        }
    }
}
