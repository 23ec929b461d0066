/*
 * Drives the report-creation wizard by choosing the step that follows the current one, copying
 * each step's choices into a shared WizardModel, and reporting connection-test outcomes through
 * the alert manager. The wizard manager owns the step stack and the current step, and this class
 * answers its navigation hooks: CanGoNext, BeforeNextAsync, TryGetNextStep, BeforeGoBack,
 * BeforeFinish and BeforeCancel. BeforeNextAsync tests the connection when the step offers one,
 * saves the step result into Model and, on a data sets step, loads fields. TryGetNextStep reads
 * values such as ReportType and ConnectionString back out of Model. Parameters.Items, the
 * Validator and the expression builder are single instances handed to many of the steps, so
 * parameter edits made in one step are visible in the others.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Helpers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.DataRegion.Providers;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager.Step;
using ConnectionProperties = GrapeCity.ActiveReports.PageReportModel.ConnectionProperties;
using DataSource = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager.Step.DataSource;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class ReportWizardViewModel : ActiveModel, IWizardViewModel, IViewModelWithFinishChecks, IValidationHost
    {
        /// <summary>
        /// Required. The constructor throws if the service does not provide it, and it is also cast
        /// to IAlertManager and IStateUpdater.
        /// </summary>
        private IWizardManager _wizardManager;
        /// <summary>
        /// Built over the same Parameters.Items collection, so it turns connection strings into
        /// expression values using the current parameter list.
        /// </summary>
        private IExpressionBuilder _expressionBuilder;
        private IReportWizardService _services;
        private ReportWizardSettings _settings;
        /// <summary>
        /// Is the wizard manager itself seen as IAlertManager; the cast gives null when the manager
        /// does not implement that interface.
        /// </summary>
        private IAlertManager _alertManager;

        /// <summary>
        /// Get or set funcs to sets report parameters
        /// </summary>
        public Action<Action<ParameterInfo>, string> SetParameter;

        /// <summary>
        /// Get or set funcs to open Advanced Connection string options
        /// </summary>
        public Action<ConnectionStringKeysViewModel, string> AdvancedOptions;

        /// <summary>
        /// Current step (wizard step)
        /// </summary>
        private IStep<INotifyPropertyChanged> CurrentStep
        {
            // Null when there is no wizard manager.
            get { return _wizardManager?.CurrentStep; }
        }

        /// <summary>
        /// DataBinding Wizard Validator
        /// </summary>
        public IValidator Validator { get; set; }

        /// <summary>
        /// Yields the data sets of the current step only when its view model implements
        /// IStepWithDataSets; otherwise it yields null.
        /// </summary>
        IEnumerable<IDataSetViewModel> IValidationHost.DataSets
        {
            get { return (CurrentStep?.ViewModel as IStepWithDataSets)?.DataSets; }
        }

        /// <summary>
        /// Exposes the shared parameter list to validation.
        /// </summary>
        IEnumerable<IParameterViewModel> IValidationHost.Parameters => Parameters.Items;

        /// <summary>
        /// Explicit interface implementation that returns the concrete WizardModel.
        /// </summary>
        IWizardModel IWizardViewModel.Model => Model;

        /// <summary>
        /// 1-st step of the wizard
        /// </summary>
        public IStep<INotifyPropertyChanged> FirstStep { get; private set; }

        /// <summary>
        /// WizardModel for current wizard 
        /// </summary>
        public WizardModel Model { get; }

        /// <summary>
        /// TestConnection ViewModel
        /// </summary>
        public TestConnectionViewModel TestConnectionVm { get; }

        /// <summary>
        /// Parameters page of wizard
        /// </summary>
        public ParametersViewModel Parameters { get; }

        /// <summary>
        /// Construction order matters. Model exists before the Validator, and the Validator reads
        /// Parameters and Model only through lambdas, so it can be created before Parameters is
        /// assigned. The expression builder and the test connection view model are created after
        /// Parameters, because they take its Items directly.
        /// </summary>
        public ReportWizardViewModel(IReportWizardService services, ReportWizardSettings settings)
        {
            _settings = settings;
            _services = services;
            // A missing WizardManager service stops construction with NullReferenceException.
            _wizardManager = _services.WizardManager ?? throw new NullReferenceException("WizardManager service not set.");
            _alertManager = _wizardManager as IAlertManager;

            var stateUpdater = _wizardManager as IStateUpdater;

            Model = new WizardModel();
            // The lambdas are evaluated on each validation, so they see the current parameters and
            // integrated-security flag rather than the values at construction time.
            Validator = new Validator(_alertManager, stateUpdater, _services, this,
                () => Parameters.Items, () => Model.IsIntegratedSecurity);
            Parameters = new ParametersViewModel(Validator);
            _expressionBuilder = new ParametersExpressionBuilder(Parameters.Items);

            // The settings lambda is re-read on every test, so it follows whichever step is
            // current and yields null when that step has no test connection.
            TestConnectionVm = new TestConnectionViewModel(services, stateUpdater, () => (CurrentStep as IStepWithTestConnection)?.Settings, Validator);

            // Runs on every ConnectionState change and turns the new state into a success message,
            // an error message or a hidden info bar.
            TestConnectionVm.Listen(m => m.ConnectionState, () =>
            {
                var state = TestConnectionVm.ConnectionState;
                switch (state)
                {
                    case ConnectionState.Connected:
                        // Web API steps get a request-success message, and all other steps get the
                        // SQL connection message.
                        if (CurrentStep is WebApiConnection)
                            _alertManager.ShowSuccess(DataBindingWizardResources.WebApiRequestSuccess);
                        else
                            _alertManager.ShowSuccess(DataBindingWizardResources.SqlConnectionSuccess);
                        break;
                    case ConnectionState.Error:
                        // Picks the error title from the concrete step type, checked in the order
                        // written. The default title covers any other step that can test a
                        // connection, such as CSV or Excel.
                        switch (CurrentStep)
                        {
                            case WebApiConnection _:
                                _alertManager.ShowError(
                                    DataBindingWizardResources.WebApiConnectionTitle,
                                    DataBindingWizardResources.WebRequestConnectionError,
                                    TestConnectionVm.ConnectionError);
                                break;
                            case SqlConnection<MsSqlConnectionViewModel> _:
                                _alertManager.ShowError(
                                    DataBindingWizardResources.MSSQLConnectionTitle,
                                    DataBindingWizardResources.SqlConnectionError,
                                    TestConnectionVm.ConnectionError);
                                break;
                            case SqlConnection<MySqlConnectionViewModel> _:
                                _alertManager.ShowError(
                                    DataBindingWizardResources.MySqlConnectionTitle,
                                    DataBindingWizardResources.SqlConnectionError,
                                    TestConnectionVm.ConnectionError);
                                break;
                            case SqlConnection<PgSqlConnectionViewModel> _:
                                _alertManager.ShowError(
                                    DataBindingWizardResources.PostgreSQLConnectionTitle,
                                    DataBindingWizardResources.SqlConnectionError,
                                    TestConnectionVm.ConnectionError);
                                break;
                            case SqlConnection<SqliteConnectionViewModel> _:
                                _alertManager.ShowError(
                                    DataBindingWizardResources.SQLiteConnectionTitle,
                                    DataBindingWizardResources.SqlConnectionError,
                                    TestConnectionVm.ConnectionError);
                                break;
                            default:
                                _alertManager.ShowError(
                                    DataBindingWizardResources.ConnectionError,
                                    DataBindingWizardResources.SqlConnectionError,
                                    TestConnectionVm.ConnectionError);
                                break;
                        }
                        break;
                    // Unknown and InProgress clear any earlier message. SubscribeToChanges resets
                    // the state to Unknown on every step change, so a stale alert does not stay on
                    // screen.
                    case ConnectionState.Unknown:
                    case ConnectionState.InProgress:
                        _alertManager.HideInfo();
                        break;
                }
            });
            // Builds the first step and subscribes to step changes; see Initialize.
            Initialize();
        }

        /// <summary>
        /// Null or NewReport gives the generic title and ReportFromImage gives its own title. Later
        /// steps use Model.ReportType, which SaveStepResult stores when the NewReport step is left.
        /// </summary>
        public string GetFormTitle()
        {
            if (CurrentStep == null || CurrentStep is NewReport)
                return DataBindingWizardResources.Title;
            if (CurrentStep is ReportFromImage)
                return DataBindingWizardResources.SelectReportFromImageTitle;
            switch (Model.ReportType)
            {
                case ReportWizardReportType.Section:
                    return DataBindingWizardResources.NewSectionReportDialogTitle;
                case ReportWizardReportType.RdlDashboard:
                    return DataBindingWizardResources.NewRdlxDashboardDialogTitle;
                case ReportWizardReportType.Page:
                    return DataBindingWizardResources.NewPageReportDialogTitle;
                case ReportWizardReportType.RdlMultiSection:
                    return DataBindingWizardResources.NewRdlxReportDialogTitle;
                case ReportWizardReportType.SampleReport:
                    return DataBindingWizardResources.SelectSampleReportTitle;
                default:
                    return DataBindingWizardResources.Title;
            }
        }

        /// <summary>
        /// Has a side effect. For a Section report it runs FinishCmd with SectionNext and returns
        /// false, so the wizard hands off instead of moving forward.
        /// </summary>
        public bool CanGoNext()
        {
            if (Model.ReportType == ReportWizardReportType.Section)
            {
                _wizardManager.FinishCmd.Execute(FinishState.SectionNext);
                return false;
            }
            // With report-from-image settings saved, a step whose view model holds data sets is
            // the last one, so forward navigation stops there.
            if (Model.ReportFromImageSettings != null && CurrentStep.ViewModel is IStepWithDataSets)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Leaving a ReportFromImage step cancels its recognizer. Going back to the DataSource step
        /// drops the parameters and the chosen data source, so a newly selected source starts
        /// empty.
        /// </summary>
        public void BeforeGoBack(IStep<INotifyPropertyChanged> step, IStep<INotifyPropertyChanged> currentStep)
        {
            if (currentStep is ReportFromImage reportFromImageStep)
                reportFromImageStep.CancelRecognizer();
            if (step is DataSource)
            {
                Parameters?.Clear();
                Model.DataSource = null;
            }
        }

        /// <summary>
        /// Returns false to keep the user on the current step. The steps run in this order: a
        /// connection test for steps that have one, the manager's own check, saving the step result
        /// into Model, and finally field loading for data sets steps. The returned value is
        /// SaveStepResult's result, which is true in every branch.
        /// </summary>
        public async Task<bool> BeforeNextAsync()
        {
            if (CurrentStep is IStepWithTestConnection)
            {
                // Success messages are suppressed so this implicit test only speaks up on failure;
                // they are turned back on right after the test.
                _alertManager.SuppressSuccessMsg(true);
                await TestConnectionVm.TestConnectionAsync();
                _alertManager.SuppressSuccessMsg(false);
                // Anything other than Connected, for example Error, blocks navigation; the error
                // alert itself comes from the ConnectionState listener.
                if (TestConnectionVm.ConnectionState != ConnectionState.Connected)
                    return false;
            }
            
            if (!await _wizardManager.BeforeNextAsync())
                return false;
            var res = SaveStepResult();
            
            // By now SaveStepResult has put this step's data sets into Model.DataSets, so fields
            // are loaded for exactly those.
            if (CurrentStep is IDataSetsStep)
            {
                // Built from Model, so it uses the connection name or string saved by the earlier
                // connection step.
                var dataSource = CreateDataSourceFromCurrentSettings();
                var provider = new DefaultSchemaFieldsProvider(_services, _expressionBuilder, _wizardManager, Parameters.Items);
               
                // Fields are fetched one data set at a time, and each result replaces that data
                // set's Fields.
                foreach (var dataSet in Model.DataSets)
                {
                    var fields = await provider.GetFieldsAsync(dataSet, dataSource);
                    dataSet.Fields = fields;
                }
            }
            
            return res;
        }

        /// <summary>
        /// Copies the shared parameter list into Model before finishing, and page settings when
        /// finishing from the page settings step. Finishing from NewReport with Section chosen
        /// turns any requested state into SectionNext.
        /// </summary>
        public FinishState BeforeFinish(FinishState finishState)
        {
            Model.Parameters = Parameters.Items;
            if (CurrentStep is PageSettingsStep pageSetting)
                Model.PageSettings = pageSetting.PageSettings; 
            if (CurrentStep is NewReport reportType && reportType.ViewModel.ReportType == ReportWizardReportType.Section)
                return FinishState.SectionNext;

            return finishState;
        }

        /// <summary>
        /// Given to the sample report view model so that choosing a sample can finish the wizard at
        /// once, but only when FinishCmd allows CommonFinish.
        /// </summary>
        private void FinishAction()
        {
            if (_wizardManager.FinishCmd.CanExecute(FinishState.CommonFinish))
                _wizardManager.FinishCmd.Execute(FinishState.CommonFinish);
        }

        /// <summary>
        /// Creates a new step object on every call and returns true only when one was produced. An
        /// unknown step, or a DataSource step with no selection, gives false. A descriptor type
        /// that has no case throws ArgumentOutOfRangeException.
        /// </summary>
        public bool TryGetNextStep(out IStep<INotifyPropertyChanged> nextStep)
        {
            switch (CurrentStep)
            {
                case NewReport reportType:
                    switch (reportType.ViewModel.ReportType)
                    {
                        case ReportWizardReportType.SampleReport:
                            nextStep = new SampleReportStep(
                                new SampleReportViewModel(_services.SampleReportsProvider, FinishAction)
                            );
                            break;
                        case ReportWizardReportType.ReportFromImage:
                            nextStep = new ReportFromImage(
                                new ReportFromImageViewModel(new Services.ReportFromImageServices.Analyzer.ReportFromImageRecognizer(_services.ReportImageAnalyzerService)),
                                _wizardManager
                                );
                            break;
                        default:
                            // Uses Model.ReportType rather than the step's own selection, so it
                            // relies on SaveStepResult having stored the NewReport choice.
                            nextStep = new PageSettingsStep(new PageSettingsViewModel(Model.ReportType));
                            break;
                    }
                    break;
                case PageSettingsStep pageSetting:
                    // The NextCmd is passed in so the data source view can advance on its own.
                    nextStep = new DataSource(
                    new SelectDataSourceViewModel(_settings.DataProviders, _wizardManager.NextCmd)
                    );
                    break;
                case DataSource datasource:
                    var descriptor = datasource.ViewModel.SelectedDataSource;
                    if (descriptor == null)
                    {
                        nextStep = null;
                        break;
                    }

                    switch (descriptor.Type)
                    {
                        case DataSources.CSV:
                            nextStep = new CsvConnection(SetParameter, Parameters.Items, Validator, _services);
                            break;
                        case DataSources.XML:
                            nextStep = new XmlConnection(SetParameter, Parameters.Items, Validator, _services);
                            break;
                        case DataSources.Object:
                            nextStep = new ObjectConnection(_services.ObjectDataSourceProvider);
                            break;
                        case DataSources.Json:
                            nextStep = new JsonConnection(SetParameter, Parameters.Items, Validator, _services);
                            break;
                        case DataSources.JsonAPI:
                            nextStep = new WebApiConnection(SetParameter, Parameters.Items, _services);
                            break;
                        case DataSources.Custom:
                            nextStep = new CustomConnection();
                            break;
                        case DataSources.XLS:
                            nextStep = new ExcelConnection(SetParameter, _services.GetFactory(descriptor.Provider), Parameters.Items, Validator, _services);
                            break;
                        case DataSources.MSSQLServer:
                            // The SQL steps come from static factory methods on
                            // WizardManager.Step. The MS SQL one is the only one here called
                            // without a provider factory.
                            nextStep = MsSqlConnection(SetParameter, AdvancedOptions, this._services, _settings.AllowsStringsFromConfig, Parameters.Items);
                            break;
                        case DataSources.MySQL:
                            nextStep = MySqlConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig, _services.GetFactory(descriptor.Provider), Parameters.Items);
                            break;
                        case DataSources.PostgreSQL:
                            nextStep = PgSqlConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig, _services.GetFactory(descriptor.Provider), Parameters.Items);
                            break;
                        case DataSources.SQLite:
                            nextStep = SqliteConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig, _services.GetFactory(descriptor.Provider), Parameters.Items);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(descriptor.Type.ToString());
                    }
                    break;
                // Connection steps pass their loaded schema to the matching data sets step.
                case ExcelConnection excelConnection:
                    nextStep = new ExcelDataSets(Validator, excelConnection.Schema, Model.ReportType);
                    break;
                case JsonConnection jsonConnection:
                    // JSON files use the fixed JSON provider, while the Web API branch takes the
                    // provider from its test connection settings. Both use the connection string
                    // already saved into Model.
                    nextStep = new JsonDataSets(Validator, Model.ConnectionString, DataSourceDescriptor.Json.Provider, jsonConnection.Schema, SetParameter, Parameters.Items, Model.ReportType);
                    break;
                case WebApiConnection webApiConnection:
                    nextStep = new JsonDataSets(Validator, Model.ConnectionString, webApiConnection.Settings.DataSource.Provider, webApiConnection.Schema, SetParameter, Parameters.Items, Model.ReportType);
                    break;
                case XmlConnection xmlConnection:
                    nextStep = new XmlDataSets(Validator, DataSourceDescriptor.XML.Provider, xmlConnection.Schema, SetParameter, Parameters.Items, Model.ConnectionString, Model.ReportType);
                    break;
                case CsvConnection csvConnection:
                    nextStep = new CsvDataSets(Validator, csvConnection, _services, _alertManager, Model.ReportType);
                    break;
                case SqlConnection<PgSqlConnectionViewModel> pgConnection:
                    nextStep = GetSqlDataSetsStep(pgConnection.Settings);
                    break;
                case SqlConnection<SqliteConnectionViewModel> sqliteConnection:
                    nextStep = GetSqlDataSetsStep(sqliteConnection.Settings);
                    break;
                case SqlConnection<MsSqlConnectionViewModel> msConnection:
                    nextStep = GetSqlDataSetsStep(msConnection.Settings);
                    break;
                case SqlConnection<MySqlConnectionViewModel> mysqlConnection:
                    nextStep = GetSqlDataSetsStep(mysqlConnection.Settings);
                    break;
                case ObjectConnection objectConnection:
                    nextStep = new ObjectDataSets(objectConnection, _services.ObjectDataSourceProvider, Model.ReportType);
                    break;
                // Every data sets step leads into the data region wizard; see
                // GetAddDataRegionStep.
                case ExcelDataSets _:
                case JsonDataSets _:
                case XmlDataSets _:
                case CsvDataSets _:
                case SqlDataSets _:
                case ObjectDataSets _:
                    nextStep = GetAddDataRegionStep();
                    break;
                // The image step goes straight to data source selection without the page settings
                // step, because SaveStepResult already fills Model.PageSettings from the image
                // step.
                case ReportFromImage _:
                    nextStep = new DataSource(
                        new SelectDataSourceViewModel(_settings.DataProviders, _wizardManager.NextCmd)
                    );
                    break;
                default:
                    nextStep = null;
                    break;
            }
            return nextStep != null;
        }

        /// <summary>
        /// Copies the current step's choices into Model, and is the only place those Model values
        /// are set per step. It returns true in every branch.
        /// </summary>
        private bool SaveStepResult()
        {
            switch (CurrentStep)
            {
                case NewReport newReport:
                    Model.ReportType = newReport.ViewModel.ReportType;
                    // Choosing a report type drops earlier image settings, so the image check in
                    // CanGoNext does not carry over from an abandoned path.
                    Model.ReportFromImageSettings = null;
                    break;
                case SampleReportStep sampleReportStep:
                    Model.SampleReport = sampleReportStep.ViewModel.SelectedReport;
                    break;
                case ReportFromImage reportFromImage:
                    // Page settings come from the values picked on the image step.
                    Model.PageSettings = new PageSettings
                    {
                        MarginValue = reportFromImage.ViewModel.MarginValue,
                        PaperSize = reportFromImage.ViewModel.PaperSize,
                        Orientation = reportFromImage.ViewModel.Orientation
                    };
                    Model.ReportFromImageSettings = new ReportFromImageSettings
                    {
                        TargetReportType = reportFromImage.ViewModel.SelectedReportType,
                        ImagePath = reportFromImage.ViewModel.ImagePath,
                        TableAsSingleRow = reportFromImage.ViewModel.TableAsSingleRow,
                        ReportFromImageResult = reportFromImage.ReportImageOcrResult
                    };
                    break;
                case PageSettingsStep pageSettingsStep:
                    Model.PageSettings = pageSettingsStep.PageSettings;
                    break;
                case DataSource dataSource:
                    var descriptor = dataSource.ViewModel.SelectedDataSource;
                    if (descriptor == null)
                        break;
                    // The config connection name is cleared so that a name chosen for an earlier
                    // source is not preferred by CreateDataSourceFromCurrentSettings. The data
                    // source is always named DataSource1.
                    Model.ConnectionName = null;
                    Model.DataSource = new DataSourceModel
                    {
                        DataSourceDescriptor = descriptor,
                        DataSourceName = "DataSource1"
                    };
                    break;
                case JsonConnection jsonConnection:
                    // Connection strings go through the expression builder so that parameter
                    // references become an expression value.
                    Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(jsonConnection.ViewModel.ConnectionString);
                    break;
                case ExcelConnection excelConnection:
                    // Excel and CSV strings are encoded with Quotes.
                    Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(excelConnection.ViewModel.ConnectionString, EncodingParameters.Quotes);
                    break;
                case CsvConnection csvConnection:
                    Model.ConnectionString = (string)
                        _expressionBuilder.BuildExpressionValue(csvConnection.ViewModel.ConnectionString, EncodingParameters.Quotes);
                    break;
                case XmlConnection xmlConnection:
                    Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(xmlConnection.ViewModel.ConnectionString);
                    break;
                case ObjectConnection _:
                    break;
                case WebApiConnection webApiConnection:
                    Model.ConnectionString = (string)
                        _expressionBuilder.BuildExpressionValue(webApiConnection.ViewModel.ConnectionString, webApiConnection.HasHeaders ? EncodingParameters.Quotes : EncodingParameters.Default);
                    break;
                case ISqlConnection sqlViewModel:
                    // For a string from config, only the name is kept and ConnectionString is left
                    // as it was. It still takes effect because CreateDataSourceFromCurrentSettings
                    // prefers a non-empty name.
                    if (sqlViewModel.FromConfig)
                    {
                        Model.ConnectionName = sqlViewModel.ConnectionStringName;
                    }
                    else if (sqlViewModel.DsViewModel != null)
                    {
                        Model.ConnectionName = null;
                        Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(sqlViewModel.DsViewModel.ConnectionExpression?.ToString(), EncodingParameters.Quotes);
                        // Integrated security is true only when the SQL view model supports
                        // Windows authentication and has it switched on.
                        Model.IsIntegratedSecurity = sqlViewModel.DsViewModel is ISupportWindowsAuthentication windowsAuth && windowsAuth.IsWindowsAuth;
                    }
                    break;
                // Comes before the general IDataSetsStep case; a switch takes the first matching
                // pattern, so CSV data sets also refresh the connection string here.
                case CsvDataSets csvDataSets:
                    Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue((string)csvDataSets.ConnectionString, EncodingParameters.Quotes);
                    Model.DataSets = csvDataSets.CreateModel();
                    break;
                case IDataSetsStep dataSetsStep:
                    Model.DataSets = dataSetsStep.CreateModel();
                    break;
                // Reached only for ObjectDataSets steps that the IDataSetsStep case above does not
                // match.
                case ObjectDataSets objectDataSets:
                    Model.DataSets = objectDataSets.ViewModel.CreateDataSets().ToArray();
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Builds the report data source, attaches it to Model.DataSource, and registers a data
        /// region wizard view model with the manager. It returns that view model's first step, so
        /// navigation continues into the other view model. It needs Model.DataSource to be set, and
        /// a null active view model makes TryGetNextStep return false.
        /// </summary>
        private IStep<INotifyPropertyChanged> GetAddDataRegionStep()
        {
            var dataSource = CreateDataSourceFromCurrentSettings();
            Model.DataSource.ReportDataSource = dataSource;
            var drwViewModel = WizardViewModelFactory.CreateDataRegionWizardViewModel(_services, Model.DataSets, Model.DataSource, _expressionBuilder, Parameters.Items);
            _wizardManager.AddViewModel(drwViewModel);
            return _wizardManager.ActiveViewModel?.FirstStep;
        }

        private SqlDataSets GetSqlDataSetsStep(TestConnectionSettings settings)
        {
            // Reuses the connection string, provider and type from the step's test connection
            // settings.
            return new SqlDataSets(Validator, settings.ConnectionString, settings.DataSource.Provider, settings.DataSource.Type, SetParameter, Parameters.Items, Model.ReportType);
        }

        /// <summary>
        /// A non-empty ConnectionName wins. For example, a name "Sales" gives ConnectString "Sales"
        /// with SharedDataSource, while an empty name gives Model.ConnectionString with
        /// NotEncrypted. It reads Model.DataSource.DataSourceDescriptor, so a data source must have
        /// been chosen first.
        /// </summary>
        private GrapeCity.ActiveReports.PageReportModel.DataSource CreateDataSourceFromCurrentSettings()
        {
            return new GrapeCity.ActiveReports.PageReportModel.DataSource()
            {
                ConnectionProperties = new ConnectionProperties
                {
                    ConnectString = (ExpressionInfo)(!string.IsNullOrEmpty(Model.ConnectionName) ? Model.ConnectionName : Model.ConnectionString),
                    ConnectStringType = !string.IsNullOrEmpty(Model.ConnectionName) ? GrapeCity.ActiveReports.PageReportModel.ConnectStringType.SharedDataSource : GrapeCity.ActiveReports.PageReportModel.ConnectStringType.NotEncrypted,
                    DataProvider = Model.DataSource.DataSourceDescriptor.Provider,
                    IntegratedSecurity = Model.IsIntegratedSecurity
                }
            };
        }

        private void SubscribeToChanges()
        {
            // On each step change the test state goes back to Unknown, which also hides alerts
            // through the listener. The test button is shown only for steps that can test a
            // connection, and validation starts over.
            _wizardManager.Listen(x => x.CurrentStep, i =>
            {
                TestConnectionVm.ConnectionState = ConnectionState.Unknown;
                TestConnectionVm.TestConnectionButtonVisible = CurrentStep is IStepWithTestConnection;

                Validator.ValidationState = ValidationState.Unknown;
            });
        }

        /// <summary>
        /// Builds the NewReport first step. Each report option button advances the wizard directly
        /// unless Section is selected; the Section path is handled through CanGoNext and the finish
        /// states instead.
        /// </summary>
        private void Initialize()
        {
            var newReportStepViewModel = new NewReportViewModel(_settings.ReportOptions);
            FirstStep = new NewReport(newReportStepViewModel);

            foreach (var buttonVM in newReportStepViewModel.ButtonsVM)
            {
                buttonVM.Next = new DelegateCommand(() =>
                {
                    if (newReportStepViewModel.ReportType != ReportWizardReportType.Section)
                        _wizardManager.NextCmd.Execute(null);
                   
                });
            }
            // Subscribes only after FirstStep exists.
            SubscribeToChanges();
        }

        /// <summary>
        /// Cancelling while on the image step stops the recognizer so it does not keep running.
        /// </summary>
        public void BeforeCancel(IStep<INotifyPropertyChanged> currentStep)
        {
            if (currentStep is ReportFromImage reportFromImageStep)
                reportFromImageStep.CancelRecognizer();
        }
    }
}
#pragma warning restore 1591
