/*
 * Drives a multi-step report and data-binding wizard. A stack of view models contributes steps,
 * and the manager moves through them with Back, Next, Finish, Cancel and Skip-and-create commands
 * while exposing the title, button visibility, busy state and an info panel for binding. Forward
 * moves go through GoTo, which rewires event subscriptions to the new step and appends it to a
 * history list that Back pops; when Back lands on a back-skipping step, control returns to the
 * step saved when the nested view model was added. Nested step classes wrap one view model each
 * and answer CanGoNext, CanFinish and CanGoFinish, and those implementing IBeforeNextStep run
 * async checks that return Can, CannotSilently or Cannot. On finish, every finish-aware view
 * model, newest first, adjusts the final state, and the result lands in CurrentFinishState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.ReportFromImageServices.Analyzer;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.AIBased;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using expInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal partial class WizardManager : ActiveModel, WizardViewModelManager, INotifyPropertyChanged, IAlertManager, IStateUpdater
    {
        /// <summary>
        /// Outcome of the wizard, written only by FinishCmd or SkipAndCreateCmd; it holds Unknown,
        /// the enum's zero value, until one of them runs.
        /// </summary>
        private FinishState _currentFinishState;
        /// <summary>
        /// View models in the order AddViewModel received them; the last one is the active one, and
        /// GetPreviousViewModel removes it when Back jumps out of a nested view model.
        /// </summary>
        private List<WizardViewModelBase> _viewModels;
        private WizardViewModelBase _activeViewModel;
        private IWizardStep<INotifyPropertyChanged> _currentStep;
        private WizardServices _services;
        /// <summary>
        /// Subscription to property changes of the shown step's view model. It is disposed before
        /// each step switch, so only the displayed step refreshes the buttons.
        /// </summary>
        private IDisposable _stepListener;
        private bool _backButtonVisible;
        private bool _skipAndCreateVisible;
        /// <summary>
        /// Not cleared when the help button is hidden, so it keeps the last link a help-linked step
        /// supplied.
        /// </summary>
        private string _helpButtonLink;
        private string _title;
        private bool _isBusy;
        /// <summary>
        /// Set only by the constructor; together with an ISkipAndCreateStep it decides whether Skip
        /// and create is offered and enabled.
        /// </summary>
        private bool _isDndApiCall;
        /// <summary>
        /// True only inside BackCmd after it has removed a step from history, so it can be read
        /// during the BeforeGoBack call and the step switch that follow; reset at the end of
        /// BackCmd.
        /// </summary>
        public bool InProgressToPreviousStep { get; private set; }

        /// <summary>
        /// Raised with the requested value before IsBusy changes, even when the change is then
        /// suppressed; a handler can set SuppessBusyState at this point to stop that very change.
        /// </summary>
        public event Action<bool> BeforeBusyStateChanged;
        /// <summary>
        /// While true, the IsBusy setter returns right after raising BeforeBusyStateChanged and
        /// leaves the stored value as it was.
        /// </summary>
        public bool SuppessBusyState { get; set; }
        /// <summary>
        /// The first view model ever added; later AddViewModel calls never replace it.
        /// </summary>
        public WizardViewModelBase RootViewModel { get; private set; }

        public WizardViewModelBase ActiveViewModel
        {
            get => _activeViewModel;
            private set => SetProperty(ref _activeViewModel, value, null, nameof(ActiveViewModel));
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set
            {

                // The event fires before the suppression check so a subscriber can decide this
                // change. The ReportFromImage step copies the requested value into
                // SuppessBusyState, so while that handler is attached a request to become busy is
                // swallowed and a request to become idle is applied.
                BeforeBusyStateChanged?.Invoke(value);

                if (SuppessBusyState)
                {
                    return;
                }

                SetProperty(ref _isBusy, value, null, nameof(IsBusy));
            }
        }

        public string Title
        {
            get => _title;
            private set => SetProperty(ref _title, value, null, nameof(Title));
        }

        /// <summary>
        /// The setter is public, but assigning it directly skips the event rewiring and history
        /// update that GoTo and BackCmd perform around it.
        /// </summary>
        public IWizardStep<INotifyPropertyChanged> CurrentStep
        {
            get => _currentStep;
            set => SetProperty(ref _currentStep, value, null, nameof(CurrentStep));
        }

        public string HelpButtonLink
        {
            get => _helpButtonLink;
            private set => SetProperty(ref _helpButtonLink, value, null, nameof(HelpButtonLink));
        }

        public bool HelpButtonVisible
        {
            get => _helpButtonVisible;
            private set => SetProperty(ref _helpButtonVisible, value, null, nameof(HelpButtonVisible));
        }

        public bool BackButtonVisible
        {
            get => _backButtonVisible;
            private set => SetProperty(ref _backButtonVisible, value, null, nameof(BackButtonVisible));
        }

        /// <summary>
        /// Steps saved by AddViewModel when a view model is pushed while a step is showing.
        /// GetPreviousViewModel pops the latest one as the Back target when Back reaches a
        /// back-skipping step.
        /// </summary>
        private List<IWizardStep<INotifyPropertyChanged>> _previousSteps = new List<IWizardStep<INotifyPropertyChanged>>();
        /// <summary>
        /// Navigation history: GoTo appends every step it shows and BackCmd removes the last entry.
        /// Its count drives whether Back is visible and enabled.
        /// </summary>
        private List<IWizardStep<INotifyPropertyChanged>> _wizardSteps = new List<IWizardStep<INotifyPropertyChanged>>();

        public bool NextButtonVisible
        {
            get => _nextButtonVisible;
            private set => SetProperty(ref _nextButtonVisible, value, null, nameof(NextButtonVisible));
        }
        /// <summary>
        /// Next and help start visible before any step is shown; UpdateButtonsState recomputes both
        /// on every switch.
        /// </summary>
        private bool _nextButtonVisible = true;
        private bool _helpButtonVisible = true;

        public FinishState CurrentFinishState
        {
            get => _currentFinishState;
            private set => SetProperty(ref _currentFinishState, value, null, nameof(CurrentFinishState));
        }

        public IDelegateCommand CancelCmd { get; private set; }
        public IDelegateCommand BackCmd { get; private set; }
        public IAsyncCommand NextCmd { get; private set; }
        public IAsyncCommand FinishCmd { get; private set; }

        /// <summary>
        /// Target of every error, success and hide request made through this manager, whether
        /// internal or through IAlertManager.
        /// </summary>
        public InfoPanelModel InfoViewModel { get; } = new InfoPanelModel();

        public bool SkipAndCreateVisible
        {
            get => _skipAndCreateVisible;
            private set => SetProperty(ref _skipAndCreateVisible, value, null, nameof(SkipAndCreateVisible));
        }

        public IDelegateCommand SkipAndCreateCmd { get; private set; }

        /// <summary>
        /// Commands are built here, before any view model is added, so they exist by the time the
        /// first GoTo calls UpdateButtonsState and raises their CanExecuteChanged.
        /// </summary>
        public WizardManager(WizardServices services, bool isDndApiCall = false)
        {
            _isDndApiCall = isDndApiCall;
            _services = services;
            _viewModels = new List<WizardViewModelBase>();
            InitCommands();
        }

        /// <summary>
        /// Pushes a view model and makes it active. If the previously active model is an
        /// IDataBindingModel, the new model becomes its SubModel, and a DataRegionModel sub model
        /// inherits page settings and report type. The first model added becomes RootViewModel and,
        /// with no step shown yet, the wizard opens its FirstStep. Otherwise the currently shown
        /// step is saved in _previousSteps as the later Back target, and no step switch happens
        /// here.
        /// </summary>
        public void AddViewModel(WizardViewModelBase viewModel)
        {
            _viewModels.Add(viewModel);
            // This reads the previous active model, so it has to run before ActiveViewModel is
            // reassigned below.
            if(ActiveViewModel?.Model is IDataBindingModel model)
            {
                model.SubModel = viewModel.Model;
                UpdateSubModel(model);
            }
            ActiveViewModel = viewModel;
            if (RootViewModel == null)
            {
                RootViewModel = ActiveViewModel;
            }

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
        /// Gate for leaving the current step. A step view model implementing IValidatable is
        /// validated first, and any non-default ErrorCode stops the move with an error shown. A
        /// step implementing IBeforeNextStep then runs its async check: CannotSilently returns
        /// false with no message, Cannot shows its texts and returns false, and any other result,
        /// including Can, returns true. A step with neither interface always passes.
        /// </summary>
        public async Task<bool> BeforeNextAsync()
        {
            if (CurrentStep?.ViewModel is IValidatable validatable)
            {
                var message = validatable.Validate();
                if (message.ErrorCode != default)
                {
                    // The validation message's Title, Header and Message fill the panel's error
                    // type, caption and details, in that order.
                    ShowError(message.Title, message.Header, message.Message);
                    return false;
                }
            }

            if (!(CurrentStep is IBeforeNextStep beforeNext))
            {
                return true;
            }

            // Success messages are muted only while the step's own check runs and are re-enabled
            // right after it returns.
            InfoViewModel.SuppressSuccessMsg(true);
            var validationResult = await beforeNext.BeforeNext();
            InfoViewModel.SuppressSuccessMsg(false);

            // Checked before the switch, so a silent refusal, which carries no texts, returns
            // without touching the info panel.
            if (validationResult is StepResult.CannotSilently)
            {
                return false;
            }
            switch (validationResult)
            {
                // Cannot's Title, Message and Details map to the panel's error type, caption and
                // details.
                case StepResult.Cannot cannot:
                    ShowError(cannot.Title, cannot.Message, cannot.Details);
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Maps a report item type to the designer action that opens its wizard. The auto-invoke
        /// setting matters only when a configurator is passed, and it never blocks the data-region
        /// wizard. Example: Table with AutoInvokeDataRegionWizard false gives wizardType Table and
        /// shouldShowDataWizard false, so it returns false. DataSet under the same setting gives
        /// DataRegion and returns true with OpenDataRegionWizard. Unlisted types map to None and
        /// return false.
        /// </summary>
        public static bool TryGetWizardAction(Type reportItemType, out DesignerAction? action, DesignerSettingsBase autoInvokeDataRegionWizardConfigurator = null)
        {
            var shouldShowDataWizard = autoInvokeDataRegionWizardConfigurator == null || autoInvokeDataRegionWizardConfigurator.AutoInvokeDataRegionWizard;

            var (wizardType, dataWizardAction) = GetActionType(reportItemType);

            // && binds tighter than ||, so the last clause reads (!shouldShowDataWizard &&
            // wizardType != WizardType.DataRegion).
            if (wizardType == WizardType.None || dataWizardAction == null || !shouldShowDataWizard && wizardType != WizardType.DataRegion)
            {
                action = default;
                return false;
            }

            action = dataWizardAction;

            return true;
        }

        /// <summary>
        /// Uses exact type equality, so a subclass of any listed type does not match and falls
        /// through to None with a null action.
        /// </summary>
        private static (WizardType, DesignerAction?) GetActionType(Type reportItemType)
        {
            if (reportItemType == typeof(PageReportModel.Table))
            {
                return (WizardType.Table, DesignerAction.OpenTableWizard);
            }

            if (reportItemType == typeof(PageReportModel.Tablix))
            {
                return (WizardType.Tablix, DesignerAction.OpenTablixWizard);
            }

            if (reportItemType == typeof(Core.ReportItems.Chart.Definition.Chart))
            {
                return (WizardType.Chart, DesignerAction.OpenChartWizard);
            }

            if (reportItemType == typeof(PageReportModel.DataSet))
            {
                return (WizardType.DataRegion, DesignerAction.OpenDataRegionWizard);
            }

            return (WizardType.None, default);
        }

        /// <summary>
        /// Passed to query validation. It holds the connection string and provider after the
        /// data-set steps' lambdas substituted parameters, plus the query whose CommandText those
        /// lambdas rewrote in place.
        /// </summary>
        internal record QueryValidationSettings(string ConnectionString, string DataProvider, PageReportModel.Query Query);

        /// <summary>
        /// Connection string and data source descriptor that connection steps expose through
        /// ISettingsProvider.
        /// </summary>
        internal record TestConnectionSettings(string ConnectionString, DataSourceDescriptor DataSource);

        /// <summary>
        /// Builds the commands once. Their CanExecute delegates read CurrentStep and history at
        /// query time, and UpdateButtonsState re-raises CanExecuteChanged for Back, Next and Finish
        /// after each change.
        /// </summary>
        private void InitCommands()
        {
            // Cancel only passes the shown step to the active view model's BeforeCancel; nothing
            // here closes the wizard or changes the finish state.
            CancelCmd = new DelegateCommand(() =>
            {
                if (CurrentStep != null)
                {
                    ActiveViewModel.BeforeCancel(CurrentStep);
                }
            });

            // Only records the SkipAndCreate outcome. Its CanExecute uses the same condition as
            // SkipAndCreateVisible: a skip-capable step and the _isDndApiCall flag.
            SkipAndCreateCmd = new DelegateCommand(() =>
            {
                CurrentFinishState = FinishState.SkipAndCreate;
            },
            () => CurrentStep is ISkipAndCreateStep && _isDndApiCall);

            // Pops the shown step off history and shows the new last entry. Example: history [A,
            // B, C] becomes [A, B] and B is shown. If B is an IBackSkippingStep, the top view
            // model is popped instead, and the step saved in _previousSteps when it was added is
            // shown without being added to history. CanExecute requires more than one entry, which
            // matches the guard below.
            BackCmd = new DelegateCommand(() =>
            {
                if (_wizardSteps.Count > 1)
                {
                    _wizardSteps.RemoveAt(_wizardSteps.Count - 1);
                    InProgressToPreviousStep = true;
                }

                if (_wizardSteps.Count > 0)
                {
                    // The view model receives the target step and the step being left before any
                    // rewiring, while CurrentStep still points at the old step.
                    ActiveViewModel.BeforeGoBack(_wizardSteps[_wizardSteps.Count - 1], CurrentStep);
                }

                // Rewiring is done inline rather than through GoTo, which would append the target
                // step to history again.
                _stepListener?.Dispose();
                if (CurrentStep != null)
                {
                    CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
                    CurrentStep.CanGoFinishChanged -= CurrentStepOnCanGoNextChanged;
                }
                var step = _wizardSteps[_wizardSteps.Count - 1];
                // A back-skipping step is not re-shown. The jump leaves the nested view model, and
                // GetPreviousViewModel also changes ActiveViewModel before UpdateTitle reads it.
                if (step is IBackSkippingStep)
                {
                    step = GetPreviousViewModel();
                }
                CurrentStep = step;
                if (CurrentStep != null)
                {
                    CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
                    CurrentStep.CanGoFinishChanged += CurrentStepOnCanGoNextChanged;
                }
                // Listens to the new step's view model so any of its property changes refresh the
                // buttons.
                _stepListener = CurrentStep.ViewModel.Listen(_ =>
                {
                    UpdateButtonsState();
                });
                UpdateButtonsState();
                UpdateTitle();
                // Cleared last, so the whole switch, including the button and title updates, runs
                // with the flag set.
                InProgressToPreviousStep = false;
            }, () => _wizardSteps.Count > 1);

            // Next and Finish are async commands whose running state feeds IsBusy through
            // CreateAsyncCommand.
            NextCmd = CreateAsyncCommand(async _ => await Next(),
                _ => CanGoNext());
            // FinishCmd expects the requested FinishState as its command parameter; with a null
            // parameter or no active view model it does nothing.
            FinishCmd = CreateAsyncCommand(
                async finalFinishState =>
                {
                    // This calls the active view model's own BeforeNextAsync, not the manager's
                    // method of the same name. A false result leaves CurrentFinishState unchanged.
                    if (ActiveViewModel != null && finalFinishState != null && await ActiveViewModel.BeforeNextAsync())
                    {
                        var finalstate = (FinishState)finalFinishState;
                        // The explicit type argument selects Enumerable.Reverse, which yields a
                        // reversed sequence, rather than List<T>.Reverse, which reverses in place
                        // and returns void. Each finish-aware model receives the state returned by
                        // the one after it in the list. Example: with [root, nested], nested
                        // transforms the parameter first and root receives nested's result.
                        foreach (var model in _viewModels.Reverse<WizardViewModelBase>())
                        {
                            if (model is IFinishAwareViewModel finish)
                            {
                                finalstate = finish.BeforeFinish(finalstate);
                            }
                        }

                        // Assigned once, after every finish-aware model has had its turn.
                        CurrentFinishState = finalstate;
                    }
                },
                _ => CanGoFinish());
        }

        /// <summary>
        /// Finish requires, in order, a final or finishable step, a true CanFinish and a true
        /// CanGoFinish. StepBase defaults the last two to true, so a finishable step overriding
        /// neither is always finishable. Example: AIDataRegionsSelector in multi-selection mode
        /// with two items selected passes all three checks.
        /// </summary>
        private bool CanGoFinish()
        {
            // With no step, the type pattern fails and the method returns false, so the
            // null-conditionals below only ever see a step that passed this test.
            if (CurrentStep is not (IFinalStep or IFinishableStep))
            {
                return false;
            }

            var result = CurrentStep?.CanFinish() ?? false;
            if (!result)
            {
                return false;
            }

            var additionalAvailabilityStep = CurrentStep?.CanGoFinish() ?? true;

            return result & additionalAvailabilityStep;
        }

        /// <summary>
        /// A finish-aware active view model can veto Next, except when its first step is NewReport,
        /// where only the step decides. With no current step the result is false.
        /// </summary>
        private bool CanGoNext()
        {
            if (ActiveViewModel is IFinishAwareViewModel viewModel && ActiveViewModel.FirstStep is not WizardSteps.NewReport && !viewModel.CanGoNext())
            {
                return false;
            }

            return CurrentStep?.CanGoNext() ?? false;
        }

        /// <summary>
        /// Help is shown only for an IHelpLinkStep with a non-blank link; otherwise it is hidden
        /// and HelpButtonLink keeps its old value.
        /// </summary>
        private void UpdateHelpButtonState()
        {
            if (CurrentStep is IHelpLinkStep link && !string.IsNullOrWhiteSpace(link.HelpButtonLink))
            {
                HelpButtonVisible = true;
                HelpButtonLink = link.HelpButtonLink;
            }
            else
            {
                HelpButtonVisible = false;
            }
        }

        /// <summary>
        /// Runs after every step switch, when the step raises CanGoNextChanged or
        /// CanGoFinishChanged, and on any property change of the step's view model.
        /// </summary>
        private void UpdateButtonsState()
        {
            UpdateHelpButtonState();
            BackButtonVisible = _wizardSteps.Count > 1;
            // Reads as (not IFinalStep) or IFinishableStep, so Next is hidden only for a final
            // step that is not also finishable. ReportColors hides it; NewReport keeps it.
            NextButtonVisible = CurrentStep is not IFinalStep or IFinishableStep;
            SkipAndCreateVisible = CurrentStep is ISkipAndCreateStep && _isDndApiCall;
            BackCmd.RaiseCanExecuteChanged();
            NextCmd.RaiseCanExecuteChanged();
            FinishCmd.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The title comes from the active view model; with none active, the previous title stays.
        /// </summary>
        private void UpdateTitle()
        {
            if (ActiveViewModel != null)
            {
                Title = ActiveViewModel.GetFormTitle();
            }
        }

        /// <summary>
        /// Returns false when the requested value already equals IsBusy, and true once the setter
        /// was called, even if SuppessBusyState kept the old value. Example: after a suppressed
        /// true request, IsBusy is still false, so a later false request returns false without
        /// reaching the setter.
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
        /// Runs the active view model's check, then asks it for the following step. If either says
        /// no, the wizard stays where it is and no message is shown here.
        /// </summary>
        private async Task Next()
        {
            if (await ActiveViewModel.BeforeNextAsync())
            {
                if (ActiveViewModel.TryGetNextStep(out var step))
                {
                    GoTo(step);
                }
            }
        }

        /// <summary>
        /// Pops the top view model and makes the one below it active (null if none remains), then
        /// pops and returns the latest step saved by AddViewModel, or null. Example: view models
        /// [root, nested] and saved steps [S] leave ActiveViewModel root, view models [root], and
        /// return S.
        /// </summary>
        private IWizardStep<INotifyPropertyChanged> GetPreviousViewModel()
        {
            // Read before RemoveAt, so Count - 2 indexes the model that becomes the new top.
            ActiveViewModel = _viewModels.Count > 1 ? _viewModels[_viewModels.Count - 2] : null;
            if (_viewModels.Count > 0)
            {
                _viewModels.RemoveAt(_viewModels.Count - 1);
            }

            var res = _previousSteps.LastOrDefault();
            if (res != null)
            {
                _previousSteps.Remove(res);
            }

            return res;
        }

        /// <summary>
        /// The wizard is busy while the command's state is CommandState.Busy and idle in any other
        /// state; SetBusyState ignores repeats of the current value.
        /// </summary>
        private AsyncCommand CreateAsyncCommand(Func<object, Task> task, Func<object, bool> canExecute)
        {
            var command = new AsyncCommand(task, canExecute);

            command.StateChanged += (_, state) => SetBusyState(state == CommandState.Busy);

            return command;
        }

        /// <summary>
        /// Forward navigation. It detaches the old step's availability events and listener,
        /// attaches them to the new step, appends the step to history, and refreshes buttons and
        /// title. Both availability events share one handler because either can change any button.
        /// The step must not be null, since its ViewModel is read unconditionally.
        /// </summary>
        private void GoTo(IWizardStep<INotifyPropertyChanged> step)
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
            _stepListener = step.ViewModel.Listen(_ =>
            {
                UpdateButtonsState();
            });
            // Appended before UpdateButtonsState so BackButtonVisible sees the new count. The
            // first step gives count 1 and hides Back; the second gives 2 and shows it.
            _wizardSteps.Add(step);
            UpdateButtonsState();
            UpdateTitle();
        }

        /// <summary>
        /// Only a DataRegionModel sub model receives the parent's page settings and report type;
        /// other sub model types are left as they are.
        /// </summary>
        private static void UpdateSubModel(IDataBindingModel model)
        {
            if (model.SubModel is DataRegionModel wizardObject)
            {
                wizardObject.PageSettings = model.PageSettings;
                wizardObject.ReportType = model.ReportType;
            }
        }

        private void CurrentStepOnCanGoNextChanged()
        {
            UpdateButtonsState();
        }

        /// <summary>
        /// Shared by BeforeNextAsync and the IAlertManager implementation, so both reach the same
        /// panel.
        /// </summary>
        private void ShowError(string errorType, string caption, string details)
        {
            InfoViewModel?.ShowError(errorType, caption, details);
        }

        /// <summary>
        /// These explicit interface members forward to the private ones, so callers holding the
        /// manager as IStateUpdater or IAlertManager reach the same busy flag and info panel.
        /// </summary>
        bool IStateUpdater.SetBusyState(bool isBusy)
        {
            return SetBusyState(isBusy);
        }

        void IAlertManager.ShowError(string errorType, string caption, string details)
        {
            ShowError(errorType, caption, details);
        }

        void IAlertManager.ShowSuccess(string message)
        {
            InfoViewModel?.ShowSuccess(message);
        }

        void IAlertManager.HideInfo()
        {
            InfoViewModel?.Hide();
        }

        void IAlertManager.SuppressSuccessMsg(bool suppress)
        {
            InfoViewModel?.SuppressSuccessMsg(suppress);
        }

        /// <summary>
        /// Factories and step classes. Each step wraps one view model and overrides only the checks
        /// that differ from StepBase's all-true defaults.
        /// </summary>
        internal class WizardSteps
        {
            /// <summary>
            /// Builds the connection step for the MSSQLServer descriptor. A connection model over a
            /// builder from ConnectionStringBuilderFactory for "SQL" is wrapped in a
            /// DataSourceSelectionModel that receives the config-string permission, then handed to
            /// SqlConnection with the parameters.
            /// </summary>
            public static SqlConnection<SqlServerConnectionModel> MsSqlConnection(Action<Action<ParameterInfo2>, string> setParameter, Action<AdvancedOptionsModel, string> advancedOptions, IDataWizardService wizardService, bool settingsAllowsStringsFromConfig, IEnumerable<ParameterItem> parameters)
            {
                return new SqlConnection<SqlServerConnectionModel>(new DataSourceSelectionModel<SqlServerConnectionModel>(new SqlServerConnectionModel(ConnectionStringBuilderFactory.Create("SQL"), setParameter, advancedOptions, parameters), wizardService, settingsAllowsStringsFromConfig), DataSourceDescriptor.MSSQLServer, parameters);
            }

            /// <summary>
            /// Same structure as MsSqlConnection, but the connection model takes the given
            /// DbProviderFactory and the step carries the MySQL descriptor.
            /// </summary>
            public static SqlConnection<MySqlConnectionModel> MySqlConnection(Action<Action<ParameterInfo2>, string> setParameter, Action<AdvancedOptionsModel, string> advancedOptions, IDataWizardService wizardService, bool settingsAllowsStringsFromConfig, DbProviderFactory factory, IEnumerable<ParameterItem> parameters)
            {
                return new SqlConnection<MySqlConnectionModel>(new DataSourceSelectionModel<MySqlConnectionModel>(new MySqlConnectionModel(setParameter, advancedOptions, factory, parameters), wizardService, settingsAllowsStringsFromConfig), DataSourceDescriptor.MySQL, parameters);
            }

            /// <summary>
            /// Same structure with the PostgreSQL descriptor; the wizard service arrives as
            /// packageService and fills the same slot as wizardService in the other factories.
            /// </summary>
            public static SqlConnection<PostgreSqlConnectionModel> PgSqlConnection(Action<Action<ParameterInfo2>, string> setParameter, Action<AdvancedOptionsModel, string> advancedOptions, IDataWizardService packageService, bool settingsAllowsStringsFromConfig, DbProviderFactory factory, IEnumerable<ParameterItem> parameters)
            {
                return new SqlConnection<PostgreSqlConnectionModel>(new DataSourceSelectionModel<PostgreSqlConnectionModel>(new PostgreSqlConnectionModel(setParameter, advancedOptions, factory, parameters), packageService, settingsAllowsStringsFromConfig), DataSourceDescriptor.PostgreSQL, parameters);
            }

            /// <summary>
            /// Same structure with the SQLite descriptor and the given provider factory.
            /// </summary>
            public static SqlConnection<SqliteConnectionViewModel> SqliteConnection(Action<Action<ParameterInfo2>, string> setParameter, Action<AdvancedOptionsModel, string> advancedOptions, IDataWizardService packageService, bool settingsAllowsStringsFromConfig, DbProviderFactory factory, IEnumerable<ParameterItem> parameters)
            {
                return new SqlConnection<SqliteConnectionViewModel>(new DataSourceSelectionModel<SqliteConnectionViewModel>(new SqliteConnectionViewModel(setParameter, advancedOptions, factory, parameters), packageService, settingsAllowsStringsFromConfig), DataSourceDescriptor.SQLite, parameters);
            }

            /// <summary>
            /// Final step for choosing generated data regions. Finish availability is re-evaluated
            /// when generation leaves InProgress and whenever an item updates; Next is never
            /// available.
            /// </summary>
            public sealed class AIDataRegionsSelector : StepBase<DataRegionsSelectorModel>, IFinalStep
            {
                private DataRegionsSelectorModel _viewModel;

                public AIDataRegionsSelector(DataRegionsSelectorModel viewModel) : base(viewModel)
                {
                    _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                    _viewModel.GenerationStatusChanged += GenerationStatusChanged;
                    _viewModel.DataRegionsSelectorViewModel.ItemUpdated += RaiseCanGoFinishChanged;
                }

                private void GenerationStatusChanged(DataRegionsSelector.GenerationStatus state)
                {
                    // Only moves out of InProgress re-evaluate Finish; entering InProgress does
                    // not.
                    if (state != DataRegionsSelector.GenerationStatus.InProgress)
                    {
                        RaiseCanGoFinishChanged();
                    }
                }

                public void CancelSelector()
                {
                    _viewModel.CancelGeneration();
                }

                /// <summary>
                /// Keeps selected items whose report item resolves to Table and casts them. A null
                /// Items list yields an empty sequence. The query is lazy, so selection is read
                /// when the result is enumerated, not when the method returns.
                /// </summary>
                public IEnumerable<PageReportModel.Table> GetSelectedTables()
                {
                    return _viewModel.DataRegionsSelectorViewModel.Items?
                        .Where(x => x.IsSelected && ReportItemTypeResolver.GetReportItemType(x.WizardModel.ReportItem) == DataRegionBuilderType.Table)
                        .Select(x => (PageReportModel.Table)x.WizardModel.ReportItem)
                        ?? Enumerable.Empty<PageReportModel.Table>();
                }

                /// <summary>
                /// Same lazy filter as GetSelectedTables, for items that resolve to Tablix.
                /// </summary>
                public IEnumerable<PageReportModel.Tablix> GetSelectedTablixes()
                {
                    return _viewModel.DataRegionsSelectorViewModel.Items?
                        .Where(x => x.IsSelected && ReportItemTypeResolver.GetReportItemType(x.WizardModel.ReportItem) == DataRegionBuilderType.Tablix)
                        .Select(x => (PageReportModel.Tablix)x.WizardModel.ReportItem)
                        ?? Enumerable.Empty<PageReportModel.Tablix>();
                }

                /// <summary>
                /// Same lazy filter, for items that resolve to Chart.
                /// </summary>
                public IEnumerable<Core.ReportItems.Chart.Definition.Chart> GetSelectedCharts()
                {
                    return _viewModel.DataRegionsSelectorViewModel.Items?
                        .Where(x => x.IsSelected && ReportItemTypeResolver.GetReportItemType(x.WizardModel.ReportItem) == DataRegionBuilderType.Chart)
                        .Select(x => (Core.ReportItems.Chart.Definition.Chart)x.WizardModel.ReportItem)
                        ?? Enumerable.Empty<Core.ReportItems.Chart.Definition.Chart>();
                }

                public override bool CanGoNext()
                {
                    return false;
                }

                /// <summary>
                /// In single-selection mode Finish is never available.
                /// </summary>
                public override bool CanFinish()
                {
                    return !ViewModel.DataRegionsSelectorViewModel.IsSingleSelectionMode;
                }

                /// <summary>
                /// At least one item must be selected. With CanFinish, finishing needs
                /// multi-selection mode and a non-empty selection.
                /// </summary>
                public override bool CanGoFinish()
                {
                    return ViewModel.DataRegionsSelectorViewModel.Items.Count(x => x.IsSelected) > 0;
                }
            }

            /// <summary>
            /// Field selection step whose settings carry each field's data type, unlike
            /// TableFields; it is not a skip-and-create step.
            /// </summary>
            public sealed class AISettings : StepBase<FieldSelectionModel>
            {
                private FieldSelectionModel _fieldsViewModel;

                public AISettings(FieldSelectionModel viewModel) : base(viewModel)
                {
                    _fieldsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }

                /// <summary>
                /// Rebuilt on every read. Selected fields become FieldSettings with name and
                /// DataType, null entries are skipped, and the result is tagged with the selected
                /// data set and data source names.
                /// </summary>
                public DataSetSettings FieldsSettingsModel
                {
                    get
                    {
                        var fields = new List<FieldSettings>();
                        foreach (var field in _fieldsViewModel.SelectedFields)
                        {
                            if (field == null)
                            {
                                continue;
                            }

                            fields.Add(new FieldSettings { SourceFieldName = field.Name, Type = field.DataType });
                        }

                        return new DataSetSettings
                        {
                            Fields = fields,
                            DataSetName = _fieldsViewModel.SelectedDatasetDescriptor.DataSetName,
                            DataSourceName = _fieldsViewModel.SelectedDatasetDescriptor.DataSourceName
                        };
                    }
                }

                /// <summary>
                /// Next needs at least one selected field.
                /// </summary>
                public override bool CanGoNext()
                {
                    return ViewModel.SelectedFields.Count > 0;
                }
            }

            /// <summary>
            /// Ranges step: Next is always enabled and Finish never is, so the count requirement is
            /// enforced in BeforeNext instead.
            /// </summary>
            public sealed class GaugeRanges : StepBase<GaugeRangesModel>, IBeforeNextStep
            {
                private GaugeRangesModel _viewModel;

                public GaugeRanges(GaugeRangesModel viewModel) : base(viewModel)
                {
                    _viewModel = viewModel;
                }

                public override bool CanFinish()
                {
                    return false;
                }

                public override bool CanGoNext()
                {
                    return true;
                }

                Task<StepResult> IBeforeNextStep.BeforeNext()
                {
                    // A null view model or a count of zero or less refuses with the range-count
                    // message. A count of 0 refuses; 1 passes.
                    if (_viewModel == null || _viewModel.CountValues <= 0)
                    {
                        return Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.ChartRangesTitle, DataBindingWizardResources.ChartRangesCountErrorHeader, DataBindingWizardResources.ChartRangesCountErrorBody));
                    }

                    return Task.FromResult(StepResult.CanInstance);
                }
            }

            /// <summary>
            /// Pass-through step: Next is always allowed and Finish never is.
            /// </summary>
            public sealed class ChartDataGroupings : StepBase<ChartDataViewModel>
            {
                public ChartDataGroupings(ChartDataViewModel viewModel) : base(viewModel)
                {
                }

                public override bool CanFinish()
                {
                    return false;
                }

                public override bool CanGoNext()
                {
                    return true;
                }
            }

            /// <summary>
            /// Next needs both a selected query and a plot type. As an ISkipAndCreateStep it also
            /// lets Skip and create appear when the manager's flag is set.
            /// </summary>
            public sealed class ChartQuery : StepBase<ChartDataModel>, ISkipAndCreateStep
            {
                public ChartQuery(ChartDataModel viewModel) : base(viewModel)
                {
                }

                public override bool CanGoNext()
                {
                    return ViewModel.SelectedQuery != null && ViewModel.SelectedPlotType.HasValue;
                }
            }

            /// <summary>
            /// Value selection step whose plot type is fixed at construction and only chooses which
            /// messages BeforeNext shows.
            /// </summary>
            public sealed class ChartValues<TViewModel> : StepBase<TViewModel>, IBeforeNextStep where TViewModel : FieldSelectionBase
            {
                private TViewModel _viewModel;
                private DvChartTemplateType _plotType;

                public ChartValues(TViewModel viewModel, DvChartTemplateType plotType) : base(viewModel)
                {
                    _plotType = plotType;
                    _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }

                public override bool CanFinish()
                {
                    return false;
                }

                public override bool CanGoNext()
                {
                    return true;
                }

                Task<StepResult> IBeforeNextStep.BeforeNext()
                {
                    // An empty selection refuses with pointer wording when the plot type is Gauge
                    // and with value wording otherwise.
                    if (_viewModel == null || _viewModel.CountSelectedValues <= 0)
                    {
                        var isGauge = _plotType == DvChartTemplateType.Gauge;
                        return Task.FromResult(StepResult.CannotInstance(
                            isGauge ? DataBindingWizardResources.ChartPointersTitle : DataBindingWizardResources.ChartValueTitle,
                            isGauge ? DataBindingWizardResources.ChartPointersCountErrorHeader : DataBindingWizardResources.ChartValueCountErrorHeader,
                            isGauge ? DataBindingWizardResources.ChartPointersCountErrorBody : DataBindingWizardResources.ChartValueCountErrorBody));
                    }

                    // Captions must also be unique. The first repeated caption is formatted into
                    // both the message and the details.
                    var notUniqueCaption = _viewModel.TryGetFirstNotUniqueValueCaption();
                    if (!string.IsNullOrEmpty(notUniqueCaption))
                    {
                        return Task.FromResult(StepResult.CannotInstance(CommonResources.ChartDataValuesVlalidationErrorTitle, string.Format(CommonResources.NameAlreadyExists, notUniqueCaption), string.Format(CommonResources.NameAlreadyExists, notUniqueCaption)));
                    }

                    return Task.FromResult(StepResult.CanInstance);
                }
            }

            /// <summary>
            /// Data-region type choice with a help link. Its view model is created here from the
            /// allowed types and the Next command passed in. As an IBackSkippingStep, Back landing
            /// on it jumps out to the step saved before the current view model was pushed.
            /// </summary>
            public sealed class AddDataRegion : StepBase<DataRegionSelectionModel>, IHelpLinkStep, IBackSkippingStep
            {
                public string HelpButtonLink => DataBindingWizardResources.AddDataRegionHelpButtonLink;

                /// <summary>
                /// Fields per data set, exposed for readers of the step; nothing in this class
                /// reads them.
                /// </summary>
                public Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> DataSetFields { get; }

                public DataRegionType SelectedDataRegion => ViewModel.DataRegionType;

                public AddDataRegion(Dictionary<DataSetFieldMapper.DataSetDescriptor, ISchemaField[]> dataSetFields, List<DataRegionType> allowedDataRegionTypes, IAsyncCommand nextCommand) : base(new DataRegionSelectionModel(allowedDataRegionTypes, nextCommand))
                {
                    DataSetFields = dataSetFields;
                }
            }

            /// <summary>
            /// Column settings step. Finish is never available, and BeforeNext requires at least
            /// one column and a non-blank header on each.
            /// </summary>
            public sealed class TableColumns : StepBase<ColumnGroupingsViewModel>, IBeforeNextStep
            {
                private ColumnGroupingsViewModel _tableColumnsViewModel;

                public TableColumns(ColumnGroupingsViewModel viewModel) : base(viewModel)
                {
                    _tableColumnsViewModel = viewModel;
                }

                public override bool CanFinish()
                {
                    return false;
                }

                /// <summary>
                /// Rebuilt on every read. Null columns are skipped, and alignment and format come
                /// from each column's own getter methods.
                /// </summary>
                public ColumnsModel TableColumnsSettings
                {
                    get
                    {
                        var columns = new List<ColumnSetting>();
                        foreach (var column in _tableColumnsViewModel.Groupings.Items)
                        {
                            if (column == null)
                            {
                                continue;
                            }

                            columns.Add(new ColumnSetting
                            {
                                IncludeSum = column.IncludeSum,
                                IncludeCount = column.IncludeCount,
                                IncludeMax = column.IncludeMax,
                                IncludeMin = column.IncludeMin,
                                IncludeAverage = column.IncludeAverage,
                                AlignmentType = column.GetAlignmentType(),
                                FormatType = column.GetFormatType(),
                                SortingItem = column.SortingValue,
                                HeaderText = column.HeaderText,
                                SourceFieldName = column.SourceFieldName,
                                SourceFieldType = column.SourceFieldType
                            });
                        }

                        return new ColumnsModel { Columns = columns };
                    }
                }

                /// <summary>
                /// await Task.FromResult yields the value at once. Columns are checked in order,
                /// and the first blank header is reported by its GroupName.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    if (_tableColumnsViewModel.Groupings.Items.Count <= 0)
                    {
                        return await Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.TableColumnsErrorTitle, DataBindingWizardResources.TableColumnsCountFieldHeader, DataBindingWizardResources.TableColumnsCountFieldsError));
                    }

                    foreach (var column in _tableColumnsViewModel.Groupings.Items)
                    {
                        if (string.IsNullOrWhiteSpace(column.HeaderText))
                        {
                            return await Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.TableColumnsErrorTitle, DataBindingWizardResources.TableColumnHeaderTextError, string.Format(DataBindingWizardResources.TableColumnsEmptyHeaderTextDetails, column.GroupName)));
                        }
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// Next needs at least one field. The settings carry only field names, unlike
            /// AISettings.
            /// </summary>
            public sealed class TableFields : StepBase<FieldSelectionModel>, ISkipAndCreateStep
            {
                private FieldSelectionModel _fieldsViewModel;

                public TableFields(FieldSelectionModel viewModel) : base(viewModel)
                {
                    _fieldsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }

                /// <summary>
                /// Rebuilt on every read from the selected fields, skipping nulls, with the
                /// selected data set and data source names.
                /// </summary>
                public DataSetSettings FieldsSettingsModel
                {
                    get
                    {
                        var fields = new List<FieldSettings>();
                        foreach (var field in _fieldsViewModel.SelectedFields)
                        {
                            if (field == null)
                            {
                                continue;
                            }

                            fields.Add(new FieldSettings { SourceFieldName = field.Name });
                        }

                        return new DataSetSettings
                        {
                            Fields = fields,
                            DataSetName = _fieldsViewModel.SelectedDatasetDescriptor.DataSetName,
                            DataSourceName = _fieldsViewModel.SelectedDatasetDescriptor.DataSourceName
                        };
                    }
                }

                public override bool CanGoNext()
                {
                    return ViewModel.SelectedFields.Count > 0;
                }
            }

            /// <summary>
            /// Row grouping step: Finish is never available, and the settings snapshot adds
            /// ViewModel.IsRowsLayout.
            /// </summary>
            public sealed class TableGrouping : StepBase<RowGroupingsViewModel>
            {
                private RowGroupingsViewModel _tableGroupingsViewModel;

                public TableGrouping(RowGroupingsViewModel viewModel) : base(viewModel)
                {
                    _tableGroupingsViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
                }

                public override bool CanFinish()
                {
                    return false;
                }

                /// <summary>
                /// Maps each non-null grouping's header, footer, repeat, sort, page-break and
                /// expand options.
                /// </summary>
                public TableGroupingsSettings TableGroupingsSettings
                {
                    get
                    {
                        var groupings = new List<TableGroupSettings>();
                        foreach (var grouping in _tableGroupingsViewModel.Groupings.Items)
                        {
                            if (grouping == null)
                            {
                                continue;
                            }

                            groupings.Add(new TableGroupSettings
                            {
                                SourceFieldName = grouping.SourceFieldName,
                                SourceFieldType = grouping.SourceFieldType,
                                IncludeGroupFooter = grouping.IncludeGroupFooter,
                                IncludeGroupHeader = grouping.IncludeGroupHeader,
                                RepeatGroupFooter = grouping.RepeatGroupFooter,
                                RepeatGroupHeader = grouping.RepeatGroupHeader,
                                SortingItem = grouping.SortingValue,
                                StartGroupOnNewPage = grouping.StartEachGroupOnNewPage,
                                ExpandCollapseGroup = grouping.IsExpandCollapse
                            });
                        }

                        return new TableGroupingsSettings { TableGroupings = groupings, IsRowsLayout = ViewModel.IsRowsLayout };
                    }
                }
            }

            /// <summary>
            /// Column grouping step. Next is allowed when row groups already exist or at least one
            /// column group is present, and list changes re-raise availability. Example:
            /// existRowGroups false with an empty list disables Next until a group is added.
            /// </summary>
            public sealed class TablixColumnGrouping : StepBase<TotalGroupingsViewModel>
            {
                private bool _existsRowGroups;

                public TablixColumnGrouping(TotalGroupingsViewModel viewModel, bool existRowGroups) : base(viewModel)
                {
                    _existsRowGroups = existRowGroups;
                    ViewModel.Groupings.Items.ListChanged += (s, e) => RaiseCanGoNextChanged();
                }

                public override bool CanGoNext()
                {
                    return _existsRowGroups || ViewModel.Groupings.Items.Count > 0;
                }

                /// <summary>
                /// Column groups map to RowGroupSettings, the same shape TablixRowGrouping
                /// produces, with null entries skipped.
                /// </summary>
                public GroupingsSettings TablixColumnGroupingsSettings
                {
                    get
                    {
                        var groupings = new List<RowGroupSettings>();
                        foreach (var grouping in ViewModel.Groupings.Items)
                        {
                            if (grouping == null)
                            {
                                continue;
                            }

                            groupings.Add(new RowGroupSettings
                            {
                                SourceFieldName = grouping.SourceFieldName,
                                SourceFieldType = grouping.SourceFieldType,
                                SortingItem = grouping.SortingValue,
                                ExpandCollapseGroup = grouping.IsExpandCollapse,
                                StartGroupOnNewPage = grouping.StartEachGroupOnNewPage,
                                DisplayTotalRowFirst = grouping.DisplayTotalRowFirst,
                                IncludeTotalRow = grouping.IncludeTotalRow
                            });
                        }

                        return new GroupingsSettings { Groupings = groupings };
                    }
                }
            }

            /// <summary>
            /// Field selection step mirroring TableFields, also offering Skip and create.
            /// </summary>
            public sealed class TablixFields : StepBase<FieldSelectionModel>, ISkipAndCreateStep
            {
                private FieldSelectionModel _fieldsViewModel;

                public TablixFields(FieldSelectionModel viewModel) : base(viewModel)
                {
                    _fieldsViewModel = viewModel;
                }

                public override bool CanGoNext()
                {
                    return ViewModel.SelectedFields.Count > 0;
                }

                public DataSetSettings FieldsSettingsModel
                {
                    get
                    {
                        var fields = new List<FieldSettings>();
                        foreach (var field in _fieldsViewModel.SelectedFields)
                        {
                            if (field == null)
                            {
                                continue;
                            }

                            fields.Add(new FieldSettings { SourceFieldName = field.Name });
                        }

                        return new DataSetSettings
                        {
                            Fields = fields,
                            DataSetName = _fieldsViewModel.SelectedDatasetDescriptor.DataSetName,
                            DataSourceName = _fieldsViewModel.SelectedDatasetDescriptor.DataSourceName
                        };
                    }
                }
            }

            /// <summary>
            /// Uses StepBase's defaults, so Next and Finish are always available. The settings add
            /// ViewModel.SteppedRowGroups.
            /// </summary>
            public sealed class TablixRowGrouping : StepBase<SteppedGroupingsViewModel>
            {
                private SteppedGroupingsViewModel _tablixRowGroupingsViewModel;

                public TablixRowGrouping(SteppedGroupingsViewModel viewModel) : base(viewModel)
                {
                    _tablixRowGroupingsViewModel = viewModel;
                }

                public RowGroupsSettings TablixRowGroupingsSettings
                {
                    get
                    {
                        var groupings = new List<RowGroupSettings>();
                        foreach (var grouping in _tablixRowGroupingsViewModel.Groupings.Items)
                        {
                            if (grouping == null)
                            {
                                continue;
                            }

                            groupings.Add(new RowGroupSettings
                            {
                                SourceFieldName = grouping.SourceFieldName,
                                SourceFieldType = grouping.SourceFieldType,
                                SortingItem = grouping.SortingValue,
                                StartGroupOnNewPage = grouping.StartEachGroupOnNewPage,
                                ExpandCollapseGroup = grouping.IsExpandCollapse,
                                DisplayTotalRowFirst = grouping.DisplayTotalRowFirst,
                                IncludeTotalRow = grouping.IncludeTotalRow
                            });
                        }

                        return new RowGroupsSettings { Groupings = groupings, SteppedRowGroups = ViewModel.SteppedRowGroups };
                    }
                }
            }

            /// <summary>
            /// Next needs at least one value, and list changes re-raise availability. Format,
            /// aggregate and display types come from each value's getters.
            /// </summary>
            public sealed class TablixValues : StepBase<GroupingsViewModel>
            {
                public TablixValues(GroupingsViewModel viewModel) : base(viewModel)
                {
                    ViewModel.Groupings.Items.ListChanged += (s, e) => RaiseCanGoNextChanged();
                }

                public override bool CanGoNext()
                {
                    return ViewModel.Groupings.Items.Count > 0;
                }

                public TablixSettingsModel TablixValuesSettingsModel
                {
                    get
                    {
                        var values = new List<TablixValueSettings>();
                        foreach (var value in ViewModel.Groupings.Items)
                        {
                            if (value == null)
                            {
                                continue;
                            }

                            values.Add(new TablixValueSettings
                            {
                                SourceFieldName = value.SourceFieldName,
                                FormatType = value.GetFormatType(),
                                AggregateType = value.GetAggregateType(),
                                DisplayType = value.GetDisplayType()
                            });
                        }

                        return new TablixSettingsModel { TablixValuesSettings = values };
                    }
                }
            }

            /// <summary>
            /// Class selection step. Its view model is built from the assembly path of the
            /// ObjectConnection step passed in, read once at construction.
            /// </summary>
            public sealed class ObjectDataSets : StepBase<ClassSelectionModel>, IFinishableStep, IBackSkippingStep
            {
                private ReportWizardReportType _selectedReportType;

                public ObjectDataSets(ObjectConnection prevStep, IObjectDataSourceProvider packageService, ReportWizardReportType selectedReportType) : base(new ClassSelectionModel(prevStep.ViewModel.AssemblyPath, packageService))
                {
                    _selectedReportType = selectedReportType;
                }

                private bool Validate()
                {
                    return ViewModel.SelectedClasses.Count > 0;
                }

                /// <summary>
                /// Finish needs at least one selected class.
                /// </summary>
                public override bool CanFinish()
                {
                    return Validate();
                }

                /// <summary>
                /// Next also requires the report type not to be ReportFromImage. ReportFromImage
                /// with one class selected enables Finish only.
                /// </summary>
                public override bool CanGoNext()
                {
                    return Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;
                }
            }

            /// <summary>
            /// Data-set editing for SQL sources. It also offers Finish, provides definitions
            /// through CreateModel, and is skipped over by Back.
            /// </summary>
            public sealed class SqlDataSets : StepBase<DataSetCollectionModel>, IBeforeNextStep, IFinishableStep, IBackSkippingStep, IModelProvider
            {
                private ReportWizardReportType _selectedReportType;
                public readonly DataSources DataSource;

                public SqlDataSets(IValidator validator, string connectionString, string providerName, DataSources dataSource, Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, ReportWizardReportType selectedReportType)
                    : base(new DataSetCollectionModel(validator, selectParameterFn, providerName, (PageReportModel.Query q) =>
                    {
                        // Rewrites the Query it receives in place with parameters substituted. It
                        // also substitutes into the captured connection string, casting to an
                        // expression and back, and returns both with the provider for validation.
                        q.CommandText = ParameterSubstitutor.SubstituteParameters(q.CommandText, parameters, true);
                        return new QueryValidationSettings((string)ParameterSubstitutor.SubstituteParameters((expInfo)connectionString, parameters, true), providerName, q);
                    }))
                {
                    _selectedReportType = selectedReportType;
                    this.DataSource = dataSource;
                    // Adding or removing data sets re-evaluates Next.
                    ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
                }

                /// <summary>
                /// At least one data set needs a non-empty query; the rest may be empty.
                /// </summary>
                private bool Validate()
                {
                    return ViewModel.DataSets.Items.Any(d => !string.IsNullOrEmpty(d.Query));
                }

                public override bool CanGoNext()
                {
                    return Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;
                }

                public override bool CanFinish()
                {
                    return Validate();
                }

                /// <summary>
                /// Validates data sets one after another and stops at the first one not validated
                /// with a silent refusal; later data sets are not validated in that run.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    foreach (var dataSet in ViewModel.DataSets.Items)
                    {
                        await dataSet.ValidateAsync();
                        if (!dataSet.IsValidated)
                        {
                            return StepResult.CannotSilentlyInstance;
                        }
                    }

                    return StepResult.CanInstance;
                }

                /// <summary>
                /// One definition per data set, including those without a query. IsTextType selects
                /// Text, otherwise StoredProcedure.
                /// </summary>
                public DataSetDefinition[] CreateModel()
                {
                    return ViewModel.DataSets.Items.Select(x => new DataSetDefinition
                    {
                        DataSetName = x.DataSetName,
                        CommandText = x.Query,
                        QueryParameters = x.QueryParameters,
                        CommandType = x.IsTextType ? PageReportModel.QueryCommandType.Text : PageReportModel.QueryCommandType.StoredProcedure
                    }).ToArray();
                }
            }

            /// <summary>
            /// Connection step shared by the SQL providers; the WizardSteps factories above call
            /// its internal constructor.
            /// </summary>
            public sealed class SqlConnection<TConnectionType> : StepBase<DataSourceSelectionModel<TConnectionType>>, ISettingsProvider, ISqlConnection where TConnectionType : ConnectionSourceModel
            {
                private DataSourceDescriptor _dataSource;
                private IDisposable _sqllistener;
                private IEnumerable<ParameterItem> _parameters;

                internal SqlConnection(DataSourceSelectionModel<TConnectionType> viewModel, DataSourceDescriptor dataSources, IEnumerable<ParameterItem> parameters) : base(viewModel)
                {
                    // Parameters are required because Settings substitutes into the connection
                    // string on every read.
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _dataSource = dataSources;
                    // The handle is kept in a field; any property change of the connection model
                    // re-raises CanGoNextChanged.
                    _sqllistener = DsViewModel.Listen(_ => RaiseCanGoNextChanged());
                }

                /// <summary>
                /// For a config connection, the string is looked up by name and is null when no
                /// entry matches. Otherwise the typed string is parameter-substituted.
                /// </summary>
                public TestConnectionSettings Settings
                {
                    get
                    {
                        if (FromConfig)
                        {
                            return new TestConnectionSettings(ConnectionStringFromConfig, _dataSource);
                        }

                        return new TestConnectionSettings((string)ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.DataSourceViewModel.ConnectionString, _parameters, true), _dataSource);
                    }
                }

                public bool FromConfig => ViewModel.IsConnectionStringFromConfig;

                public string ConnectionStringName => ViewModel.ConnectionName;

                /// <summary>
                /// Takes the first entry whose Name equals ConnectionStringName exactly.
                /// </summary>
                public string ConnectionStringFromConfig => ViewModel.ConnectionStrings.FirstOrDefault(x => x.Name == ConnectionStringName)?.ConnectionString;

                public ConnectionSourceModel DsViewModel => (ConnectionSourceModel)ViewModel.DataSourceViewModel;

                /// <summary>
                /// Reads as (!FromConfig &amp;&amp; DsViewModel.CanGoNext) || (FromConfig
                /// &amp;&amp; name not blank). A typed connection defers to the connection model; a
                /// config connection only needs a chosen name.
                /// </summary>
                public override bool CanGoNext()
                {
                    return !FromConfig && DsViewModel.CanGoNext || FromConfig && !string.IsNullOrWhiteSpace(ConnectionStringName);
                }
            }

            /// <summary>
            /// CSV file connection step; CsvDataSets reads its ConnectionString, Fixed flag and
            /// builder when that step is built.
            /// </summary>
            public sealed class CsvConnection : StepBase<CsvSettingsModel>, IBeforeNextStep
            {
                private IEnumerable<ParameterItem> _parameters;
                private IValidator _validator;
                private IDataWizardService _services;

                public CsvConnection(Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, IValidator validator, IDataWizardService services) : base(new CsvSettingsModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                    _services = services ?? throw new ArgumentNullException(nameof(services));
                }

                /// <summary>
                /// Both properties substitute parameters on every read, so they follow the current
                /// parameter values.
                /// </summary>
                internal expInfo Uri => ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.Uri, _parameters, true);

                internal expInfo ConnectionString => ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.ConnectionString, _parameters, true);

                /// <summary>
                /// The path must be non-empty and a valid expression and the start row valid. A
                /// column delimiter is required only when the file is not Fixed.
                /// </summary>
                private bool Validate()
                {
                    var isValid = !ExpressionExtensions.IsNullOrEmpty(Uri) && ExpressionExtensions.IsValid(Uri) && ViewModel.IsValidStartRowValue(ViewModel.DataStartsRow);
                    if (!ViewModel.Fixed)
                    {
                        isValid = isValid && !string.IsNullOrEmpty(ViewModel.ColumnDelimiter);
                    }

                    return isValid;
                }

                public override bool CanGoNext()
                {
                    return Validate();
                }

                /// <summary>
                /// Checks in order: non-empty path, existing resource, then a test connection with
                /// the CSV provider. A null test result counts as success, and any exception
                /// becomes a refusal carrying its message.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    if (ExpressionExtensions.IsNullOrEmpty(Uri))
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.CSVFilePathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource((string)Uri))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.CSVFileNotFound);
                        }

                        var result = await _services.TestConnectionAsync(DataSourceDescriptor.CSV.Provider, (string)ConnectionString);
                        if (result != null && !result.IsSuccess)
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, result.ErrorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle, DataBindingWizardResources.ConnectionError, ex.Message);
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// CSV column setup. The view model is built from the previous step's substituted
            /// connection string and its Fixed or Delimited choice, and the data set name is
            /// derived from the file in the view model's builder.
            /// </summary>
            public sealed class CsvDataSets : StepBase<CsvDataSetModel>, IBeforeNextStep, IFinishableStep, IBackSkippingStep, IModelProvider
            {
                private readonly CsvConnectionString _csvConnectionBuilderFromPreviousStep;
                private ReportWizardReportType _selectedReportType;

                public CsvDataSets(IValidator validator, CsvConnection step, IDataWizardService services, IAlertManager alertManager, ReportWizardReportType selectedReportType)
                    : base(new CsvDataSetModel(services, new CsvConnectionString((string)step.ConnectionString), step.ViewModel.Fixed ? CsvDataType.Fixed : CsvDataType.Delimited, alertManager, validator))
                {
                    _selectedReportType = selectedReportType;
                    _csvConnectionBuilderFromPreviousStep = step.ViewModel.Builder;
                    ViewModel.DataSetName = DataSetUtils.GetCsvDataSetNameFromFile(ViewModel.Builder);
                }

                /// <summary>
                /// When the previous step supplied a builder, this copies the columns edited here
                /// onto that builder and serializes it, writing into the previous step's builder on
                /// each read. Otherwise this view model's own builder is serialized.
                /// </summary>
                internal expInfo ConnectionString
                {
                    get
                    {
                        if (_csvConnectionBuilderFromPreviousStep == null)
                        {
                            return (expInfo)ViewModel.Builder.ToString();
                        }

                        _csvConnectionBuilderFromPreviousStep.Columns = ViewModel.Builder.Columns;
                        return (expInfo)_csvConnectionBuilderFromPreviousStep.ToString();
                    }
                }

                /// <summary>
                /// Only Next depends on the report type; CanFinish keeps StepBase's default of
                /// true.
                /// </summary>
                public override bool CanGoNext()
                {
                    return _selectedReportType != ReportWizardReportType.ReportFromImage;
                }

                /// <summary>
                /// Invalid column types refuse with a message whose %ERROR% placeholder is replaced
                /// by the type-error text. Any other view-model error refuses silently.
                /// </summary>
                public Task<StepResult> BeforeNext()
                {
                    if (ViewModel.GetInvalidColumnNames().Count() > 0)
                    {
                        var details = DataBindingWizardResources.CSVInvalidColumnTypes.Replace("%ERROR%", DataBindingWizardResources.CsvTypeErrorText);
                        return Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.CSVDataSetErrorTitle, DataBindingWizardResources.CSVDataSetError, details));
                    }

                    return Task.FromResult(ViewModel.HasNoError() ? StepResult.CanInstance : StepResult.CannotSilentlyInstance);
                }

                /// <summary>
                /// Only the name is filled; no command text is set for the CSV data set here.
                /// </summary>
                public DataSetDefinition[] CreateModel()
                {
                    return new[] { new DataSetDefinition { DataSetName = ViewModel.DataSetName } };
                }
            }

            /// <summary>
            /// Raw connection string step. Its settings use the string as typed, without parameter
            /// substitution, and always carry the SQLite descriptor.
            /// </summary>
            public sealed class CustomConnection : StepBase<ConnectionStringViewModel>, ISettingsProvider
            {
                public CustomConnection() : base(new ConnectionStringViewModel())
                {
                }

                public TestConnectionSettings Settings => new TestConnectionSettings(ViewModel.ConnectionString, DataSourceDescriptor.SQLite);
            }

            public sealed class ExcelConnection : StepBase<DbPathModel>, IBeforeNextStep
            {
                private IEnumerable<ParameterItem> _parameters;
                private readonly IDataWizardService _service;
                private readonly IValidator _validator;
                public DataSchema Schema;

                public ExcelConnection(Action<Action<ParameterInfo2>, string> selectParameterFn, DbProviderFactory dbFactory, IEnumerable<ParameterItem> parameters, IValidator validator, IDataWizardService service) : base(new DbPathModel(selectParameterFn, dbFactory))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _service = service ?? throw new ArgumentNullException(nameof(service));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                }

                /// <summary>
                /// Builds a temporary EXCEL data source from the substituted connection string and
                /// asks the service for its schema with default credentials. Schema is overwritten
                /// with what the service returns, and the result is true when that is non-null.
                /// </summary>
                public async Task<bool> LoadSchema()
                {
                    var dataSource = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new PageReportModel.ConnectionProperties
                        {
                            DataProvider = "EXCEL",
                            ConnectString = ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.ConnectionString, _parameters, true)
                        }
                    };
                    Schema = await _service.GetSchemaAsync(dataSource, default(DataSourceCredentials), _parameters);
                    return Schema != null;
                }

                internal expInfo Path => ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.Path, _parameters, true);

                private bool Validate()
                {
                    return !ExpressionExtensions.IsNullOrEmpty(Path) && ExpressionExtensions.IsValid(Path);
                }

                public override bool CanGoNext()
                {
                    return Validate();
                }

                /// <summary>
                /// An empty path, a missing file and a missing schema each give their own refusal.
                /// Exceptions from validation or loading become a refusal carrying their message.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    if (ExpressionExtensions.IsNullOrEmpty(Path))
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_ExcelPathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource((string)Path))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.ExcelFileNotFound);
                        }

                        if (!await LoadSchema())
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheExcelSchema);
                        }
                    }
                    catch (Exception ex)
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle, DataBindingWizardResources.ConnectionError, ex.Message);
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// Data-set list over a loaded Excel schema. The constructor executes the add command
            /// once, so the step opens with one data set; the cast throws for another command type,
            /// and ?. only guards against null.
            /// </summary>
            public sealed class ExcelDataSets : StepBase<ExcelDataSetsModel>, IBeforeNextStep, IFinishableStep, IBackSkippingStep, IModelProvider
            {
                private ReportWizardReportType _selectedReportType;

                public ExcelDataSets(IValidator validator, DataSchema schema, ReportWizardReportType selectedReportType) : base(new ExcelDataSetsModel(schema, validator))
                {
                    _selectedReportType = selectedReportType;
                    ((DelegateCommand<object>)ViewModel.DataSets.AddCommand)?.Execute(null);
                    ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
                }

                /// <summary>
                /// As in SqlDataSets, one data set with a non-empty query is enough for Next and
                /// Finish.
                /// </summary>
                private bool Validate()
                {
                    return ViewModel.DataSets.Items.Any(d => !string.IsNullOrEmpty(d.Query));
                }

                public override bool CanGoNext()
                {
                    return Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;
                }

                public override bool CanFinish()
                {
                    return Validate();
                }

                /// <summary>
                /// Validation runs synchronously here; the first invalid data set stops the loop
                /// with a silent refusal.
                /// </summary>
                public Task<StepResult> BeforeNext()
                {
                    foreach (var dataSet in ViewModel.DataSets.Items)
                    {
                        dataSet.ValidateViewModel();
                        if (!dataSet.IsValidated)
                        {
                            return Task.FromResult(StepResult.CannotSilentlyInstance);
                        }
                    }

                    return Task.FromResult(StepResult.CanInstance);
                }

                /// <summary>
                /// Each definition carries the name and query only.
                /// </summary>
                public DataSetDefinition[] CreateModel()
                {
                    return ViewModel.DataSets.Items.Select(x => new DataSetDefinition { DataSetName = x.DataSetName, CommandText = x.Query }).ToArray();
                }
            }

            /// <summary>
            /// JSON file connection: BeforeNext checks the path, the file, a test connection and
            /// the schema load, in that order.
            /// </summary>
            public sealed class JsonConnection : StepBase<JsonFilePathModel>, IBeforeNextStep
            {
                private IEnumerable<ParameterItem> _parameters;
                private readonly IDataWizardService _service;
                private IValidator _validator;
                public DataSchema2 Schema;

                public JsonConnection(Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, IValidator validator, IDataWizardService service) : base(new JsonFilePathModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _service = service ?? throw new ArgumentNullException(nameof(service));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                }

                /// <summary>
                /// Uses the service passed as an argument. "$" is the JSONPath root, so the schema
                /// covers the whole document. ConnectString is already parameter-substituted by the
                /// ConnectionString property.
                /// </summary>
                public async Task<bool> LoadSchema(IDataWizardService service)
                {
                    var dataSource = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new PageReportModel.ConnectionProperties
                        {
                            DataProvider = "JSON",
                            ConnectString = ConnectionString
                        }
                    };
                    Schema = await service.GetSchemaAsync(dataSource, new PageReportModel.Query { CommandText = (expInfo)"$" }, default(DataSourceCredentials), _parameters);
                    return Schema != null;
                }

                internal expInfo Path => ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.Path, _parameters, true);

                internal expInfo ConnectionString => ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.ConnectionString, _parameters, true);

                /// <summary>
                /// Only the path expression is checked here; file existence waits for BeforeNext.
                /// </summary>
                public override bool CanGoNext()
                {
                    return !ExpressionExtensions.IsNullOrEmpty(Path) && ExpressionExtensions.IsValid(Path);
                }

                public async Task<StepResult> BeforeNext()
                {
                    if (ExpressionExtensions.IsNullOrEmpty(Path))
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_JsonPathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource((string)Path))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_JsonFileNotFound);
                        }

                        var result = await _service.TestConnectionAsync(DataSourceDescriptor.Json.Provider, (string)ConnectionString);
                        if (result != null && !result.IsSuccess)
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, result.ErrorMessage);
                        }

                        if (!await LoadSchema(_service))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheSchema);
                        }
                    }
                    catch (Exception ex)
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle, DataBindingWizardResources.ConnectionError, ex.Message);
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// Query-based data sets over a JSON schema. The constructor starts with one data set,
            /// wires Next re-evaluation, and loads the schema into the query editor.
            /// </summary>
            public sealed class JsonDataSets : StepBase<QueryDataSetsModel>, IBeforeNextStep, IFinishableStep, IBackSkippingStep, IModelProvider
            {
                private ReportWizardReportType _selectedReportType;

                public JsonDataSets(IValidator validator, string jsonConnectionstringFromModel, string dataProvider, DataSchema2 schema, Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, ReportWizardReportType selectedReportType)
                    : base(new QueryDataSetsModel(validator, selectParameterFn, (PageReportModel.Query q) =>
                    {
                        // Rewrites the query text in place, substitutes into the captured
                        // connection string, and pairs both with the provider name for validation.
                        q.CommandText = ParameterSubstitutor.SubstituteParameters(q.CommandText, parameters, true);
                        return new QueryValidationSettings((string)ParameterSubstitutor.SubstituteParameters((expInfo)jsonConnectionstringFromModel, parameters, true), dataProvider, q);
                    }))
                {
                    _selectedReportType = selectedReportType;
                    ((DelegateCommand<object>)ViewModel.DataSets.AddCommand)?.Execute(null);
                    ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
                    ViewModel.QueryEditor.LoadSchema(schema);
                }

                private bool Validate()
                {
                    return ViewModel.DataSets.Items.Any(d => !string.IsNullOrEmpty(d.Query));
                }

                public override bool CanGoNext()
                {
                    return Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;
                }

                public override bool CanFinish()
                {
                    return Validate();
                }

                /// <summary>
                /// Same sequential async validation as SqlDataSets, stopping silently at the first
                /// failure.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    foreach (var dataSet in ViewModel.DataSets.Items)
                    {
                        await dataSet.ValidateAsync();
                        if (!dataSet.IsValidated)
                        {
                            return StepResult.CannotSilentlyInstance;
                        }
                    }

                    return StepResult.CanInstance;
                }

                /// <summary>
                /// One definition with name and query per data set, empty ones included.
                /// </summary>
                public DataSetDefinition[] CreateModel()
                {
                    var dataSets = new List<DataSetDefinition>();
                    foreach (var dataSet in ViewModel.DataSets.Items)
                    {
                        dataSets.Add(new DataSetDefinition { DataSetName = dataSet.DataSetName, CommandText = dataSet.Query });
                    }

                    return dataSets.ToArray();
                }
            }

            /// <summary>
            /// Next needs an assembly path; ObjectDataSets reads that path when it is built.
            /// </summary>
            public sealed class ObjectConnection : StepBase<AssemblySelectionModel>
            {
                public ObjectConnection(IObjectDataSourceProvider dataSourceProvider) : base(new AssemblySelectionModel(dataSourceProvider))
                {
                }

                public override bool CanGoNext()
                {
                    return !string.IsNullOrEmpty(ViewModel.AssemblyPath);
                }
            }

            /// <summary>
            /// Next needs a selected data source.
            /// </summary>
            public sealed class DataSource : StepBase<DataSourceSelectionModel2>
            {
                public DataSource(DataSourceSelectionModel2 viewModel) : base(viewModel)
                {
                }

                public override bool CanGoNext()
                {
                    return ViewModel.SelectedDataSource != null;
                }
            }

            /// <summary>
            /// Web API connection step. Its test settings carry the JsonAPI descriptor and the
            /// substituted connection string.
            /// </summary>
            public sealed class WebApiConnection : StepBase<WebApiDataSourceModel>, ISettingsProvider, IBeforeNextStep
            {
                private IEnumerable<ParameterItem> _parameters;
                private IDataWizardService _services;
                public DataSchema2 Schema;

                public WebApiConnection(Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, IDataWizardService services) : base(new WebApiDataSourceModel(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _services = services ?? throw new ArgumentNullException(nameof(services));
                }

                public TestConnectionSettings Settings => new TestConnectionSettings((string)ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.ConnectionString, _parameters, true), DataSourceDescriptor.JsonAPI);

                internal expInfo Url => ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.Url, _parameters, true);

                /// <summary>
                /// True when at least one header is configured; a null collection counts as none.
                /// </summary>
                internal bool HasHeaders => ViewModel.HttpHeaders != null && ViewModel.HttpHeaders.Count > 0;

                public override bool CanGoNext()
                {
                    return !ExpressionExtensions.IsNullOrEmpty(Url) && ExpressionExtensions.IsValid(Url);
                }

                /// <summary>
                /// Synchronous schema read through the service's SchemaProvider with the root query
                /// "$". A DataSourceException is caught, so the outcome is read from Schema rather
                /// than thrown.
                /// </summary>
                private bool LoadSchema()
                {
                    var dataSource = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new PageReportModel.ConnectionProperties
                        {
                            DataProvider = "JSON",
                            ConnectString = ParameterSubstitutor.SubstituteParameters((expInfo)ViewModel.ConnectionString, _parameters, true)
                        }
                    };

                    try
                    {
                        Schema = _services.SchemaProvider.GetSchema(dataSource, new PageReportModel.Query { CommandText = (expInfo)"$" }, default(DataSourceCredentials));
                    }
                    catch (DataSourceException)
                    {
                    }

                    return Schema != null;
                }

                /// <summary>
                /// LoadSchema runs through Task.Run, so the blocking request happens on a
                /// thread-pool thread while the caller awaits. Other exceptions surface from the
                /// await and become a refusal with their message. Unlike the file steps, there is
                /// no resource check or separate test connection.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    if (ExpressionExtensions.IsNullOrEmpty(Url))
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_UrlIsEmpty);
                    }

                    try
                    {
                        if (!await Task.Run(() => LoadSchema()))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheSchema);
                        }
                    }
                    catch (Exception ex)
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle, DataBindingWizardResources.ConnectionError, ex.Message);
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// XML connection with an optional XSLT. Every expression is parameter-substituted on
            /// each read through EvaluateExpression.
            /// </summary>
            public sealed class XmlConnection : StepBase<XmlConnectionViewModel2>, IBeforeNextStep
            {
                private readonly IEnumerable<ParameterItem> _parameters;
                private readonly IDataWizardService _services;
                private readonly IValidator _validator;

                public XmlConnection(Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, IValidator validator, IDataWizardService service) : base(new XmlConnectionViewModel2(selectParameterFn))
                {
                    _parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
                    _validator = validator ?? throw new ArgumentNullException(nameof(validator));
                    _services = service;
                }

                public async Task<DataSchema> LoadSchema()
                {
                    var dataSource = new PageReportModel.DataSource
                    {
                        ConnectionProperties = new PageReportModel.ConnectionProperties
                        {
                            DataProvider = "XML",
                            ConnectString = ConnectionString
                        }
                    };
                    Schema = await _services.GetSchemaAsync(dataSource, default(DataSourceCredentials), _parameters);
                    return Schema;
                }

                private expInfo EvaluateExpression(string expression)
                {
                    return ParameterSubstitutor.SubstituteParameters((expInfo)expression, _parameters, true);
                }

                internal expInfo ConnectionString => EvaluateExpression(ViewModel.ConnectionString);

                internal expInfo Uri => EvaluateExpression(ViewModel.Uri);

                internal expInfo XsltUri => EvaluateExpression(ViewModel.XsltUri);

                public DataSchema Schema { get; private set; }

                /// <summary>
                /// The data URI must be non-empty and valid. An XSLT URI is optional but must be
                /// valid when present. A valid Uri with an empty XsltUri passes; a valid Uri with
                /// an invalid XsltUri fails.
                /// </summary>
                public override bool CanGoNext()
                {
                    var isValid = !ExpressionExtensions.IsNullOrEmpty(Uri) && ExpressionExtensions.IsValid(Uri);
                    if (!ExpressionExtensions.IsNullOrEmpty(XsltUri))
                    {
                        isValid = isValid && !ExpressionExtensions.IsNullOrEmpty(XsltUri) && ExpressionExtensions.IsValid(XsltUri);
                    }

                    return isValid;
                }

                /// <summary>
                /// Checks in order: non-empty data URI, data file exists, XSLT file exists if
                /// given, test connection with the XML provider (a null result counts as success),
                /// then the schema load. Any exception becomes a refusal with its message.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    if (ExpressionExtensions.IsNullOrEmpty(Uri))
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_XmlPathIsEmpty);
                    }

                    try
                    {
                        if (!_validator.ValidateResource((string)Uri))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.XmlFileNotFound);
                        }

                        if (!ExpressionExtensions.IsNullOrEmpty(XsltUri) && !_validator.ValidateResource((string)XsltUri))
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.XsltFileNotFound);
                        }

                        var result = await _services.TestConnectionAsync(DataSourceDescriptor.XML.Provider, (string)ConnectionString);
                        if (result != null && !result.IsSuccess)
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, result.ErrorMessage);
                        }

                        if (await LoadSchema() == null)
                        {
                            return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, DataBindingWizardResources.Error_CantGetTheXmlSchema);
                        }
                    }
                    catch (Exception ex)
                    {
                        return StepResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle, DataBindingWizardResources.ConnectionError, ex.Message);
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// Query data sets over an XML schema. The schema is loaded into the query editor
            /// before the first data set is added, and the definitions include query parameters.
            /// </summary>
            public sealed class XmlDataSets : StepBase<QueryDataSetsModel>, IBeforeNextStep, IFinishableStep, IBackSkippingStep, IModelProvider
            {
                private ReportWizardReportType _selectedReportType;

                public XmlDataSets(IValidator validator, string providerName, DataSchema schema, Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterItem> parameters, string connectionStringFromModel, ReportWizardReportType selectedReportType)
                    : base(new QueryDataSetsModel(validator, selectParameterFn, (PageReportModel.Query q) =>
                    {
                        // Substitutes the captured connection string first, then rewrites the
                        // query text in place.
                        var connectionString = ParameterSubstitutor.SubstituteParameters((expInfo)connectionStringFromModel, parameters, true);
                        q.CommandText = ParameterSubstitutor.SubstituteParameters(q.CommandText, parameters, true);
                        return new QueryValidationSettings((string)connectionString, providerName, q);
                    }))
                {
                    _selectedReportType = selectedReportType;
                    ViewModel.QueryEditor.LoadSchema(schema);
                    ((DelegateCommand<object>)ViewModel.DataSets.AddCommand)?.Execute(null);
                    ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
                }

                private bool Validate()
                {
                    return ViewModel.DataSets.Items.Any(d => !string.IsNullOrEmpty(d.Query));
                }

                public override bool CanGoNext()
                {
                    return Validate() && _selectedReportType != ReportWizardReportType.ReportFromImage;
                }

                public override bool CanFinish()
                {
                    return Validate();
                }

                public async Task<StepResult> BeforeNext()
                {
                    foreach (var dataSet in ViewModel.DataSets.Items)
                    {
                        await dataSet.ValidateAsync();
                        if (!dataSet.IsValidated)
                        {
                            return StepResult.CannotSilentlyInstance;
                        }
                    }

                    return StepResult.CanInstance;
                }

                public DataSetDefinition[] CreateModel()
                {
                    return ViewModel.DataSets.Items.Select(x => new DataSetDefinition
                    {
                        DataSetName = x.DataSetName,
                        CommandText = x.Query,
                        QueryParameters = x.QueryParameters
                    }).ToArray();
                }
            }

            /// <summary>
            /// Page layout step. Paper must be 2 to 160 inches wide and 2 to 1000 inches high,
            /// bounds inclusive. CanFinish applies these bounds silently; BeforeNext reports them
            /// with messages.
            /// </summary>
            public sealed class PageSettingsStep : StepBase<ReportSettingsModel>, IFinishableStep, IBeforeNextStep
            {
                private ReportSettingsModel viewModel;
                private const float minHeight = 2f;
                private const float maxHeight = 1000f;
                private const float minWidth = 2f;
                private const float maxWidth = 160f;

                public PageSettingsStep(ReportSettingsModel viewModel) : base(viewModel)
                {
                    this.viewModel = viewModel;
                }

                /// <summary>
                /// A new snapshot on every read; BeforeNext reads it for width and again for
                /// height.
                /// </summary>
                internal PageLayoutSettings PageSettings => new PageLayoutSettings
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
                /// Example: 8.5 by 11 inches passes. A width of 1.5 or 170 inches fails, as does
                /// any dimension not marked valid.
                /// </summary>
                public override bool CanFinish()
                {
                    var paperSize = viewModel.PaperSize;
                    var width = paperSize.Width.ToInches();
                    var height = paperSize.Height.ToInches();
                    return paperSize.Width.IsValid && paperSize.Height.IsValid &&
                           width >= minWidth && width <= maxWidth && height >= minHeight && height <= maxHeight;
                }

                /// <summary>
                /// Width is checked before height, so a page wrong in both reports only the width
                /// error. The bounds are formatted into the message.
                /// </summary>
                public async Task<StepResult> BeforeNext()
                {
                    var width = PageSettings.PaperSize.Width.ToInches();
                    if (!PageSettings.PaperSize.Width.IsValid || width < minWidth || width > maxWidth)
                    {
                        return await Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.PageSettingsErrorTitle, DataBindingWizardResources.PageSettingsPageSizeError, string.Format(DataBindingWizardResources.PageSettingsIncorrectWidthError, minWidth, maxWidth)));
                    }

                    var height = PageSettings.PaperSize.Height.ToInches();
                    if (!PageSettings.PaperSize.Height.IsValid || height < minHeight || height > maxHeight)
                    {
                        return await Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.PageSettingsErrorTitle, DataBindingWizardResources.PageSettingsPageSizeError, string.Format(DataBindingWizardResources.PageSettingsIncorrectHeightError, minHeight, maxHeight)));
                    }

                    return StepResult.CanInstance;
                }
            }

            /// <summary>
            /// Last step of the style path: Next is never enabled, and Finish keeps StepBase's
            /// true.
            /// </summary>
            public sealed class ReportColors : StepBase<StylePreviewViewModel>, IFinalStep
            {
                public ReportColors(StylePreviewViewModel viewModel) : base(viewModel)
                {
                }

                public override bool CanGoNext()
                {
                    return false;
                }
            }

            /// <summary>
            /// Builds a report from an image. Nothing is enabled without an image path or while
            /// recognition is InProgress. Finish also needs the paper size within
            /// PageSettingsStep's bounds. BeforeNext runs recognition and keeps the OCR result for
            /// later reading.
            /// </summary>
            public sealed class ReportFromImage : StepBase<ReportFromImageViewModel>, IFinishableStep, IBeforeNextStep
            {
                private const float MinHeight = 2f;
                private const float MaxHeight = 1000f;
                private const float MinWidth = 2f;
                private const float MaxWidth = 160f;

                private readonly WizardViewModelManager _wizardManager;

                private bool _isCancelRequested;

                public ReportFromImage(ReportFromImageViewModel viewModel, WizardViewModelManager wizardManager) : base(viewModel)
                {
                    _wizardManager = wizardManager;
                    SubscribeToEvents();
                }

                /// <summary>
                /// The busy handler copies each requested value into SuppessBusyState, so becoming
                /// busy is suppressed and becoming idle goes through. Recognition status changes
                /// re-evaluate both Next and Finish.
                /// </summary>
                private void SubscribeToEvents() 
                {
                    _wizardManager.BeforeBusyStateChanged += executionCommandState =>
                     {
                         _wizardManager.SuppessBusyState = executionCommandState;
                     };

                    ViewModel.ReportFromImageRecognizer.RecognitionStatusChanged += recognitionStatus =>
                    {
                        RaiseCanGoFinishChanged();
                        RaiseCanGoNextChanged();
                    };
                }

                public ReportImageOcrResult ReportImageOcrResult { get; private set; }

                /// <summary>
                /// The flag is set after asking the recognizer to stop, so a BeforeNext still
                /// awaiting recognition sees it when recognition returns.
                /// </summary>
                public void CancelRecognizer()
                {
                    ViewModel.ReportFromImageRecognizer.CancelRecognition();
                    _isCancelRequested = true;
                }

                public override bool CanGoFinish()
                {
                    return !string.IsNullOrWhiteSpace(ViewModel.ImagePath) && ViewModel.ReportFromImageRecognizer.CurrentRecognitionStatus != RecognitionStatus.InProgress;
                }

                public override bool CanGoNext()
                {
                    return !string.IsNullOrWhiteSpace(ViewModel.ImagePath) && ViewModel.ReportFromImageRecognizer.CurrentRecognitionStatus != RecognitionStatus.InProgress;
                }

                /// <summary>
                /// Reuses CanGoNext, then applies the page-size bounds. An image chosen, idle
                /// recognition and 8.5 by 11 inches give true.
                /// </summary>
                public override bool CanFinish()
                {
                    if (!CanGoNext())
                    {
                        return false;
                    }

                    var paperSize = ViewModel.PaperSize;
                    var width = paperSize.Width.ToInches();
                    var height = paperSize.Height.ToInches();
                    return paperSize.Width.IsValid && paperSize.Height.IsValid &&
                           width >= MinWidth && width <= MaxWidth && height >= MinHeight && height <= MaxHeight;
                }

                public async Task<StepResult> BeforeNext()
                {
                    // Reset at the start, so a cancel from an earlier run does not affect this
                    // one.
                    _isCancelRequested = false;
                    
                    var width = ViewModel.PaperSize.Width.ToInches();
                    if (!ViewModel.PaperSize.Width.IsValid || width < MinWidth || width > MaxWidth)
                    {
                        return await Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.ReportFromImageErrorTitle, DataBindingWizardResources.PageSettingsPageSizeError, string.Format(DataBindingWizardResources.PageSettingsIncorrectWidthError, MinWidth, MaxWidth)));
                    }

                    var height = ViewModel.PaperSize.Height.ToInches();
                    if (!ViewModel.PaperSize.Height.IsValid || height < MinHeight || height > MaxHeight)
                    {
                        return await Task.FromResult(StepResult.CannotInstance(DataBindingWizardResources.ReportFromImageErrorTitle, DataBindingWizardResources.PageSettingsPageSizeError, string.Format(DataBindingWizardResources.PageSettingsIncorrectHeightError, MinHeight, MaxHeight)));
                    }

                    // The bitmap stream is disposed only after recognition completes, because the
                    // await sits inside the using block.
                    ReportFromImageRecognizerResult result = null;

                    using (var stream = ViewModel.ConvertSelectedBitmapToStream())
                    {
                        result = await ViewModel.ReportFromImageRecognizer.RecognizeReportFromImage(stream);
                    }

                    // A null result is raised as ArgumentNullException instead of being returned
                    // as a StepResult.
                    if (result == null)
                    {
                        throw new ArgumentNullException(nameof(result));
                    }

                    // A failure with an error message is shown; a failure without one refuses
                    // silently at the last line.
                    if (result.IsSuccess == false && result.ErrorMessage != null)
                    {
                        return await Task.FromResult(StepResult.CannotInstance(result.ErrorMessage.Title, result.ErrorMessage.Message, result.ErrorMessage.Details));
                    }

                    // Stored before the cancel check, so it is set even when the step then
                    // refuses.
                    ReportImageOcrResult = result.ReportImageOcrResult;


                    // Cancel during recognition with a successful result gives CannotSilently. No
                    // cancel with success gives Can. A failed result gives CannotSilently either
                    // way.
                    var validationResult = _isCancelRequested ? StepResult.CannotSilentlyInstance : StepResult.CanInstance;

                    return result.IsSuccess ? validationResult : StepResult.CannotSilentlyInstance;
                }
            }

            /// <summary>
            /// Final step for picking a sample report. Finish needs a selected report whose path
            /// exists on disk at the moment of the check.
            /// </summary>
            public sealed class SampleReportStep : StepBase<SampleReportSelector>, IFinalStep
            {
                private readonly SampleReportSelector _viewModel;

                public override bool CanGoNext()
                {
                    return false;
                }

                public override bool CanFinish()
                {
                    return _viewModel.SelectedReport != null && File.Exists(_viewModel.SelectedReport.Value.Path);
                }

                public SampleReportStep(SampleReportSelector viewModel) : base(viewModel)
                {
                    _viewModel = viewModel;
                }
            }

            /// <summary>
            /// Report type selection. Next needs any type other than None. Finish is refused for
            /// SampleReport and ReportFromImage, so those two can only continue with Next. The
            /// manager's CanGoNext also exempts this first step from a view-model veto.
            /// </summary>
            public sealed class NewReport : StepBase<ReportTypeSelector>, IFinishableStep, IHelpLinkStep
            {
                private readonly ReportTypeSelector _viewModel;

                public string HelpButtonLink => DataBindingWizardResources.HelpButtonLink;

                public NewReport(ReportTypeSelector viewModel) : base(viewModel)
                {
                    _viewModel = viewModel;
                }

                public override bool CanFinish()
                {
                    return _viewModel.ReportType != ReportWizardReportType.SampleReport && _viewModel.ReportType != ReportWizardReportType.ReportFromImage;
                }

                public override bool CanGoNext()
                {
                    return _viewModel.ReportType != ReportWizardReportType.None;
                }
            }

            /// <summary>
            /// Exposes the config choice and connection model of a SqlConnection without naming its
            /// type argument.
            /// </summary>
            public interface ISqlConnection
            {
                bool FromConfig { get; }

                string ConnectionStringName { get; }

                ConnectionSourceModel DsViewModel { get; }
            }
        }

        /// <summary>
        /// Outcomes of IBeforeNextStep.BeforeNext. Can and CannotSilently are shared instances;
        /// Cannot carries texts. Callers tell them apart with type patterns, as BeforeNextAsync
        /// does.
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

            /// <summary>
            /// Title, Message and Details appear as the panel's error type, caption and details.
            /// </summary>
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

        /// <summary>
        /// Title, message and details set once by the constructor and read-only after that.
        /// </summary>
        internal class StepError
        {
            public string Title { get; }

            public string Message { get; }

            public string Details { get; }

            public StepError(string title, string message, string details)
            {
                Title = title;
                Message = message;
                Details = details;
            }
        }

        /// <summary>
        /// Base for every step. It holds the view model and defaults all three checks to true, so
        /// subclasses override only what restricts them. The raise helpers make the manager
        /// re-query availability.
        /// </summary>
        protected internal class StepBase<T0> : IWizardStep<T0> where T0 : INotifyPropertyChanged
        {
            public T0 ViewModel { get; }

            protected StepBase(T0 viewModel)
            {
                ViewModel = viewModel;
            }

            public virtual bool CanGoNext() => true;

            public virtual bool CanFinish() => true;

            public virtual bool CanGoFinish() => true;

            /// <summary>
            /// GoTo and BackCmd attach the same manager handler to both events.
            /// </summary>
            public event Action CanGoNextChanged;
            public event Action CanGoFinishChanged;

            protected void RaiseCanGoNextChanged() => CanGoNextChanged?.Invoke();

            protected void RaiseCanGoFinishChanged() => CanGoFinishChanged?.Invoke();

        }

        /// <summary>
        /// A non-blank link makes the manager show the help button.
        /// </summary>
        protected interface IHelpLinkStep
        {
            string HelpButtonLink { get; }
        }

        /// <summary>
        /// Unknown is the zero value and the initial state. SkipAndCreate is set by its own
        /// command; other values arrive through FinishCmd's parameter and finish-aware view models.
        /// </summary>
        public enum FinishState
        {
            Unknown = 0,
            SectionNext = 1,
            CommonFinish = 2,
            SkipAndCreate = 3,
        }

        internal interface IDataSetsProvider
        {
            IEnumerable<DataSetModel> DataSets { get; }
        }

        internal interface IGroupingsProvider
        {
            IEnumerable<IGroupingItem> Groupings { get; }
        }

        /// <summary>
        /// Implemented by connection steps that supply test-connection settings.
        /// </summary>
        internal interface ISettingsProvider
        {
            TestConnectionSettings Settings { get; }
        }

        /// <summary>
        /// Awaited by the manager's BeforeNextAsync before leaving a step; the result decides
        /// whether the move is refused and whether a message is shown.
        /// </summary>
        internal interface IBeforeNextStep
        {
            Task<StepResult> BeforeNext();
        }

        /// <summary>
        /// Implemented by data-set steps to turn their edited data sets into definitions.
        /// </summary>
        internal interface IModelProvider
        {
            DataSetDefinition[] CreateModel();
        }

        /// <summary>
        /// Covariant in T0, so a step over a specific view model can be held as
        /// IWizardStep&lt;INotifyPropertyChanged&gt; in the manager's fields and lists.
        /// </summary>
        internal interface IWizardStep<out T0> where T0 : INotifyPropertyChanged
        {
            event Action CanGoNextChanged;
            event Action CanGoFinishChanged;

            T0 ViewModel { get; }

            bool CanGoNext();

            bool CanFinish();

            bool CanGoFinish();
        }
    }
}
