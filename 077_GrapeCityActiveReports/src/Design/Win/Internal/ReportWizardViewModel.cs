/*
 * Drives a step-by-step report creation wizard: the user picks a report type, then page settings,
 * a data source kind, its connection and its data sets, and then control passes to a separate
 * data-region wizard. TryGetNextStep builds the following step from the runtime type of the wizard
 * manager's current step. BeforeNextAsync runs SaveStepResult, which copies what the current step
 * collected into the shared DataSourceWizardModel. Steps that supply connection settings are
 * tested before the wizard can move on, and each connection state change is turned into a success
 * or error alert. One parameter collection is shared by the steps, the validator and the
 * expression builder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using gcav = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using DataSource = GrapeCity.ActiveReports.PageReportModel.DataSource;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using static GrapeCity.ActiveReports.Design.DataBindingWizard.DataBindingWizardResources;

	internal class ReportWizardViewModel : ActiveModel, IStepViewModel, IFinishFilter, IWizardContext2
	{
		/// <summary>
		/// Source of the current step and of the navigation and finish commands. The constructor
		/// throws if the service does not supply it, so it is never null afterwards.
		/// </summary>
		private WizardManager _wizardManager;
		/// <summary>
		/// Converts connection strings typed into steps into expression values, working against the
		/// shared Parameters.Items.
		/// </summary>
		private ExpressionBuilder2 _expressionBuilder;
		private IWizardDataService _services;
		private ReportWizardOptions _settings;
		/// <summary>
		/// The same object as _wizardManager, used through AlertManager to show, hide and suppress
		/// messages.
		/// </summary>
		private AlertManager _alertManager;

		/// <summary>
		/// Passed to connection and data-set steps when they are created. The field's value at that
		/// moment is what each step receives, so a later assignment does not reach steps already
		/// built.
		/// </summary>
		public Action<Action<ParameterInfo>, string> SetParameter;
		/// <summary>
		/// Passed only to the four SQL connection steps.
		/// </summary>
		public Action<AdvancedOptionsModel, string> AdvancedOptions;
		public WizardModel2.IWizardStep<INotifyPropertyChanged> FirstStep { get; private set; }
		public DataSourceWizardModel Model { get; }
		public ParameterCollection2 Parameters { get; }
		public ConnectionViewModel TestConnectionVm { get; }
		/// <summary>
		/// Every decision in this class branches on the runtime type of this step.
		/// </summary>
		private WizardModel2.IWizardStep<INotifyPropertyChanged> CurrentStep => _wizardManager?.CurrentStep;
		public IDataSetValidator Validator { get; set; }
		/// <summary>
		/// Non-null only while the current step's view model implements IDataSetsProvider.
		/// </summary>
		IEnumerable<IDataSetInfo> IWizardContext2.DataSets => (CurrentStep?.ViewModel as WizardModel2.IDataSetsProvider)?.DataSets;
		IEnumerable<INamedItem> IWizardContext2.Parameters => Parameters.Items;
		IReportWizardModel IStepViewModel.Model => Model;

		public ReportWizardViewModel(IWizardDataService services, ReportWizardOptions settings)
		{
			_settings = settings;
			_services = services;
			// Fails immediately, because every navigation member depends on the manager.
			_wizardManager = _services.WizardManager ?? throw new NullReferenceException("WizardManager service not set.");
			_alertManager = _wizardManager as AlertManager;

			// The manager viewed as BusyStateUpdater, shared by the validator and the connection
			// tester.
			var detailedErrors = _wizardManager as BusyStateUpdater;

			Model = new DataSourceWizardModel();
			// These lambdas read Parameters and Model when they are invoked, not now. That is why
			// they may refer to Parameters, which is only assigned on the next statement.
			Validator = new DataBindingValidator(_alertManager, detailedErrors, _services, this, () => Parameters.Items, () => Model.IsIntegratedSecurity);

			// Needs the validator, so the validator has to be created first.
			Parameters = new ParameterCollection2(Validator);
			_expressionBuilder = new ParameterExpressionBuilder(Parameters.Items);
			// The settings lambda is evaluated on every test, so it always tests the step that is
			// current at that time. It yields null when that step supplies no connection settings.
			TestConnectionVm = new ConnectionViewModel(services, detailedErrors, () => (CurrentStep as WizardModel2.IConnectionSettingsProvider)?.Settings, Validator);
			// Converts each change of ConnectionState into the matching alert.
			TestConnectionVm.Listen(m => m.ConnectionState, () =>
			{
				switch (TestConnectionVm.ConnectionState)
				{
					// Any state not listed leaves the current alerts as they are.
					default:
						return;
					case gcav.ConnectionState.Connected:
						// The Web API step gets its own success text; every other step gets the
						// SQL one.
						_alertManager.ShowSuccess(
							CurrentStep is WizardModel2.WizardSteps.WebApiConnection ? WebApiRequestSuccess : SqlConnectionSuccess);
						break;
					case gcav.ConnectionState.Error:
						// The error title depends on the concrete step type. Any step not listed
						// falls back to the generic title.
						switch (CurrentStep)
						{
							case WizardModel2.WizardSteps.WebApiConnection _:
								_alertManager.ShowError(WebApiConnectionTitle, WebRequestConnectionError,
									TestConnectionVm.ConnectionError);
								break;
							case WizardModel2.WizardSteps.SqlConnection<MsSqlViewModel> _:
								_alertManager.ShowError(MSSQLConnectionTitle, SqlConnectionError,
									TestConnectionVm.ConnectionError);
								break;
							case WizardModel2.WizardSteps.SqlConnection<MySqlViewModel> _:
								_alertManager.ShowError(MySqlConnectionTitle, SqlConnectionError,
									TestConnectionVm.ConnectionError);
								break;
							case WizardModel2.WizardSteps.SqlConnection<PostgreSqlViewModel> _:
								_alertManager.ShowError(PostgreSQLConnectionTitle, SqlConnectionError,
									TestConnectionVm.ConnectionError);
								break;
							case WizardModel2.WizardSteps.SqlConnection<SqliteViewModel> _:
								_alertManager.ShowError(SQLiteConnectionTitle, SqlConnectionError,
									TestConnectionVm.ConnectionError);
								break;
							default:
								_alertManager.ShowError(ConnectionError, SqlConnectionError,
									TestConnectionVm.ConnectionError);
								break;
						}

						break;
					// Reset and in-progress states clear an old message. The reset happens on
					// every step change through SubscribeToChanges.
					case gcav.ConnectionState.Unknown:
					case gcav.ConnectionState.InProgress:
						_alertManager.HideInfo();
						break;
				}
			});

			// Must run last, because SubscribeToChanges uses TestConnectionVm and Validator.
			Initialize();
		}

		/// <summary>
		/// Shows the generic title until the report type step is left behind. After that the title
		/// follows Model.ReportType, which is set only when SaveStepResult handles the NewReport
		/// step.
		/// </summary>
		public string GetFormTitle()
		{
			if (CurrentStep == null || CurrentStep is WizardModel2.WizardSteps.NewReport)
				return Title;
			switch (Model.ReportType)
			{
				case gcav.ReportWizardReportType.Section:
					return NewSectionReportDialogTitle;
				case gcav.ReportWizardReportType.RdlDashboard:
					return NewRdlxDashboardDialogTitle;
				case gcav.ReportWizardReportType.Page:
					return NewPageReportDialogTitle;
				case gcav.ReportWizardReportType.RdlMultiSection:
					return NewRdlxReportDialogTitle;
				case gcav.ReportWizardReportType.SampleReport:
					return SelectSampleReportTitle;
				default:
					return Title;
			}
		}

		/// <summary>
		/// A Section report skips the remaining steps. The finish command fires with SectionNext,
		/// and returning false refuses normal navigation.
		/// </summary>
		public bool CanGoNext()
		{
			if (Model.ReportType == gcav.ReportWizardReportType.Section)
			{
				_wizardManager.FinishCmd.Execute(WizardModel2.FinishState.SectionNext);
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returning to the data source step drops the parameters and the chosen source, so they
		/// are not carried into a different source choice.
		/// </summary>
		public void BeforeGoBack(WizardModel2.IWizardStep<INotifyPropertyChanged> stepToExecute)
		{
			if (stepToExecute is WizardModel2.WizardSteps.DataSource)
			{
				Parameters?.Clear();
				Model.DataSource = null;
			}
		}

		/// <summary>
		/// Gatekeeper for moving forward. It tests connection steps first, then asks the manager,
		/// then saves the step's result.
		/// </summary>
		public async Task<bool> BeforeNextAsync()
		{
			if (CurrentStep is WizardModel2.IConnectionSettingsProvider)
			{
				// The success alert is muted during this automatic test and unmuted after it, so
				// only a failure is shown.
				_alertManager.SuppressSuccessMsg(true);
				await TestConnectionVm.TestConnectionAsync();
				_alertManager.SuppressSuccessMsg(false);
				// Any outcome other than Connected keeps the user on the step, for example Error.
				if (TestConnectionVm.ConnectionState != gcav.ConnectionState.Connected)
					return false;
			}

			// Because && short-circuits, SaveStepResult runs only when the manager allows the
			// move. SaveStepResult itself always returns true.
			return await _wizardManager.BeforeNextAsync() && SaveStepResult();
		}

		/// <summary>
		/// Copies the parameters and, when finishing from the page settings step, its settings, so
		/// a finish from there still records them.
		/// </summary>
		public WizardModel2.FinishState BeforeFinish(WizardModel2.FinishState state)
		{
			Model.Parameters = Parameters.Items;
			if (CurrentStep is WizardModel2.WizardSteps.PageSettingsStep pageSettingsStep)
			{
				Model.PageSettings = pageSettingsStep.PageSettings;
			}
			// If Section is chosen on the first step, the requested state is replaced with
			// SectionNext.
			if (CurrentStep is WizardModel2.WizardSteps.NewReport newReport && newReport.ViewModel.ReportType == gcav.ReportWizardReportType.Section)
			{
				return WizardModel2.FinishState.SectionNext;
			}

			return state;
		}

		/// <summary>
		/// Handed to the sample report view model. It fires the common finish only if the command
		/// currently allows it.
		/// </summary>
		private void FinishAction()
		{
			if (_wizardManager.FinishCmd.CanExecute(WizardModel2.FinishState.CommonFinish))
			{
				_wizardManager.FinishCmd.Execute(WizardModel2.FinishState.CommonFinish);
			}
		}

		/// <summary>
		/// Builds a fresh step object on each call from the current step's type. It returns false
		/// when step is null: no data source selected, a custom connection, a sample report step,
		/// an unknown step, or a data-region wizard with no active view model.
		/// </summary>
		public bool TryGetNextStep(out WizardModel2.IWizardStep<INotifyPropertyChanged> step)
		{
			switch (CurrentStep)
			{
				case WizardModel2.WizardSteps.NewReport newReport:
					if (newReport.ViewModel.ReportType == gcav.ReportWizardReportType.SampleReport)
					{
						step = new WizardModel2.WizardSteps.SampleReportStep(new SampleReportsViewModel(_services.SampleReportsProvider, FinishAction));
					}
					else
					{
						step = new WizardModel2.WizardSteps.PageSettingsStep(new PageSettingsModel2(Model.ReportType));
					}
					break;
				case WizardModel2.WizardSteps.PageSettingsStep _:
					// The data source step factory receives the configured providers and the
					// manager's NextCmd.
					step = new WizardModel2.WizardSteps.DataSource(new DataSourceStepFactory(_settings.DataProviders, _wizardManager.NextCmd));
					break;
				case WizardModel2.WizardSteps.DataSource dataSource:
					var ds = dataSource.ViewModel.SelectedDataSource;
					if (ds == null)
					{
						step = null;
						break;
					}
					// An unlisted source type throws, with the type's name as the parameter name.
					switch (ds.Type)
					{
						case DataSources.CSV:
							step = new WizardModel2.WizardSteps.CsvConnection(SetParameter, Parameters.Items, Validator, _services);
							break;
						case DataSources.XML:
							step = new WizardModel2.WizardSteps.XmlConnection(SetParameter, Parameters.Items, Validator, _services);
							break;
						case DataSources.Object:
							step = new WizardModel2.WizardSteps.ObjectConnection(_services.PackageService);
							break;
						case DataSources.Json:
							step = new WizardModel2.WizardSteps.JsonConnection(SetParameter, Parameters.Items, Validator, _services);
							break;
						case DataSources.JsonAPI:
							step = new WizardModel2.WizardSteps.WebApiConnection(SetParameter, Parameters.Items, _services);
							break;
						case DataSources.Custom:
							step = new WizardModel2.WizardSteps.CustomConnection();
							break;
						case DataSources.XLS:
							// Excel, MySQL, PostgreSQL and SQLite steps get a provider factory
							// looked up by ds.Provider. The MSSQL step does not.
							step = new WizardModel2.WizardSteps.ExcelConnection(SetParameter, _services.GetFactory(ds.Provider),
								Parameters.Items, Validator, _services);
							break;
						case DataSources.MSSQLServer:
							step = WizardModel2.WizardSteps.MsSqlConnection(SetParameter, AdvancedOptions,
								_services.PackageService, _settings.AllowsStringsFromConfig, Parameters.Items);
							break;
						case DataSources.MySQL:
							step = WizardModel2.WizardSteps.MySqlConnection(SetParameter, AdvancedOptions,
								_services.PackageService, _settings.AllowsStringsFromConfig,
								_services.GetFactory(ds.Provider), Parameters.Items);
							break;
						case DataSources.PostgreSQL:
							step = WizardModel2.WizardSteps.PgSqlConnection(SetParameter, AdvancedOptions,
								_services.PackageService, _settings.AllowsStringsFromConfig,
								_services.GetFactory(ds.Provider), Parameters.Items);
							break;
						case DataSources.SQLite:
							step = WizardModel2.WizardSteps.SqliteConnection(SetParameter, AdvancedOptions,
								_services.PackageService, _settings.AllowsStringsFromConfig,
								_services.GetFactory(ds.Provider), Parameters.Items);
							break;
						default:
							throw new ArgumentOutOfRangeException(ds.Type.ToString());
					}

					break;
				case WizardModel2.WizardSteps.ExcelConnection connection:
					step = new WizardModel2.WizardSteps.ExcelDataSets(Validator, connection.Schema);
					break;
				case WizardModel2.WizardSteps.JsonConnection connection:
					// Reads Model.ConnectionString as it stands, meaning the value SaveStepResult
					// stored last.
					step = new WizardModel2.WizardSteps.JsonDataSets(Validator, Model.ConnectionString, DataSourceDescriptor.Json.Provider,
						connection.Schema, SetParameter, Parameters.Items);
					break;
				case WizardModel2.WizardSteps.WebApiConnection connection:
					// Unlike the JSON file case, the provider comes from the connection step's
					// settings and not from the fixed Json descriptor.
					step = new WizardModel2.WizardSteps.JsonDataSets(Validator, Model.ConnectionString,
						connection.Settings.DataSource.Provider, connection.Schema, SetParameter, Parameters.Items);
					break;
				case WizardModel2.WizardSteps.XmlConnection connection:
					step = new WizardModel2.WizardSteps.XmlDataSets(Validator, DataSourceDescriptor.XML.Provider,
						connection.Schema, SetParameter, Parameters.Items, Model.ConnectionString);
					break;
				case WizardModel2.WizardSteps.CsvConnection connection:
					step = new WizardModel2.WizardSteps.CsvDataSets(Validator, connection, _services.ServiceProvider, _alertManager);
					break;
				case WizardModel2.WizardSteps.SqlConnection<PostgreSqlViewModel> connection:
					// The SQL data-set step reuses the settings the connection step was tested
					// with.
					step = GetSqlDataSetsStep(connection.Settings);
					break;
				case WizardModel2.WizardSteps.SqlConnection<SqliteViewModel> connection:
					step = GetSqlDataSetsStep(connection.Settings);
					break;
				case WizardModel2.WizardSteps.SqlConnection<MsSqlViewModel> connection:
					step = GetSqlDataSetsStep(connection.Settings);
					break;
				case WizardModel2.WizardSteps.SqlConnection<MySqlViewModel> connection:
					step = GetSqlDataSetsStep(connection.Settings);
					break;
				case WizardModel2.WizardSteps.ObjectConnection connection:
					step = new WizardModel2.WizardSteps.ObjectDataSets(connection, _services.PackageService);
					break;
				// Every data-set step ends this wizard's own chain. Its successor is the first
				// step of a newly added data-region view model.
				case WizardModel2.WizardSteps.ExcelDataSets _:
				case WizardModel2.WizardSteps.JsonDataSets _:
				case WizardModel2.WizardSteps.XmlDataSets _:
				case WizardModel2.WizardSteps.CsvDataSets _:
				case WizardModel2.WizardSteps.SqlDataSets _:
				case WizardModel2.WizardSteps.ObjectDataSets _:
					step = GetAddDataRegionStep();
					break;
				default:
					step = null;
					break;
			}

			return step != null;
		}

		/// <summary>
		/// Stores the current step's output in Model. Steps not listed store nothing, and the
		/// method always reports success.
		/// </summary>
		private bool SaveStepResult()
		{
			switch (CurrentStep)
			{
				case WizardModel2.WizardSteps.NewReport newReport:
					Model.ReportType = newReport.ViewModel.ReportType;
					break;
				case WizardModel2.WizardSteps.SampleReportStep sampleReportStep:
					Model.SampleReport = sampleReportStep.ViewModel.SelectedReport;
					break;
				case WizardModel2.WizardSteps.PageSettingsStep pageSettingsStep:
					Model.PageSettings = pageSettingsStep.PageSettings;
					break;
				case WizardModel2.WizardSteps.DataSource dataSource:
					var ds = dataSource.ViewModel.SelectedDataSource;
					// With no selection, the earlier Model.DataSource is kept.
					if (ds == null)
						break;
					Model.DataSource = ds;
					break;
				case WizardModel2.WizardSteps.JsonConnection jsonConnection:
					// JSON and XML strings are built with Default encoding. Excel, CSV and SQL
					// strings use Quotes. The Web API string uses Quotes only when the request has
					// headers.
					Model.ConnectionString = (string) _expressionBuilder.BuildExpressionValue(
						jsonConnection.ViewModel.ConnectionString, gcav.Common.EncodingParameters.Default);
					break;
				case WizardModel2.WizardSteps.ExcelConnection excelConnection:
					Model.ConnectionString = (string) _expressionBuilder.BuildExpressionValue(
						excelConnection.ViewModel.ConnectionString, gcav.Common.EncodingParameters.Quotes);
					break;
				case WizardModel2.WizardSteps.CsvConnection csvConnection:
					Model.ConnectionString = (string) _expressionBuilder.BuildExpressionValue(
						csvConnection.ViewModel.ConnectionString, gcav.Common.EncodingParameters.Quotes);
					break;
				case WizardModel2.WizardSteps.XmlConnection xmlConnection:
					Model.ConnectionString = (string) _expressionBuilder.BuildExpressionValue(
						xmlConnection.ViewModel.ConnectionString, gcav.Common.EncodingParameters.Default);
					break;
				case WizardModel2.WizardSteps.ObjectConnection _:
					break;
				case WizardModel2.WizardSteps.WebApiConnection webApiConnection:
					Model.ConnectionString = (string) _expressionBuilder.BuildExpressionValue(
						webApiConnection.ViewModel.ConnectionString, webApiConnection.HasHeaders
							? gcav.Common.EncodingParameters.Quotes
							: gcav.Common.EncodingParameters.Default);
					break;
				case WizardModel2.WizardSteps.ISqlConnection sqlConnection:
					// A connection taken from configuration is stored by name.
					// CreateDataSourceFromCurrentSettings gives a non-empty ConnectionName
					// priority over ConnectionString.
					if (sqlConnection.FromConfig)
					{
						Model.ConnectionName = sqlConnection.ConnectionStringName;
					}
					else if (sqlConnection.DsViewModel != null)
					{
						Model.ConnectionString =
							(string) _expressionBuilder.BuildExpressionValue(
								sqlConnection.DsViewModel.ConnectionExpression?.ToString(),
								gcav.Common.EncodingParameters.Quotes);
						// True only when the view model is a WindowsAuthExpression whose
						// IsWindowsAuth flag is set. Any other view model yields false.
						Model.IsIntegratedSecurity = sqlConnection.DsViewModel is WindowsAuthExpression windowsAuth && windowsAuth.IsWindowsAuth;
					}

					break;
				case WizardModel2.WizardSteps.ExcelDataSets dataSets:
					Model.DataSets = dataSets.ViewModel.DataSets.Items.Select(r => new DataSetNode
						{DataSetName = r.DataSetName, CommandText = r.Query}).ToArray();
					break;
				case WizardModel2.WizardSteps.JsonDataSets dataSets:
					Model.DataSets = CreateDataSets(dataSets.ViewModel.DataSets.Items);
					break;
				case WizardModel2.WizardSteps.XmlDataSets dataSets:
					Model.DataSets = dataSets.ViewModel.DataSets.Items.Select(r => new DataSetNode
					{
						DataSetName = r.DataSetName,
						CommandText = r.Query,
						QueryParameters = r.QueryParameters
					}).ToArray();
					break;
				case WizardModel2.WizardSteps.CsvDataSets dataSets:
					// The CSV connection string is taken again from the data-sets step, which
					// overwrites the value saved by the connection step. CSV always produces
					// exactly one data set.
					Model.ConnectionString = (string) _expressionBuilder.BuildExpressionValue(dataSets.ConnectionString,
						gcav.Common.EncodingParameters.Quotes);
					Model.DataSets = new[] {new DataSetNode {DataSetName = dataSets.ViewModel.DataSetName}};
					break;
				// IsTextType maps to Text; anything else is saved as StoredProcedure.
				case WizardModel2.WizardSteps.SqlDataSets dataSets:
					Model.DataSets = dataSets.ViewModel.DataSets.Items.Select(r => new DataSetNode
					{
						DataSetName = r.DataSetName,
						CommandText = r.Query,
						QueryParameters = r.QueryParameters,
						CommandType = r.IsTextType
							? GrapeCity.ActiveReports.PageReportModel.QueryCommandType.Text
							: GrapeCity.ActiveReports.PageReportModel.QueryCommandType.StoredProcedure
					}).ToArray();
					break;
				case WizardModel2.WizardSteps.ObjectDataSets dataSets:
					Model.DataSets = dataSets.ViewModel.CreateDataSets().ToArray();
					break;
			}

			return true;
		}

		/// <summary>
		/// Keeps only the name and query of each item; query parameters are not copied. An empty
		/// input gives an empty array.
		/// </summary>
		private static DataSetNode[] CreateDataSets(IEnumerable<QueryViewModel> items)
		{
			var res = new List<DataSetNode>();
			foreach (var item in items)
			{
				var dataSetInfo = new DataSetNode()
				{
					DataSetName = item.DataSetName,
					CommandText = item.Query
				};
				res.Add(dataSetInfo);

			}
			return res.ToArray();
		}

		/// <summary>
		/// Registers a new data-region view model with the manager on every call and returns its
		/// first step. A null here makes TryGetNextStep return false.
		/// </summary>
		private WizardModel2.IWizardStep<INotifyPropertyChanged> GetAddDataRegionStep()
		{
			var vm = WizardViewModelFactory.CreateDataRegionWizardViewModel(_services, Model.DataSets,
				CreateDataSourceFromCurrentSettings(), _expressionBuilder, Parameters.Items);
			_wizardManager.AddViewModel(vm);
			return _wizardManager.ActiveViewModel?.FirstStep;
		}

		private WizardModel2.WizardSteps.SqlDataSets GetSqlDataSetsStep(WizardModel2.TestConnectionSettings settings)
		{
			return new WizardModel2.WizardSteps.SqlDataSets(Validator, settings.ConnectionString,
				settings.DataSource.Provider, settings.DataSource.Type, SetParameter, Parameters.Items);
		}

		/// <summary>
		/// Turns the saved model into a PageReportModel data source. For example, ConnectionName
		/// "X" gives ConnectString "X" with type ConnectionName. An empty name gives
		/// ConnectionString with ExpressionOnly. Model.DataSource must already be set, because its
		/// Provider is read.
		/// </summary>
		private DataSource CreateDataSourceFromCurrentSettings()
		{
			var src = new DataSource();
			src.ConnectionProperties = new GrapeCity.ActiveReports.PageReportModel.ConnectionProperties
			{
				ConnectString = string.IsNullOrEmpty(Model.ConnectionName) ? Model.ConnectionString : Model.ConnectionName,
				ConnectStringType = string.IsNullOrEmpty(Model.ConnectionName)
					? GrapeCity.ActiveReports.PageReportModel.ConnectStringType.ExpressionOnly
					: GrapeCity.ActiveReports.PageReportModel.ConnectStringType.ConnectionName,
				DataProvider = Model.DataSource.Provider,
				IntegratedSecurity = Model.IsIntegratedSecurity
			};
			return src;
		}

		/// <summary>
		/// On every step change, connection and validation state are reset to Unknown. This clears
		/// stale results and any shown message. The test button is visible only on steps that
		/// supply connection settings.
		/// </summary>
		private void SubscribeToChanges()
		{
			_wizardManager.Listen(x => x.CurrentStep, _ =>
			{
				TestConnectionVm.ConnectionState = gcav.ConnectionState.Unknown;
				TestConnectionVm.TestConnectionButtonVisible = CurrentStep is WizardModel2.IConnectionSettingsProvider;
				Validator.ValidationState = gcav.ValidationState.Unknown;
			});
		}

		/// <summary>
		/// The report type picker becomes the first step. Each button's Next advances through
		/// NextCmd, except for a Section report, where it does nothing.
		/// </summary>
		private void Initialize()
		{
			var viewModel = new ReportTypeButtonGroup(_settings.ReportTypes);
			FirstStep = new WizardModel2.WizardSteps.NewReport(viewModel);

			foreach (var vm in viewModel.ButtonsVM)
			{
				vm.Next = new DelegateCommand(() =>
				{
					if (viewModel.ReportType != gcav.ReportWizardReportType.Section)
						_wizardManager.NextCmd.Execute(null);
				});
			}

			SubscribeToChanges();
		}
	}
}
