/*
 * Runs a multi-step data source wizard in which each step wraps a view model, and the wizard keeps
 * the visited steps as a history whose last entry is the current step. Next first runs the step's
 * checks and copies its values into the shared DataSourceDefinition, then builds the following
 * step from the current step's type and the chosen data source. Back drops the last entry and
 * re-attaches the listeners to the step now on top. Button visibility and command availability are
 * recomputed whenever the current step changes, raises CanGoNextChanged or its view model changes
 * a property. Finish runs the same check-and-copy routine, then stores the parameters and a
 * FinishState for the host to observe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.BI.Data.DataProviders.Csv;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	///   Represents a Wizard ViewModel.
	/// </summary>
	internal partial class DataSourceWizard :
		ActiveModel,
		IWizardInfoHost,
		IWizardData,
		IBusyStateHost
	{
		#region Step classes

		/// <summary>
		/// Contract shared by every step: the view binds to ViewModel, CanGoNext gates NextCmd, and
		/// CanGoNextChanged tells the wizard to re-query its commands. The covariant T0 lets steps
		/// with concrete view model types sit together in the WizardSteps list of
		/// IWizardStep&lt;INotifyPropertyChanged&gt;.
		/// </summary>
		internal interface IWizardStep<out T0> where T0 : INotifyPropertyChanged
		{
			T0 ViewModel { get; }

			bool CanGoNext();
			event Action CanGoNextChanged;
		}

		/// <summary>
		/// Asynchronous check that BeforeNextAsync awaits before copying the step's values into
		/// Model. A CanInstanceResult lets the wizard go on. A SilentFailureResult stops it without
		/// a message. A FailureResult stops it and shows its title, message and details in the info
		/// panel.
		/// </summary>
		internal interface IBeforeNextStep
		{
			Task<ConnectionCheckResult> BeforeNext();
		}

		/// <summary>
		/// Steps with this interface supply the settings that TestConnectionVm tests.
		/// BeforeNextAsync also runs that test before leaving the step, and SubscribeToModelChanges
		/// shows the Test Connection button only for these steps.
		/// </summary>
		internal interface IConnectionSettingsProvider
		{
			TestConnectionSettings Settings { get; }
		}

		/// <summary>
		/// Marks a step after which the wizard can only finish: Next is hidden and Finish allowed.
		/// </summary>
		internal interface IFinalStep
		{
		}

		/// <summary>
		/// Marks the first step, which keeps Next and also allows Finish.
		/// </summary>
		internal interface IInitialStep
		{
		}

		/// <summary>
		/// Implemented by a step's view model, not by the step itself, because IWizardData.DataSets
		/// casts CurrentStep.ViewModel to it.
		/// </summary>
		internal interface IDataSetsProvider
		{
			IEnumerable<IDataSetItem> DataSets { get; }
		}

		/// <summary>
		/// Stored by FinishCmd from its command parameter. It stays Unknown until Finish runs, and
		/// section reports finish with SectionNext straight from the report type step.
		/// </summary>
		internal enum FinishState
		{
			Unknown,
			SectionNext,
			CommonFinish,
		}

		/// <summary>
		/// Null when there is no current step or when the current step's view model does not
		/// provide data sets.
		/// </summary>
		IEnumerable<IDataSetItem> IWizardData.DataSets => (CurrentStep?.ViewModel as IDataSetsProvider)?.DataSets;
		IEnumerable<IParameterViewModel> IWizardData.Parameters => Parameters.Items;

		public DataProviderOptions Settings { get; }
		public ParameterCollectionEditor Parameters { get; }

		/// <summary>
		/// Shared message panel: the connection-state listener, ShowError and the IWizardInfoHost
		/// methods all write to this one instance.
		/// </summary>
		public readonly InfoPanelViewModel InfoViewModel = new InfoPanelViewModel();
		public ConnectionTestViewModel TestConnectionVm { get; }

		/// <summary>
		/// Filled in step by step by BeforeNextAsync as each step is left. Going Back does not undo
		/// these values; only a return to the data source selection step clears DataSource and the
		/// parameters.
		/// </summary>
		public DataSourceDefinition Model { get; } = new DataSourceDefinition();

		/// <summary>
		/// Navigation history: GoTo appends, Back removes the last entry, and the last entry is
		/// always the one made current. A count above one is what enables Back.
		/// </summary>
		public List<IWizardStep<INotifyPropertyChanged>> WizardSteps = new List<IWizardStep<INotifyPropertyChanged>>();

		#endregion

		#region bindings

		private readonly ProviderFactoryHost _services;
		private readonly IExpressionBuilder _expressionBuilder;
		private string _title;

		/// <summary>
		/// The one validator shared by the parameter editor, the connection test and every step
		/// that validates queries or resources.
		/// </summary>
		private readonly ParentViewModel _validator;
		private bool _isBusy;
		private IWizardStep<INotifyPropertyChanged> _currentStep;
		/// <summary>
		/// Subscription to the current step's view model. It is disposed on every step change so
		/// that only one view model at a time drives UpdateButtonsState.
		/// </summary>
		private IDisposable _stepListener;

		/// <summary>
		/// Set by the async commands through SetBusyState while they run. Change notification is
		/// raised only when the value actually flips.
		/// </summary>
		public bool IsBusy
		{
			get { return _isBusy; }
			set
			{
				if (value == _isBusy)
					return;
				_isBusy = value;
				RaisePropertyChanged(nameof(IsBusy));
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// The order matters here. The validator comes first because the parameter editor and the
		/// connection test take it. The commands must exist before GoTo, because UpdateButtonsState
		/// raises CanExecuteChanged on them. The CurrentStep listener is registered before the
		/// first step is entered, so even that first switch resets the connection and validation
		/// state.
		/// </summary>
		public DataSourceWizard(ProviderFactoryHost services, DataProviderOptions settings, ParentViewModel validator = null)
		{
			// The lambdas defer reading the parameter items and the integrated-security flag until
			// a validation runs, so the default validator always sees the values current at that
			// time, even though Parameters is assigned only afterwards.
			_validator = validator ??
						 new QueryValidator(this, this, services, this, () => Parameters.Items, () => Model.IsIntegratedSecurity);
			Parameters = new ParameterCollectionEditor(_validator);
			UpdateFormTitle(true);
			// Substitutes the report parameters into connection strings when BeforeNextAsync
			// copies them into Model. It holds the same item collection as Parameters, so later
			// edits to the parameters are seen.
			_expressionBuilder = new ParameterExpressionBuilder(Parameters.Items);
			Settings = settings;
			_services = services;

			// The settings are looked up on each test, so the connection tested is always that of
			// the current step. When the current step is not a connection settings provider, the
			// lambda returns null.
			TestConnectionVm = new ConnectionTestViewModel(services, this, () => (CurrentStep as IConnectionSettingsProvider)?.Settings, _validator);
			// Turns connection test states into info panel messages. For Connected, the success
			// text depends on whether the step is the Web API step. For Error, the title depends
			// on the step's type. Unknown and InProgress hide the panel, which also clears an old
			// message when a step change resets the state.
			TestConnectionVm.Listen(x => x.ConnectionState, () =>
			{
				switch (TestConnectionVm.ConnectionState)
				{
					case ConnectionState.Connected:
						if (CurrentStep is WizardStepFactory.JsonApiDataSourceStep)
							InfoViewModel.ShowSuccess(DataBindingWizardResources.WebApiRequestSuccess);
						else
							InfoViewModel.ShowSuccess(DataBindingWizardResources.SqlConnectionSuccess);
						break;

					case ConnectionState.Error:
						// The type patterns must match exactly, including the generic argument, so
						// any other connection step, such as the custom data source step, gets the
						// generic connection error title.
						switch (CurrentStep)
						{
							case WizardStepFactory.JsonApiDataSourceStep:
								InfoViewModel.ShowError(DataBindingWizardResources.WebApiConnectionTitle,
									DataBindingWizardResources.WebRequestConnectionError, TestConnectionVm.ConnectionError);
								break;
							case WizardStepFactory.DatabaseConnectionStep<MsSqlConnectionViewModel>:
								InfoViewModel.ShowError(DataBindingWizardResources.MSSQLConnectionTitle,
									DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
								break;
							case WizardStepFactory.DatabaseConnectionStep<MySqlConnectionViewModel>:
								InfoViewModel.ShowError(DataBindingWizardResources.MySqlConnectionTitle,
									DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
								break;
							case WizardStepFactory.DatabaseConnectionStep<PostgreSqlConnectionModel>:
								InfoViewModel.ShowError(DataBindingWizardResources.PostgreSQLConnectionTitle,
									DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
								break;
							case WizardStepFactory.DatabaseConnectionStep<SqliteConnectionViewModel> _:
								InfoViewModel.ShowError(DataBindingWizardResources.SQLiteConnectionTitle,
									DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
								break;
							default:
								InfoViewModel.ShowError(DataBindingWizardResources.ConnectionError,
									DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
								break;
						}

						break;

					case ConnectionState.Unknown:
					case ConnectionState.InProgress:
						InfoViewModel.Hide();
						break;
				}
			});

			// The first step is report type selection. InitCommand receives its view model so that
			// each report type button can be wired to its own Next action.
			var item = new ReportTypeSelectorViewModel(settings.ReportTypes);
			InitCommand(item);
			SubscribeToModelChanges();
			var firstStep = new WizardStepFactory.ReportTypeStep(item);
			GoTo(firstStep);
		}

		#endregion

		#region Properties

		public IWizardStep<INotifyPropertyChanged> CurrentStep
		{
			get { return _currentStep; }
			// Title is raised together with CurrentStep because UpdateFormTitle and
			// ConfigureFormTitle change _title without notifying. The step switch is what
			// publishes the new title to the view.
			set
			{
				if (value == _currentStep)
					return;

				_currentStep = value;
				RaisePropertyChanged(nameof(CurrentStep));
				RaisePropertyChanged(nameof(Title));
			}
		}

		public string Title => _title;

		#endregion

		#region Methods

		/// <summary>
		/// Moves the CanGoNextChanged handler and the view model listener from the old step to the
		/// new one, so events from steps no longer shown cannot change the buttons. The new step's
		/// ViewModel is read directly, so newStep must not be null; Next only calls this method
		/// with a non-null step.
		/// </summary>
		private void GoTo(IWizardStep<INotifyPropertyChanged> newStep)
		{
			_stepListener?.Dispose();

			if (CurrentStep != null)
			{
				CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
			}
			CurrentStep = newStep;

			if (CurrentStep != null)
			{
				CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
			}
			_stepListener = (newStep).ViewModel.Listen(x => UpdateButtonsState());
			WizardSteps.Add(newStep);
			UpdateButtonsState();
		}

		private void CurrentStepOnCanGoNextChanged()
		{
			UpdateButtonsState();
		}

		/// <summary>
		/// Example: on the first ReportTypeStep, with one history entry, Help is shown, Back is
		/// hidden, Next is shown (IInitialStep) and Finish is enabled. On a NoNextStep
		/// (IFinalStep), Next is hidden and Finish is enabled. On any other step, Next is shown and
		/// Finish is disabled.
		/// </summary>
		private void UpdateButtonsState()
		{
			HelpButtonVisible = CurrentStep is WizardStepFactory.ReportTypeStep;
			BackButtonVisible = WizardSteps.Count > 1;
			NextButtonVisible   = CurrentStep is not IFinalStep || CurrentStep is IInitialStep;
			BackCmd.RaiseCanExecuteChanged();
			NextCmd.RaiseCanExecuteChanged();
			FinishCmd.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// True only while Back switches to an earlier step, so that handlers reacting to the
		/// CurrentStep change can tell a backward move from a forward one. It is set only when an
		/// entry was actually removed.
		/// </summary>
		public bool InProgressToPreviousStep { get; set; }

		private void InitCommand(ReportTypeSelectorViewModel newReportViewModel)
		{
			CancelCmd = new DelegateCommand(() =>
			{
			});

			// Example: with history [ReportType, DataSourceSelection, Csv], Back removes Csv. The
			// step returned to is DataSourceSelection, so the parameters and Model.DataSource are
			// cleared before it becomes current again. Because the same step object is reused, its
			// view model keeps what the user entered earlier.
			BackCmd = new DelegateCommand(() =>
			{
				if (WizardSteps.Count > 1)
				{
					WizardSteps.RemoveAt(WizardSteps.Count - 1);
					InProgressToPreviousStep = true;
				}
				if (WizardSteps.Count > 0)
				{
					// The type checked here is that of the step being returned to, not the step
					// just removed.
					var previousStep = WizardSteps[WizardSteps.Count - 1];
					if (previousStep is WizardStepFactory.ReportTypeStep)
					{
						UpdateFormTitle(true);
					}
					else if (previousStep is WizardStepFactory.DataSourceSelectionStep)
					{
						ResetParameters();
					}
				}

				_stepListener?.Dispose();
				if (CurrentStep != null)
				{
					CurrentStep.CanGoNextChanged -= CurrentStepOnCanGoNextChanged;
				}
				// The can-execute condition keeps at least one entry in the list, so this index is
				// valid when the command runs through its own check.
				CurrentStep = WizardSteps[WizardSteps.Count - 1];
				if (CurrentStep != null)
				{
					CurrentStep.CanGoNextChanged += CurrentStepOnCanGoNextChanged;
				}
				// Same re-attachment as in GoTo, but without appending, because the step is
				// already in the history.
				_stepListener = CurrentStep.ViewModel.Listen(x => UpdateButtonsState());
				UpdateButtonsState();
				InProgressToPreviousStep = false;

			}, () => WizardSteps.Count > 1);

			// Can-execute is false when there is no current step. While Next runs, IsBusy is true
			// through CreateAsyncCommand.
			NextCmd = CreateAsyncCommand(async _ => await Next(), _ => CurrentStep?.CanGoNext() ?? false);

			// Awaits the check-and-copy routine for the current step, so the values of the step on
			// which Finish is pressed reach Model before the parameters and the finish state are
			// set. The command parameter is unboxed to FinishState, so it must be a FinishState
			// value.
			FinishCmd = CreateAsyncCommand(async finish =>
			{
				await BeforeNextAsync();

				Model.Parameters = Parameters.Items;
				CurrentFinishState = (FinishState)finish;
			},
			_ => CurrentStep is IFinalStep || CurrentStep is IInitialStep);

			// Used when Back returns to data source selection, so that parameters and the source
			// picked for the previous data source do not carry over to a different choice.
			void ResetParameters()
			{
				Parameters?.Clear();

				Model.DataSource = null;
			}

			// The report type is read when the button is clicked. A section report finishes at
			// once with SectionNext, skipping every data source step; any other type advances
			// through NextCmd.
			foreach (var button in newReportViewModel.ButtonsVM)
			{
				button.Next = new DelegateCommand(() =>
				{
					if (newReportViewModel.ReportType == GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Section)
					{
						FinishCmd.Execute(FinishState.SectionNext);
					}
					else
					{
						NextCmd.Execute(null);
					}
				});
			}
		}

		/// <summary>
		/// Maps the report type to its dialog title, with unknown types getting the generic title.
		/// It only sets _title; the view sees the change when CurrentStep next raises Title.
		/// </summary>
		internal void ConfigureFormTitle(GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes reportType)
		{
			switch (reportType)
			{
				case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Section:
					_title = DataBindingWizardResources.NewSectionReportDialogTitle;
					break;
				case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.RdlDashboard:
					_title = DataBindingWizardResources.NewRdlxDashboardDialogTitle;
					break;
				case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Page:
					_title = DataBindingWizardResources.NewPageReportDialogTitle;
					break;
				case GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.RdlMultiSection:
					_title = DataBindingWizardResources.NewRdlxReportDialogTitle;
					break;
				default:
					_title = DataBindingWizardResources.Title;
					break;
			}
		}

		/// <summary>
		/// With isDefault, the title is reset to the generic one. Otherwise it acts only while the
		/// report type step is current, which is when Next calls it after the checks and before
		/// switching steps. On any later step the title is left as it is.
		/// </summary>
		private void UpdateFormTitle(bool isDefault = false)
		{
			if (isDefault)
			{
				SetDefaultFormTitle();
				return;
			}

			if (CurrentStep is not WizardStepFactory.ReportTypeStep step)
			{
				return;
			}

			ConfigureFormTitle(step.ViewModel.ReportType);
		}

		private void SetDefaultFormTitle()
		{
			_title = DataBindingWizardResources.Title;
		}

		/// <summary>
		/// Runs up to three phases in order: a connection test for connection steps, the step's own
		/// BeforeNext, and copying the step's values into Model. It returns false at the first
		/// failing phase, before this step writes anything to Model. The Web API step implements
		/// both interfaces, so it gets both the connection test and its schema check.
		/// </summary>
		private async Task<bool> BeforeNextAsync()
		{
			if (CurrentStep is IConnectionSettingsProvider)
			{
				// Success messages are suppressed during this automatic test so that only an error
				// appears in the panel; a manual test still reports success.
				InfoViewModel.SuppressSuccessMsg(true);
				await TestConnectionVm.TestConnectionAsync();
				InfoViewModel.SuppressSuccessMsg(false);
				// Any state other than Connected stops the move. The error itself is shown by the
				// connection-state listener set up in the constructor.
				if (TestConnectionVm.ConnectionState != ConnectionState.Connected)
					return false;
			}

			if (CurrentStep is IBeforeNextStep beforeNextStep)
			{
				InfoViewModel.SuppressSuccessMsg(true);
				var result = await beforeNextStep.BeforeNext();
				InfoViewModel.SuppressSuccessMsg(false);
				// A CanInstanceResult, or any other result type, falls through to the copy phase.
				switch (result)
				{
					case ConnectionCheckResult.SilentFailureResult:
						return false;
					case ConnectionCheckResult.FailureResult failure:
						ShowError(failure.Title, failure.Message, failure.Details);
						return false;
				}
			}

			switch (CurrentStep)
			{
				// Each case copies what its step collected. A step with no case, such as
				// AssemblyStep or NoNextStep, leaves Model unchanged.
				case WizardStepFactory.ReportTypeStep step:
					Model.ReportType = step.ViewModel.ReportType;
					break;
				case WizardStepFactory.DataSourceSelectionStep step:
					if (step.ViewModel.SelectedDataSource == null)
						return false;

					Model.DataSource = step.ViewModel.SelectedDataSource;
					break;
				// CSV and Excel connection strings are built with quote encoding; XML and JSON
				// files use the default encoding.
				case WizardStepFactory.CsvDataSourceStep step:
					Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(step.ViewModel.ConnectionString, EncodingParameters.Quotes);
					break;
				case WizardStepFactory.ExcelDataSourceStep step:
					Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(step.ViewModel.ConnectionString, EncodingParameters.Quotes);
					break;
				case WizardStepFactory.XmlDataSourceStep step:
					Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(step.ViewModel.ConnectionString, EncodingParameters.Default);
					break;
				case WizardStepFactory.JsonDataSourceStep step:
					Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(step.ViewModel.ConnectionString, EncodingParameters.Default);
					break;
				case WizardStepFactory.JsonApiDataSourceStep step:
					// When the web API has HTTP headers the value is encoded with quotes (as the kept
					// wizard does), and otherwise with the default encoding.
					Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(step.ViewModel.ConnectionString, step.HasHeaders ? EncodingParameters.Quotes : EncodingParameters.Default);
					break;
				// A connection taken from configuration stores only its name. Otherwise the
				// connection expression is built into Model.ConnectionString. When DsViewModel is
				// null, nothing is copied, yet the move still succeeds.
				case WizardStepFactory.IDatabaseConnectionStep step:
					if (step.FromConfig)
					{
						Model.ConnectionName = step.ConnectionStringName;
					}
					else if (step.DsViewModel != null)
					{
						Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(step.DsViewModel.ConnectionExpression?.ToString(), EncodingParameters.Quotes);
						// Integrated security is true only for view models that implement
						// ICredentialsOptions with IsWindowsAuth set.
						Model.IsIntegratedSecurity = step.DsViewModel is ICredentialsOptions { IsWindowsAuth: true };
					}

					break;
				// Excel data sets keep only the name and query text, whereas the SQL case below
				// also keeps each data set's query parameters.
				case WizardStepFactory.ExcelDataSetsStep step:
					Model.DataSets = step.ViewModel.DataSets.Items.Select(x => new DataSetDefinition
					{
						DataSetName = x.DataSetName,
						CommandText = x.Query,
					}).ToArray();
					break;
				case WizardStepFactory.ValidatedDataSetsStep step:
					Model.DataSets = CreateDataSets(step.ViewModel.DataSets.Items);
					break;
				case WizardStepFactory.XmlDataSetsStep step:
					Model.DataSets = CreateDataSets(step.ViewModel.DataSets.Items);
					break;
				// This overwrites the connection string stored when the CSV source step was left,
				// because the column definitions edited here are merged into it. It defines one
				// data set that has a name but no command text.
				case WizardStepFactory.CsvColumnsStep step:
					Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue((string)step.ConnectionString, EncodingParameters.Quotes);
					Model.DataSets = new[]
					{
						new DataSetDefinition
						{
							DataSetName = step.ViewModel.DataSetName,
						},
					};
					break;
				case WizardStepFactory.SqlDataSetsStep step:
					Model.DataSets = step.ViewModel.DataSets.Items.Select(x => new DataSetDefinition
					{
						DataSetName = x.DataSetName,
						CommandText = x.Query,
						QueryParameters = x.QueryParameters,
					}).ToArray();
					break;
				// The class selection view model builds the definitions itself from the classes
				// the user selected.
				case WizardStepFactory.ClassSelectionStep step:
					Model.DataSets = step
						.ViewModel
						.CreateDataSets()
						.ToArray();
					break;
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// Keeps the input order and copies only the name and query of each item. Empty input gives
		/// an empty array.
		/// </summary>
		private static DataSetDefinition[] CreateDataSets(IEnumerable<QueryViewModel> dataSetViewModels)
		{
			var ds = new List<DataSetDefinition>();
			foreach (var item in dataSetViewModels)
			{
				var tmp = new DataSetDefinition()
				{
					DataSetName = item.DataSetName,
					CommandText = item.Query,
				};
				ds.Add(tmp);
			}
			return ds.ToArray();
		}

		/// <summary>
		/// The section check uses Model.ReportType, which is set when the report type step is left.
		/// Choosing a section report therefore finishes from the first step instead of advancing.
		/// After that, each kind of source goes through a connection or file step, then a data set
		/// step, then a NoNextStep.
		/// </summary>
		private async Task Next()
		{
			if (!await BeforeNextAsync())
			{
				return;
			}

			UpdateFormTitle();
			if (Model.ReportType == GrapeCity.ActiveReports.ReportsCore.Configuration.ReportTypes.Section)
			{
				FinishCmd.Execute(FinishState.SectionNext);
				return;
			}

			// The data set steps receive Model.ConnectionString, which BeforeNextAsync has just
			// set for the step being left, so the checks must run before this switch. A data
			// source type not listed throws ArgumentOutOfRangeException. A NoNextStep, the custom
			// source step, or a selection step with nothing selected gives null.
			IWizardStep<INotifyPropertyChanged> nextStep = CurrentStep switch
			{
				WizardStepFactory.ReportTypeStep => new WizardStepFactory.DataSourceSelectionStep(new DataSourceSelectionViewModel(Settings.DataProviders, NextCmd)),
				WizardStepFactory.DataSourceSelectionStep step when step.ViewModel.SelectedDataSource != null =>
					step.ViewModel.SelectedDataSource.Type switch
					{
						DataSources.CSV => new WizardStepFactory.CsvDataSourceStep(SetParameter, Parameters.Items, _validator, _services),
						DataSources.XML => new WizardStepFactory.XmlDataSourceStep(SetParameter, Parameters.Items, _validator, _services),
						DataSources.Object => new WizardStepFactory.AssemblyStep(_services.PackageService),
						DataSources.Json => new WizardStepFactory.JsonDataSourceStep(SetParameter, Parameters.Items, _validator, _services),
						DataSources.JsonAPI => new WizardStepFactory.JsonApiDataSourceStep(SetParameter, Parameters.Items, _services),
						DataSources.Custom => new WizardStepFactory.CustomDataSourceStep(),
						DataSources.XLS => new WizardStepFactory.ExcelDataSourceStep(SetParameter, _services.GetFactory(step.ViewModel.SelectedDataSource.Provider), Parameters.Items, _validator, _services),
						DataSources.MSSQLServer => WizardStepFactory.MsSqlConnection(SetParameter, AdvancedOptions, _services.PackageService, Settings.AllowsStringsFromConfig, Parameters.Items),
						DataSources.MySQL => WizardStepFactory.MySqlConnection(SetParameter, AdvancedOptions, _services.PackageService, Settings.AllowsStringsFromConfig, _services.GetFactory(step.ViewModel.SelectedDataSource.Provider), Parameters.Items),
						DataSources.PostgreSQL => WizardStepFactory.PgSqlConnection(SetParameter, AdvancedOptions, _services.PackageService, Settings.AllowsStringsFromConfig, _services.GetFactory(step.ViewModel.SelectedDataSource.Provider), Parameters.Items),
						DataSources.SQLite => WizardStepFactory.SqliteConnection(SetParameter, AdvancedOptions, _services.PackageService, Settings.AllowsStringsFromConfig, _services.GetFactory(step.ViewModel.SelectedDataSource.Provider), Parameters.Items),
						_ => throw new ArgumentOutOfRangeException(step.ViewModel.SelectedDataSource.Type.ToString())
					},
				WizardStepFactory.ExcelDataSourceStep step => new WizardStepFactory.ExcelDataSetsStep(_validator, step.Schema),
				WizardStepFactory.JsonDataSourceStep step => new WizardStepFactory.ValidatedDataSetsStep(_validator, Model.ConnectionString, DataSourceProvider.Json.Provider, step.Schema, SetParameter, Parameters.Items),
				WizardStepFactory.JsonApiDataSourceStep step => new WizardStepFactory.ValidatedDataSetsStep(_validator, Model.ConnectionString, step.Settings.DataSource.Provider, step.Schema, SetParameter, Parameters.Items),
				WizardStepFactory.XmlDataSourceStep step => new WizardStepFactory.XmlDataSetsStep(_validator, DataSourceProvider.XML.Provider, step.Schema, SetParameter, Parameters.Items, Model.ConnectionString),
				WizardStepFactory.CsvDataSourceStep step => new WizardStepFactory.CsvColumnsStep(_validator, step, _services.ServiceProvider, ShowError),
				WizardStepFactory.DatabaseConnectionStep<PostgreSqlConnectionModel> step => GetSqlDataSetsStep(step.Settings),
				WizardStepFactory.DatabaseConnectionStep<SqliteConnectionViewModel> step => GetSqlDataSetsStep(step.Settings),
				WizardStepFactory.DatabaseConnectionStep<MsSqlConnectionViewModel> step => GetSqlDataSetsStep(step.Settings),
				WizardStepFactory.DatabaseConnectionStep<MySqlConnectionViewModel> step => GetSqlDataSetsStep(step.Settings),
				WizardStepFactory.AssemblyStep step => new WizardStepFactory.ClassSelectionStep(step, _services.PackageService),
				WizardStepFactory.ExcelDataSetsStep => new WizardStepFactory.NoNextStep(this),
				WizardStepFactory.ValidatedDataSetsStep => new WizardStepFactory.NoNextStep(this),
				WizardStepFactory.XmlDataSetsStep => new WizardStepFactory.NoNextStep(this),
				WizardStepFactory.CsvColumnsStep => new WizardStepFactory.NoNextStep(this),
				WizardStepFactory.SqlDataSetsStep => new WizardStepFactory.NoNextStep(this),
				WizardStepFactory.ClassSelectionStep => new WizardStepFactory.NoNextStep(this),
				_ => null
			};

			// On null the wizard stays on the current step, and the history is unchanged.
			if (nextStep != null)
			{
				GoTo(nextStep);
			}
		}

		/// <summary>
		/// Uses the connection string from the step's settings: either the configuration string
		/// found by name, or the expression evaluated with the parameters at this moment.
		/// Model.ConnectionString is not used here.
		/// </summary>
		private WizardStepFactory.SqlDataSetsStep GetSqlDataSetsStep(TestConnectionSettings settings) =>
			new WizardStepFactory.SqlDataSetsStep(_validator,
				settings.ConnectionString,
				settings.DataSource.Provider,
				settings.DataSource.Type,
				SetParameter,
				Parameters.Items);

		private void ShowError(string title, string message, string details)
		{
			InfoViewModel?.ShowError(title, message, details);
		}

		/// <summary>
		/// Returns whether the state changed. For example, asking for busy while already busy
		/// returns false and raises nothing.
		/// </summary>
		private bool SetBusyState(bool state)
		{
			if (state == IsBusy)
				return false;

			IsBusy = state;
			return true;
		}
		#endregion

		#region Host implementation

		bool IBusyStateHost.SetBusyState(bool state)
		{
			return SetBusyState(state);
		}

		void IWizardInfoHost.ShowError(string title, string message, string details)
		{
			ShowError(title, message, details);
		}

		void IWizardInfoHost.ShowSuccess(string message)
		{
			InfoViewModel?.ShowSuccess(message);
		}

		void IWizardInfoHost.HideInfo()
		{
			InfoViewModel?.Hide();
		}
		#endregion
		#region Commands

		/// <summary>
		/// Any state reported other than Executing clears IsBusy, so the busy flag follows
		/// whichever of these commands last changed state.
		/// </summary>
		private AsyncCommand CreateAsyncCommand(Func<object, Task> execute, Func<object, bool> canExecute = null)
		{
			var cmd = new AsyncCommand(execute, canExecute);
			cmd.StateChanged += (_, s) => SetBusyState(s == CommandState.Executing);
			return cmd;
		}

		public IDelegateCommand CancelCmd { get; private set; }
		public IDelegateCommand BackCmd { get; private set; }
		public IAsyncCommand NextCmd { get; private set; }
		public IAsyncCommand FinishCmd { get; private set; }
		#endregion

		#region Helpers
		/// <summary>
		/// On every step change the connection state goes back to Unknown, which hides the info
		/// panel through the constructor's listener. The test button is shown only for connection
		/// steps, and the previous step's validation result is discarded.
		/// </summary>
		private void SubscribeToModelChanges()
		{
			this.Listen(x => x.CurrentStep, _ =>
			{
				TestConnectionVm.ConnectionState = ConnectionState.Unknown;
				TestConnectionVm.TestConnectionButtonVisible = CurrentStep is IConnectionSettingsProvider;
				_validator.ValidationState = ValidationState.Unknown;
			});
		}

		/// <summary>
		/// The evaluated connection string and the provider that TestConnectionVm tests against.
		/// </summary>
		internal record TestConnectionSettings(string ConnectionString, DataSourceProvider DataSource);

		/// <summary>
		/// Built by the data set steps' lambdas for each query validation, with the parameters
		/// already substituted.
		/// </summary>
		internal record QueryValidationSettings(string ConnectionString, string DataProvider, Query Query);
		#endregion

		/// <summary>
		/// Next and Help start visible and Back hidden; the first UpdateButtonsState call in GoTo
		/// then sets them from the first step.
		/// </summary>
		private bool _nextButtonVisible = true;
		public bool NextButtonVisible
		{
			get => _nextButtonVisible;
			private set => SetProperty(ref _nextButtonVisible, value);
		}
		private bool _helpButtonVisible = true;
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

		private FinishState _currentFinishState;

		/// <summary>
		/// Set only by FinishCmd, and its change is announced through SetProperty.
		/// </summary>
		public FinishState CurrentFinishState
		{
			get => _currentFinishState;
			private set => SetProperty(ref _currentFinishState, value);
		}

		/// <summary>
		/// Callbacks handed to the steps that can insert parameters and edit advanced connection
		/// options. Next reads the field when it creates a step, so these must be assigned before
		/// that step is built.
		/// </summary>
		public Action<Action<ParameterInfo2>, string> SetParameter;
		public Action<ConnectionKeyEditor, string> AdvancedOptions;

		/// <summary>
		/// Base for every step. By default CanGoNext is true, and subclasses call
		/// RaiseCanGoNextChanged when their readiness may have changed.
		/// </summary>
		internal class WizardStepBase<T0> : IWizardStep<T0>
			where T0 : INotifyPropertyChanged
		{
			public T0 ViewModel { get; }

			protected WizardStepBase(T0 vm)
			{
				this.ViewModel = vm;
			}

			public virtual bool CanGoNext()
			{
				return true;
			}

			public event Action CanGoNextChanged;
			protected void RaiseCanGoNextChanged()
			{
				CanGoNextChanged?.Invoke();
			}
		}

		/// <summary>
		/// Holds all the concrete step types and four builders for database connection steps. Each
		/// builder wraps its connection view model in ConnectionStringModel2 with the package
		/// service and the config-string option, and tags the step with its provider. The MS SQL
		/// builder is the only one that takes no DbProviderFactory.
		/// </summary>
		internal class WizardStepFactory
		{
			public static DatabaseConnectionStep<MsSqlConnectionViewModel> MsSqlConnection(Action<Action<ParameterInfo2>, string> setParam, Action<ConnectionKeyEditor, string> advOptions, IPackageService packageService, bool allowFromConfig, IEnumerable<ParameterViewModel2> parameters)
			{
				return new DatabaseConnectionStep<MsSqlConnectionViewModel>(
					new ConnectionStringModel2<MsSqlConnectionViewModel>(new MsSqlConnectionViewModel(setParam, advOptions, parameters), packageService, allowFromConfig),
					DataSourceProvider.MSSQLServer,
					parameters);
			}

			public static DatabaseConnectionStep<MySqlConnectionViewModel> MySqlConnection(Action<Action<ParameterInfo2>, string> setParam, Action<ConnectionKeyEditor, string> advOptions, IPackageService packageService, bool allowFromConfig, DbProviderFactory factory, IEnumerable<ParameterViewModel2> parameters)
			{
				return new DatabaseConnectionStep<MySqlConnectionViewModel>(
					new ConnectionStringModel2<MySqlConnectionViewModel>(new MySqlConnectionViewModel(setParam, advOptions, factory, parameters), packageService, allowFromConfig),
					DataSourceProvider.MySQL,
					parameters);
			}

			public static DatabaseConnectionStep<PostgreSqlConnectionModel> PgSqlConnection(Action<Action<ParameterInfo2>, string> setParam, Action<ConnectionKeyEditor, string> advOptions, IPackageService packageService, bool allowFromConfig, DbProviderFactory factory, IEnumerable<ParameterViewModel2> parameters)
			{
				return new DatabaseConnectionStep<PostgreSqlConnectionModel>(
					new ConnectionStringModel2<PostgreSqlConnectionModel>(new PostgreSqlConnectionModel(setParam, advOptions, factory, parameters), packageService, allowFromConfig),
					DataSourceProvider.PostgreSQL,
					parameters);
			}

			public static DatabaseConnectionStep<SqliteConnectionViewModel> SqliteConnection(Action<Action<ParameterInfo2>, string> setParam, Action<ConnectionKeyEditor, string> advOptions, IPackageService packageService, bool allowFromConfig, DbProviderFactory factory, IEnumerable<ParameterViewModel2> parameters)
			{
				return new DatabaseConnectionStep<SqliteConnectionViewModel>(
					new ConnectionStringModel2<SqliteConnectionViewModel>(new SqliteConnectionViewModel(setParam, advOptions, factory, parameters), packageService, allowFromConfig),
					DataSourceProvider.SQLite,
					parameters);
			}

			/// <summary>
			/// Last step, whose view model is the wizard itself. As an IFinalStep it hides Next and
			/// enables Finish, and CanGoNext is false, so Next cannot run on it.
			/// </summary>
			public sealed class NoNextStep : WizardStepBase<DataSourceWizard>, IFinalStep
			{
				public NoNextStep(DataSourceWizard ext) : base(ext)
				{
				}
				public override bool CanGoNext() => false;
			}

			/// <summary>
			/// As an IInitialStep it keeps Next visible and also enables Finish.
			/// </summary>
			public sealed class ReportTypeStep : WizardStepBase<ReportTypeSelectorViewModel>, IInitialStep
			{
				public ReportTypeStep(ReportTypeSelectorViewModel vm) : base(vm)
				{
				}
			}

			/// <summary>
			/// Ready once an assembly path is set; ClassSelectionStep reads that path when it is
			/// built.
			/// </summary>
			public sealed class AssemblyStep : WizardStepBase<AssemblyReferenceViewModel>
			{
				public AssemblyStep(IPackageService packageService)
					: base(new AssemblyReferenceViewModel(packageService))
				{
				}

				public override bool CanGoNext()
				{
					return !String.IsNullOrEmpty(ViewModel.AssemblyPath);
				}
			}

			/// <summary>
			/// Ready only when a data source is selected. BeforeNextAsync and Next also check the
			/// selection again themselves.
			/// </summary>
			public sealed class DataSourceSelectionStep : WizardStepBase<DataSourceSelectionViewModel>
			{
				public DataSourceSelectionStep(DataSourceSelectionViewModel vm)
					: base(vm)
				{
				}

				public override bool CanGoNext()
				{
					return ViewModel.SelectedDataSource != null;
				}
			}

			/// <summary>
			/// The assembly path is read once, at construction. If the user goes back and changes
			/// the assembly, the next Next builds a new step with the new path.
			/// </summary>
			public sealed class ClassSelectionStep : WizardStepBase<DataSetSourceModel>
			{
				public ClassSelectionStep(AssemblyStep prev, IPackageService packageService)
					: base(new DataSetSourceModel(prev.ViewModel.AssemblyPath, packageService))
				{
				}

				public override bool CanGoNext()
				{
					return ViewModel.SelectedClasses.Count > 0;
				}
			}

			/// <summary>
			/// Non-generic view of DatabaseConnectionStep, so that BeforeNextAsync can handle all
			/// four database steps with one case.
			/// </summary>
			public interface IDatabaseConnectionStep
			{
				bool FromConfig { get; }
				string ConnectionStringName { get; }
				DataSourceModelBase DsViewModel { get; }
			}

			public sealed class DatabaseConnectionStep<T0> : WizardStepBase<ConnectionStringModel2<T0>>, IConnectionSettingsProvider, IDatabaseConnectionStep where T0 : DataSourceModelBase
			{
				private DataSourceProvider _dataSource;
				private IDisposable _sqllistener;
				private IEnumerable<ParameterViewModel2> _parameters;

				internal DatabaseConnectionStep(ConnectionStringModel2<T0> viewModel, DataSourceProvider dataSource, IEnumerable<ParameterViewModel2> parameters) : base(viewModel)
				{
					_parameters = parameters
						?? throw new ArgumentNullException(nameof(parameters));
					_dataSource = dataSource;
					// Any property change on the database view model re-raises CanGoNextChanged,
					// so that the wizard re-queries Next.
					_sqllistener = DsViewModel.Listen(x => RaiseCanGoNextChanged());
				}

				/// <summary>
				/// A connection from configuration is looked up by name. Otherwise the connection
				/// expression is evaluated with the current parameters each time this is read.
				/// </summary>
				public TestConnectionSettings Settings
				{
					get
					{
						if (FromConfig)
							return new TestConnectionSettings(ConnectionStringFromConfig, _dataSource);
						return new TestConnectionSettings(
							(string)ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.DataSourceViewModel.ConnectionString, _parameters, true),
							_dataSource);
					}
				}
				public bool FromConfig => ViewModel.IsConnectionStringFromConfig;
				public string ConnectionStringName => ViewModel.ConnectionName;
				/// <summary>
				/// Takes the first configuration entry with a matching name, or null when none
				/// matches.
				/// </summary>
				public string ConnectionStringFromConfig => ViewModel.ConnectionStrings.Where(a => a.Name == ConnectionStringName).Select(a => a.ConnectionString).FirstOrDefault();
				public DataSourceModelBase DsViewModel => (DataSourceModelBase)ViewModel.DataSourceViewModel;

				/// <summary>
				/// Example: with a configuration connection and the name "Main" chosen, the step is
				/// ready whatever the database view model says. With manual entry, readiness comes
				/// only from the view model's CanGoNext.
				/// </summary>
				public override bool CanGoNext()
				{
					return ((!FromConfig && DsViewModel.CanGoNext) || (FromConfig && !String.IsNullOrWhiteSpace(ConnectionStringName)));
				}
			}

			/// <summary>
			/// CSV file settings. CanGoNext checks only the form, while BeforeNext checks that the
			/// file exists and that a test connection succeeds.
			/// </summary>
			public sealed class CsvDataSourceStep : WizardStepBase<CsvSettingsModel>, DataSourceWizard.IBeforeNextStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private ParentViewModel _validator;
				private ProviderFactoryHost _services;

				public CsvDataSourceStep(
					Action<Action<ParameterInfo2>, string> setParamAction,
					IEnumerable<ParameterViewModel2> parameters,
					ParentViewModel validator,
					ProviderFactoryHost services) :
					base(new CsvSettingsModel(setParamAction))
				{
					_parameters = parameters
						?? throw new ArgumentNullException(nameof(parameters));
					_validator = validator
						?? throw new ArgumentNullException(nameof(validator));
					_services = services
						?? throw new ArgumentNullException(nameof(services));
				}

				/// <summary>
				/// Both expressions are evaluated again on each access, so they always reflect the
				/// current parameter values.
				/// </summary>
				internal ExpressionInfo Uri => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.Uri, _parameters, true);
				internal ExpressionInfo ConnectionString => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.ConnectionString, _parameters, true);

				private bool Validate()
				{
					// CanGoNext - not validate on file existing (may be wait until file will be created)
					var result = !Uri.IsNullOrEmpty()
						&& Uri.IsValid()
						&& ViewModel.IsValidStartRowValue(ViewModel.DataStartsRow);
					// Only delimited files need a column delimiter; fixed-width files skip that
					// check.
					if (!ViewModel.Fixed)
					{
						result = result && !string.IsNullOrEmpty(ViewModel.ColumnDelimiter);
					}
					return result;
				}

				public override bool CanGoNext()
				{
					return Validate();
				}

				/// <summary>
				/// The checks run in order: empty path, resource existence, then a test connection.
				/// The first one that fails decides the message, and any exception becomes a
				/// failure that shows the exception message.
				/// </summary>
				public async Task<ConnectionCheckResult> BeforeNext()
				{
					if (Uri.IsNullOrEmpty())
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle,
							DataBindingWizardResources.ConnectionError,
							DataBindingWizardResources.CSVFilePathIsEmpty);
					}
					try
					{
						if (!_validator.ValidateResource((string)Uri))
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.CSVFileNotFound);
						}

						var result = await _services.TestConnectionAsync(DataSourceProvider.CSV.Provider, (string)ConnectionString, _validator);
						// A null result does not match this pattern, so it counts as success.
						if (result is {IsSuccess: false})
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle,
								DataBindingWizardResources.ConnectionError, result.ErrorMessage);
						}
					}
					catch (Exception ex)
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.CsvConnectionTitle,
							DataBindingWizardResources.ConnectionError, ex.Message);
					}

					return ConnectionCheckResult.CanInstance;
				}
			}

			/// <summary>
			/// Column definitions for the CSV file. The view model starts from the previous step's
			/// evaluated connection string and its fixed or delimited choice, and the data set name
			/// comes from the file.
			/// </summary>
			public sealed class CsvColumnsStep : WizardStepBase<CsvDataSourceModel>, DataSourceWizard.IBeforeNextStep
			{
				private readonly CsvConnectionString _csvConnectionBuilderFromPreviousStep;

				public CsvColumnsStep(
					ParentViewModel validator,
					CsvDataSourceStep previousStep,
					IServiceProvider serviceProvider,
					Action<string, string, string> showError) :
					base(new CsvDataSourceModel(
						serviceProvider,
						new CsvConnectionString((string)previousStep.ConnectionString),
						previousStep.ViewModel.Fixed ? CsvDataType.Fixed : CsvDataType.Delimited,
						showError,
						validator))
				{
					_csvConnectionBuilderFromPreviousStep = previousStep.ViewModel.Builder;
					ViewModel.DataSetName = DataSetUtils.GetCsvDataSetNameFromFile(ViewModel.Builder);
				}

				/// <summary>
				/// The columns edited here are written into the previous step's builder on each
				/// read, so that its other settings are kept in the result. Without that builder,
				/// this step's own builder is used as it is.
				/// </summary>
				internal ExpressionInfo ConnectionString
				{
					get
					{
						if (_csvConnectionBuilderFromPreviousStep == null)
						{
							return (ExpressionInfo)ViewModel.Builder.ToString();
						}
						_csvConnectionBuilderFromPreviousStep.Columns = ViewModel.Builder.Columns;
						return (ExpressionInfo)_csvConnectionBuilderFromPreviousStep.ToString();
					}
				}

				/// <summary>
				/// Invalid column types give a visible failure. Any other error the view model
				/// reports stops the move silently.
				/// </summary>
				public Task<ConnectionCheckResult> BeforeNext()
				{
					if (ViewModel.GetInvalidColumnNames().Count() > 0)
					{
						var details = DataBindingWizardResources.CSVInvalidColumnTypes.Replace("%ERROR%", DataBindingWizardResources.CsvTypeErrorText);
						return Task.FromResult(ConnectionCheckResult.CannotInstance(DataBindingWizardResources.CSVDataSetErrorTitle,
							DataBindingWizardResources.CSVDataSetError,
							details));
					}

					return Task.FromResult(ViewModel.HasNoError() ? ConnectionCheckResult.CanInstance : ConnectionCheckResult.CannotSilentlyInstance);
				}
			}

			/// <summary>
			/// Exposes the typed connection string to the connection test. BeforeNextAsync
			/// therefore tests it, and CanGoNext keeps the base default of true.
			/// </summary>
			public sealed class CustomDataSourceStep : WizardStepBase<ConnectionStringModel>, IConnectionSettingsProvider
			{
				public CustomDataSourceStep() : base(new ConnectionStringModel())
				{
				}

				public TestConnectionSettings Settings => new TestConnectionSettings(ViewModel.ConnectionString, DataSourceProvider.SQLite);
			}

			public sealed class XmlDataSourceStep : WizardStepBase<XmlDataSourceModel>, DataSourceWizard.IBeforeNextStep
			{
				private readonly IEnumerable<ParameterViewModel2> _parameters;
				private readonly ProviderFactoryHost _services;
				private readonly ParentViewModel _validator;

				public XmlDataSourceStep(Action<Action<ParameterInfo2>, string> setParamAction, IEnumerable<ParameterViewModel2> parameters, ParentViewModel validator, ProviderFactoryHost services) : base(new XmlDataSourceModel(setParamAction))
				{
					_parameters = parameters
						?? throw new ArgumentNullException(nameof(parameters));
					_validator = validator
						?? throw new ArgumentNullException(nameof(validator));
					_services = services;
				}

				/// <summary>
				/// Set by LoadSchema and passed to XmlDataSetsStep when Next builds it.
				/// </summary>
				public DataSchema Schema { get; private set; }

				/// <summary>
				/// Requests the schema for the evaluated XML connection string. The result is
				/// stored in Schema and also returned, and it may be null.
				/// </summary>
				public async Task<DataSchema> LoadSchema()
				{
					Schema = await _services.GetSchemaAsync(new DataSource
					{
						ConnectionProperties = new ConnectionProperties
						{
							DataProvider = "XML",
							ConnectString = ConnectionString,
						},
					}, default(Credentials));
					return Schema;
				}

				private ExpressionInfo EvaluateExpression(string value) => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)value, _parameters, true);

				internal ExpressionInfo ConnectionString => EvaluateExpression(ViewModel.ConnectionString);
				internal ExpressionInfo Uri => EvaluateExpression(ViewModel.Uri);
				internal ExpressionInfo XsltUri => EvaluateExpression(ViewModel.XsltUri);

				/// <summary>
				/// The XSLT file is optional. When one is given, it must also be a valid
				/// expression.
				/// </summary>
				public override bool CanGoNext()
				{
					var result = !Uri.IsNullOrEmpty() && Uri.IsValid();
					if (!XsltUri.IsNullOrEmpty())
					{
						result = result && !XsltUri.IsNullOrEmpty() && XsltUri.IsValid();
					}
					return result;
				}

				/// <summary>
				/// The checks run in order: empty path, XML file exists, XSLT file exists when
				/// given, test connection, then schema load. A null schema and any exception are
				/// both reported as failures.
				/// </summary>
				public async Task<ConnectionCheckResult> BeforeNext()
				{
					if (Uri.IsNullOrEmpty())
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle,
							DataBindingWizardResources.ConnectionError,
							DataBindingWizardResources.Error_XmlPathIsEmpty);
					}
					try
					{
						if (!_validator.ValidateResource((string)Uri))
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.XmlFileNotFound);
						}

						if (!XsltUri.IsNullOrEmpty() && !_validator.ValidateResource((string)XsltUri))
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.XsltFileNotFound);
						}

						var result = await _services.TestConnectionAsync(DataSourceProvider.XML.Provider, (string)ConnectionString, _validator);
						if (result is {IsSuccess: false})
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								result.ErrorMessage);
						}

						var schema = await LoadSchema();
						if (schema == null)
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.Error_CantGetTheSchema);
						}
					}
					catch (Exception ex)
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.XmlConnectionTitle,
							DataBindingWizardResources.ConnectionError,
							ex.Message);
					}

					return ConnectionCheckResult.CanInstance;
				}
			}

			public sealed class XmlDataSetsStep : WizardStepBase<QueryDataSourceViewModel>, DataSourceWizard.IBeforeNextStep
			{
				/// <summary>
				/// The query is validated against the connection string of the connection step; both have
				/// the report parameters substituted at each validation. The schema is loaded before the
				/// first data set is added.
				/// </summary>
				public XmlDataSetsStep(ParentViewModel validator, string providerName, DataSchema schema, Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterViewModel2> parameters, string connectionString)
					: base(new QueryDataSourceViewModel(validator, selectParameterFn, q =>
					{
						// The lambda rewrites the query's CommandText in place with the parameters
						// substituted, then pairs it with the evaluated connection string.
						q.CommandText = ExpressionParameterBinder.EvaluateExpression(q.CommandText, parameters, true);
						return new QueryValidationSettings((string)ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)connectionString, parameters, true), providerName, q);
					}))
				{
					// The schema from the connection step is loaded into the query editor, and one
					// empty data set is added so that the user starts with something to edit. Each
					// change to the list re-raises CanGoNextChanged.
					ViewModel.QueryEditor.LoadSchema(schema);
					ViewModel.DataSets.AddCommand?.Execute(null);
					ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
				}

				/// <summary>
				/// Ready when at least one data set has a non-empty query.
				/// </summary>
				public override bool CanGoNext()
				{
					return ViewModel.DataSets.Items.Any(a => !String.IsNullOrEmpty(a.Query));
				}

				/// <summary>
				/// Validates the data sets in order and stops at the first one that is not
				/// validated, without sending a message to the info panel.
				/// </summary>
				public async Task<ConnectionCheckResult> BeforeNext()
				{
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						await dataSet.ValidateAsync();
						if (!dataSet.IsValidated)
						{
							return ConnectionCheckResult.CannotSilentlyInstance;
						}
					}
					return ConnectionCheckResult.CanInstance;
				}
			}

			public sealed class SqlDataSetsStep : WizardStepBase<DataSetCollectionModel>, DataSourceWizard.IBeforeNextStep
			{
				/// <summary>
				/// The data source type from the connection step, kept on the step.
				/// </summary>
				public readonly DataSources DataSource;

				/// <summary>
				/// Each query is validated against the connection string of the connection step, both
				/// with the report parameters substituted at each validation.
				/// </summary>
				public SqlDataSetsStep(ParentViewModel validator, string connectionString, string providerName, DataSources dataSource, Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterViewModel2> parameters)
					: base(new DataSetCollectionModel(validator, selectParameterFn, providerName, q =>
					{
						q.CommandText = ExpressionParameterBinder.EvaluateExpression(q.CommandText, parameters, true);
						return new QueryValidationSettings((string)ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)connectionString, parameters, true), providerName, q);
					}))
				{
					DataSource = dataSource;
					// Adding, removing or editing data sets in the list re-evaluates whether Next
					// is possible.
					ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
				}

				public override bool CanGoNext()
				{
					return ViewModel.DataSets.Items.Any(a => !String.IsNullOrEmpty(a.Query));
				}

				/// <summary>
				/// Same sequence as the XML data set step: validate each data set in turn and stop
				/// silently at the first failure.
				/// </summary>
				public async Task<ConnectionCheckResult> BeforeNext()
				{
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						await dataSet.ValidateAsync();
						if (!dataSet.IsValidated)
						{
							return ConnectionCheckResult.CannotSilentlyInstance;
						}
					}
					return ConnectionCheckResult.CanInstance;
				}
			}

			public sealed class ExcelDataSourceStep : WizardStepBase<DbConnectionViewModel>, DataSourceWizard.IBeforeNextStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private readonly ProviderFactoryHost _service;
				private readonly ParentViewModel _validator;

				public ExcelDataSourceStep(Action<Action<ParameterInfo2>, string> setParamAction, DbProviderFactory factory, IEnumerable<ParameterViewModel2> parameters, ParentViewModel validator, ProviderFactoryHost service)
					: base(new DbConnectionViewModel(setParamAction, factory))
				{
					_parameters = parameters
						?? throw new ArgumentNullException(nameof(parameters));
					_service = service
						?? throw new ArgumentNullException(nameof(service));
					_validator = validator
						?? throw new ArgumentNullException(nameof(validator));
				}
				/// <summary>
				/// Set by LoadSchema and handed to ExcelDataSetsStep when Next builds it.
				/// </summary>
				public DataSchema Schema;

				/// <summary>
				/// Requests the schema for the evaluated Excel connection string, stores it, and
				/// returns whether it is non-null.
				/// </summary>
				public async Task<bool> LoadSchema()
				{
					var dataSource = new DataSource
					{
						ConnectionProperties = new ConnectionProperties
						{
							DataProvider = "EXCEL",
							ConnectString = ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.ConnectionString, _parameters, true),
						},
					};
					Schema = await _service.GetSchemaAsync(dataSource, default(Credentials));
					return Schema != null;
				}

				internal ExpressionInfo Path => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.Path, _parameters, true);

				private bool Validate()
				{
					return !Path.IsNullOrEmpty() && Path.IsValid();
				}

				public override bool CanGoNext()
				{
					return Validate();
				}

				/// <summary>
				/// The checks run in order: empty path, file exists, schema loads. The exception
				/// message is shown if any of them throws.
				/// </summary>
				public async Task<ConnectionCheckResult> BeforeNext()
				{
					if (Path.IsNullOrEmpty())
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle,
							DataBindingWizardResources.ConnectionError,
							DataBindingWizardResources.Error_ExcelPathIsEmpty);
					}
					try
					{
						if (!_validator.ValidateResource((string)Path))
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.ExcelFileNotFound);
						}

						if (!await LoadSchema())
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.Error_CantGetTheExcelSchema);
						}
					}
					catch (Exception ex)
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.ExcelFileConnectionErrorTitle,
							DataBindingWizardResources.ConnectionError,
							ex.Message);
					}

					return ConnectionCheckResult.CanInstance;
				}
			}

			/// <summary>
			/// Data sets built from the Excel schema. The view model starts with one data set, and
			/// each one is validated synchronously when Next or Finish runs.
			/// </summary>
			public sealed class ExcelDataSetsStep : WizardStepBase<SchemaDataSourceViewModel>, DataSourceWizard.IBeforeNextStep
			{
				public ExcelDataSetsStep(ParentViewModel validator, DataSchema schema)
					: base(new SchemaDataSourceViewModel(schema, validator))
				{
					ViewModel.DataSets.AddDataSet();
					ViewModel.DataSets.Items.ListChanged += (_, _) => RaiseCanGoNextChanged();
				}

				public override bool CanGoNext()
				{
					return ViewModel.DataSets.Items.Any(a => !String.IsNullOrEmpty(a.Query));
				}

				/// <summary>
				/// Stops at the first data set whose validation fails, without showing a message.
				/// </summary>
				public Task<ConnectionCheckResult> BeforeNext()
				{
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						dataSet.ValidateViewModel();
						if (!dataSet.IsValidated)
						{
							return Task.FromResult(ConnectionCheckResult.CannotSilentlyInstance);
						}
					}
					return Task.FromResult(ConnectionCheckResult.CanInstance);
				}
			}

			public sealed class JsonDataSourceStep : WizardStepBase<JsonDataSetViewModel>, DataSourceWizard.IBeforeNextStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private readonly ProviderFactoryHost _service;
				private ParentViewModel _validator;

				public JsonDataSourceStep(
					Action<Action<ParameterInfo2>, string> setParamAction,
					IEnumerable<ParameterViewModel2> parameters,
					ParentViewModel validator,
					ProviderFactoryHost service)
					: base(new JsonDataSetViewModel(setParamAction))
				{
					_parameters = parameters
						?? throw new ArgumentNullException(nameof(parameters));
					_service = service
						?? throw new ArgumentNullException(nameof(service));
					_validator = validator
						?? throw new ArgumentNullException(nameof(validator));
				}
				/// <summary>
				/// Set by LoadSchema and handed to ValidatedDataSetsStep when Next builds it.
				/// </summary>
				public DataSchemaResult Schema;

				/// <summary>
				/// Asks the given service for the schema of the evaluated JSON connection string,
				/// using a fixed query text. The result is stored in Schema, and the method returns
				/// whether it is non-null.
				/// </summary>
				public async Task<bool> LoadSchema(ProviderFactoryHost service)
				{
					var dataSource = new DataSource
					{
						ConnectionProperties = new ConnectionProperties
						{
							DataProvider = "JSON",
							ConnectString = ConnectionString,
						},
					};

					Schema = await service.GetSchemaAsync(dataSource, new Query { CommandText = (ExpressionInfo)"$" }, default(Credentials));
					return Schema != null;
				}

				internal ExpressionInfo Path => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.Path, _parameters, true);
				internal ExpressionInfo ConnectionString => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.ConnectionString, _parameters, true);

				public override bool CanGoNext()
				{
					return !Path.IsNullOrEmpty() && Path.IsValid();
				}

				/// <summary>
				/// The checks run in order: empty path, file exists, test connection, schema load.
				/// The first failure or any exception produces the message shown.
				/// </summary>
				public async Task<ConnectionCheckResult> BeforeNext()
				{
					if (Path.IsNullOrEmpty())
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle,
							DataBindingWizardResources.ConnectionError,
							DataBindingWizardResources.Error_JsonPathIsEmpty);
					}
					try
					{
						if (!_validator.ValidateResource((string)Path))
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.Error_JsonFileNotFound);
						}

						var result = await _service.TestConnectionAsync(DataSourceProvider.Json.Provider, (string)ConnectionString, _validator);
						if (result is {IsSuccess: false})
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								result.ErrorMessage);
						}

						if (!await LoadSchema(_service))
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.Error_CantGetTheSchema);
						}
					}
					catch (Exception ex)
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.JsonConnectionTitle,
							DataBindingWizardResources.ConnectionError,
							ex.Message);
					}

					return ConnectionCheckResult.CanInstance;
				}
			}

			/// <summary>
			/// Used after both the JSON file step and the Web API step; the provider name passed in
			/// tells them apart.
			/// </summary>
			public sealed class ValidatedDataSetsStep : WizardStepBase<QueryDataSourceViewModel>, DataSourceWizard.IBeforeNextStep
			{
				/// <summary>
				/// The JSON data sets: as the XML step, with the JSON schema of the connection step.
				/// </summary>
				public ValidatedDataSetsStep(ParentViewModel validator, string connectionString, string providerName, DataSchemaResult schema, Action<Action<ParameterInfo2>, string> selectParameterFn, IEnumerable<ParameterViewModel2> parameters)
					: base(new QueryDataSourceViewModel(validator, selectParameterFn, q =>
					{
						q.CommandText = ExpressionParameterBinder.EvaluateExpression(q.CommandText, parameters, true);
						return new QueryValidationSettings((string)ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)connectionString, parameters, true), providerName, q);
					}))
				{
					ViewModel.QueryEditor.LoadSchema(schema);
					ViewModel.DataSets.AddCommand?.Execute(null);
					ViewModel.DataSets.Items.ListChanged += (sender, args) => RaiseCanGoNextChanged();
				}

				public override bool CanGoNext()
				{
					return ViewModel.DataSets.Items.Any(a => !String.IsNullOrEmpty(a.Query));
				}

				public async Task<ConnectionCheckResult> BeforeNext()
				{
					foreach (var dataSet in ViewModel.DataSets.Items)
					{
						await dataSet.ValidateAsync();
						if (!dataSet.IsValidated)
						{
							return ConnectionCheckResult.CannotSilentlyInstance;
						}
					}
					return ConnectionCheckResult.CanInstance;
				}
			}

			/// <summary>
			/// Implements both the settings provider and the before-next check. BeforeNextAsync
			/// therefore first tests the connection through TestConnectionVm, and then loads the
			/// schema here.
			/// </summary>
			public sealed class JsonApiDataSourceStep : WizardStepBase<WebApiConnectionViewModel>, IConnectionSettingsProvider, IBeforeNextStep
			{
				private IEnumerable<ParameterViewModel2> _parameters;
				private ProviderFactoryHost _services;

				public JsonApiDataSourceStep(
					Action<Action<ParameterInfo2>, string> setParamAction,
					IEnumerable<ParameterViewModel2> parameters,
					ProviderFactoryHost services) :
					base(new WebApiConnectionViewModel(setParamAction))
				{
					_parameters = parameters
						?? throw new ArgumentNullException(nameof(parameters));
					_services = services
						?? throw new ArgumentNullException(nameof(services));
				}
				public TestConnectionSettings Settings
				{
					get
					{
						return new TestConnectionSettings(
							(string)ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)this.ViewModel.ConnectionString, _parameters, true),
							DataSourceProvider.JsonAPI);
					}
				}
				public DataSchemaResult Schema;

				internal ExpressionInfo Url => ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.Url, _parameters, true);
				/// <summary>
				/// False when the header collection is null or empty; BeforeNextAsync uses this to
				/// choose how to encode the connection string.
				/// </summary>
				internal bool HasHeaders => ViewModel.HttpHeaders != null && ViewModel.HttpHeaders.Count > 0;

				public override bool CanGoNext()
				{
					return !Url.IsNullOrEmpty() && Url.IsValid();
				}

				/// <summary>
				/// Synchronous schema request. The result is stored in Schema for the following
				/// data set step, and the method returns whether it is non-null.
				/// </summary>
				public bool LoadSchema(SchemaProvider service)
				{
					var dataSource = new DataSource
					{
						ConnectionProperties = new ConnectionProperties
						{
							DataProvider = "JSON",
							ConnectString = ExpressionParameterBinder.EvaluateExpression((ExpressionInfo)ViewModel.ConnectionString, _parameters, true),
						},
					};

					Schema = service.GetSchema(dataSource, new Query { CommandText = (ExpressionInfo)"$" }, default(Credentials));
					return Schema != null;
				}

				public async Task<ConnectionCheckResult> BeforeNext()
				{
					if (Url.IsNullOrEmpty())
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle,
							DataBindingWizardResources.ConnectionError,
							DataBindingWizardResources.Error_UrlIsEmpty);
					}
					try
					{
						// The synchronous schema load runs on a thread pool thread, and its
						// exceptions reach the catch below through the await.
						var result = await Task.Run(() => LoadSchema(_services.SchemaProvider));
						if (!result)
						{
							return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle,
								DataBindingWizardResources.ConnectionError,
								DataBindingWizardResources.Error_CantGetTheSchema);
						}
					}
					catch (Exception ex)
					{
						return ConnectionCheckResult.CannotInstance(DataBindingWizardResources.WebApiRequestErrorTitle,
							DataBindingWizardResources.ConnectionError,
							ex.Message);
					}

					return ConnectionCheckResult.CanInstance;
				}
			}
		}

		#region classes
		/// <summary>
		/// The three outcomes of a step's BeforeNext. Success and silent failure are shared
		/// singletons, while each failure that carries a message is a new FailureResult.
		/// </summary>
		internal abstract class ConnectionCheckResult
		{
			/// <summary>
			/// Provide step can't go next, but information must be provided to the user
			/// </summary>
			public static ConnectionCheckResult CannotInstance(string title, string message, string details)
				=> new FailureResult(title, message, details);

			protected ConnectionCheckResult()
			{
			}

			public static readonly ConnectionCheckResult CanInstance = new CanInstanceResult();
			public static readonly ConnectionCheckResult CannotSilentlyInstance = new SilentFailureResult();

			public class CanInstanceResult : ConnectionCheckResult
			{
				public CanInstanceResult()
				{
				}
			}

			/// <summary>
			/// Provide step can't go next, but nothing is provided to the user
			/// </summary>
			public class SilentFailureResult : ConnectionCheckResult
			{
				public SilentFailureResult()
				{
				}
			}

			/// <summary>
			/// Holds the texts that ShowError passes to the info panel when BeforeNextAsync
			/// receives this result.
			/// </summary>
			public class FailureResult : ConnectionCheckResult
			{
				public string Title;
				public string Message;
				public string Details;

				public FailureResult(string title, string message, string details)
				{
					Title = title;
					Message = message;
					Details = details;
				}
			}
		}
		#endregion
	}
}
