/*
 * Runs a multi-step report creation wizard. It decides which step follows the current one, copies
 * each step's choices into one shared DataBindingSettings model, and shows connection test results
 * through the alert manager. The wizard manager owns the current step. This view model reacts to
 * its step changes, and after a data-set step it hands control to a data-region view model that it
 * adds to that manager. Before moving forward, BeforeNextAsync tests the connection on settings
 * steps, asks the manager to validate, saves the step result, and loads field lists for the data
 * sets. Parameters, the validator and the expression builder share one parameter list, so
 * connection strings and validation see the same parameters.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Common;
using static GrapeCity.ActiveReports.Design.Win.Internal.WizardManager;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Acts as both the step router and the validation host. The IValidationHost members read data
    /// sets from whatever step is current and parameters from the shared collection, so their
    /// values change as the user moves through steps.
    /// </summary>
    internal class ReportWizard2 : ActiveModel, WizardViewModelBase, IFinishAwareViewModel, IValidationHost
    {
        /// <summary>
        /// Менеджер мастера
        /// </summary>
        private WizardViewModelManager _wizardManager;
        /// <summary>
        /// Built over the same parameter list as Parameters. It turns the connection strings the
        /// user enters into expression values, using the encoding each step chooses.
        /// </summary>
        private ExpressionBuilder _expressionBuilder;
        private IDataWizardService _services;
        private DataBindingWizardOptions _settings;

        /// <summary>
        /// Reads through to the manager on every access, so it reflects the step the manager
        /// currently shows rather than a cached value.
        /// </summary>
        private IWizardStep<System.ComponentModel.INotifyPropertyChanged> CurrentStep => _wizardManager?.CurrentStep;
        /// <summary>
        /// Менеджер сообщений
        /// </summary>
        private IAlertManager _alertManager;

        /// <summary>
        /// Действие, выполняемое для задания значения параметра
        /// </summary>
        public Action<Action<ParameterInfo2>, string> SetParameter;
        /// <summary>
        /// Действие, выполняемое для отображения расширенных параметров подключения
        /// </summary>
        public Action<AdvancedOptionsModel, string> AdvancedOptions;
        public IValidator Validator { get; set; }
        /// <summary>
        /// Yields null when the current step's view model does not provide data sets.
        /// </summary>
        IEnumerable<DataSetModel> IValidationHost.DataSets => (CurrentStep?.ViewModel as IDataSetsProvider)?.DataSets;

        IEnumerable<IParameter> IValidationHost.Parameters => Parameters.Items;

        /// <summary>
        /// Exposes the same settings instance the wizard fills, typed as the base interface
        /// expects.
        /// </summary>
        DataRegionModel WizardViewModelBase.Model => Model;

        /// <summary>
        /// Первый шаг
        /// </summary>
        public IWizardStep<System.ComponentModel.INotifyPropertyChanged> FirstStep { get; private set; }

        /// <summary>
        /// The wizard's output, filled step by step by SaveStepResult, GetAddDataRegionStep and
        /// BeforeFinish.
        /// </summary>
        public DataBindingSettings Model { get; }

        public ParameterCollectionViewModel Parameters { get; }

        public ConnectionTestViewModel TestConnectionVm { get; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="services">Сервисы</param>
        public ReportWizard2(IDataWizardService services, DataBindingWizardOptions settings)
        {
            _settings = settings;
            _services = services;
            // A missing manager stops construction at once, because routing, commands and alerts
            // all go through it.
            _wizardManager = _services.WizardManager ?? throw new NullReferenceException("WizardManager service not set.");
            // The manager is also used as the alert manager and the state updater. Each "as" cast
            // yields null if it does not implement that interface.
            _alertManager = _wizardManager as IAlertManager;
            var stateManager = _wizardManager as IStateUpdater;
            Model = new DataBindingSettings();

            // The validator is built before Parameters is assigned. Its lambdas defer reading
            // Parameters.Items and IsIntegratedSecurity until validation actually runs.
            Validator = new DataBindingValidator(_alertManager, stateManager, _services, this, () => Parameters.Items, () => Model.IsIntegratedSecurity);
            Parameters = new ParameterCollectionViewModel(Validator);
            _expressionBuilder = new ParameterExpressionBuilder(Parameters.Items);
            // The settings getter is evaluated at test time. It takes them from the current step
            // when that step is an ISettingsProvider, and passes null otherwise.
            TestConnectionVm = new ConnectionTestViewModel(services, stateManager, () => (CurrentStep as ISettingsProvider)?.Settings, Validator);
            // Reacts to each change of connection state. It shows a success message, shows an
            // error titled for the kind of connection step, or hides the info area while the test
            // is reset or running.
            TestConnectionVm.Listen(m => m.ConnectionState, () =>
            {
                switch (TestConnectionVm.ConnectionState)
                {
                    case ConnectionState.Connected:
                        // A Web API step gets the request-success text, and every other step that
                        // connects gets the SQL success text.
                        if (CurrentStep is WizardSteps.WebApiConnection)
                            _alertManager.ShowSuccess(DataBindingWizardResources.WebApiRequestSuccess);
                        else
                            _alertManager.ShowSuccess(DataBindingWizardResources.SqlConnectionSuccess);
                        break;
                    case ConnectionState.Error:
                        // Each SQL step kind is a distinct generic type, so each gets its own
                        // error title. Step types not listed fall back to the generic connection
                        // error title.
                        switch (CurrentStep)
                        {
                            case WizardSteps.WebApiConnection _:
                                _alertManager.ShowError(DataBindingWizardResources.WebApiConnectionTitle, DataBindingWizardResources.WebRequestConnectionError, TestConnectionVm.ConnectionError);
                                break;
                            case WizardSteps.SqlConnection<SqlServerConnectionModel> _:
                                _alertManager.ShowError(DataBindingWizardResources.MSSQLConnectionTitle, DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
                                break;
                            case WizardSteps.SqlConnection<MySqlConnectionModel> _:
                                _alertManager.ShowError(DataBindingWizardResources.MySqlConnectionTitle, DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
                                break;
                            case WizardSteps.SqlConnection<PostgreSqlConnectionModel> _:
                                _alertManager.ShowError(DataBindingWizardResources.PostgreSQLConnectionTitle, DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
                                break;
                            case WizardSteps.SqlConnection<SqliteConnectionViewModel> _:
                                _alertManager.ShowError(DataBindingWizardResources.SQLiteConnectionTitle, DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
                                break;
                            default:
                                _alertManager.ShowError(DataBindingWizardResources.ConnectionError, DataBindingWizardResources.SqlConnectionError, TestConnectionVm.ConnectionError);
                                break;
                        }
                        break;
                    // Hides any earlier result when the state is reset or a new test starts, so a
                    // stale message is not left on screen.
                    case ConnectionState.Unknown:
                    case ConnectionState.InProgress:
                        _alertManager.HideInfo();
                        break;
                }
            });
            // Must run after Validator and TestConnectionVm exist, because the step-change
            // subscription it sets up writes to both.
            Initialize();
        }

        /// <summary>
        /// Получить заголовок для визарда
        /// </summary>
        /// <returns>Заголовок для визарда</returns>
        public string GetFormTitle()
        {
            // Shows the generic title before any step exists and on the report-type step.
            if (CurrentStep == null || CurrentStep is WizardSteps.NewReport)
                return DataBindingWizardResources.Title;
            if (CurrentStep is WizardSteps.ReportFromImage)
                return DataBindingWizardResources.SelectReportFromImageTitle;
            // Otherwise the title follows the report type already saved in Model, not the
            // selection on the screen. For example, a saved ReportType of Page yields the new page
            // report dialog title.
            return Model.ReportType switch
            {
                ReportWizardReportType.Section => DataBindingWizardResources.NewSectionReportDialogTitle,
                ReportWizardReportType.RdlDashboard => DataBindingWizardResources.NewRdlxDashboardDialogTitle,
                ReportWizardReportType.Page => DataBindingWizardResources.NewPageReportDialogTitle,
                ReportWizardReportType.RdlMultiSection => DataBindingWizardResources.NewRdlxReportDialogTitle,
                ReportWizardReportType.SampleReport => DataBindingWizardResources.SelectSampleReportTitle,
                _ => DataBindingWizardResources.Title,
            };
        }

        public bool CanGoNext()
        {
            // Section reports do not continue through these steps. The manager is asked to finish
            // with SectionNext, and Next is refused.
            if (Model.ReportType == ReportWizardReportType.Section)
            {
                _wizardManager.FinishCmd.Execute(FinishState.SectionNext);
                return false;
            }
            // Once report-from-image settings are stored, Next stays refused on any step whose
            // view model provides data sets.
            if(Model.ReportFromImageSettings != null && CurrentStep.ViewModel is IDataSetsProvider)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The step argument is the step being returned to, and currentStep is the one being left.
        /// Any running image recognition on the step being left is cancelled first.
        /// </summary>
        public void BeforeGoBack(IWizardStep<System.ComponentModel.INotifyPropertyChanged> step, IWizardStep<System.ComponentModel.INotifyPropertyChanged> currentStep)
        {
            (currentStep as WizardSteps.ReportFromImage)?.CancelRecognizer();
            // Returning to data source selection discards the parameters, the chosen source and
            // the connection name, so a different source starts from a clean state.
            if (step is WizardSteps.DataSource)
            {
                Parameters?.Clear();
                Model.DataSource = null;
                Model.ConnectionName = null;
            }
        }

        /// <summary>
        /// Действия перед переходом на следующий шаг
        /// </summary>
        public async Task<bool> BeforeNextAsync()
        {
            // Settings steps must pass a live connection test. The success alert is suppressed
            // during the test, so only failures appear, and it is re-enabled afterwards.
            if (CurrentStep is ISettingsProvider)
            {
                _alertManager.SuppressSuccessMsg(true);
                await TestConnectionVm.TestConnectionAsync();
                _alertManager.SuppressSuccessMsg(false);
                // Any state other than Connected, including Error, keeps the user on the current
                // step.
                if (TestConnectionVm.ConnectionState != ConnectionState.Connected)
                    return false;
            }
            // The manager's own checks run after the connection test. If they refuse, nothing from
            // this step is saved.
            if (!await _wizardManager.BeforeNextAsync())
                return false;
            // Saving comes before field loading, because the loader below reads Model.DataSets and
            // the connection settings written by SaveStepResult.
            var result = SaveStepResult();
            if (CurrentStep is IModelProvider)
            {
                // On data-set steps, each data set's Fields are replaced with what the loader
                // fetches. It uses a data source built from the saved connection settings and
                // awaits one data set at a time, in array order.
                var ds = CreateDataSourceFromCurrentSettings();
                var fieldsService = new DatasetFieldLoader(_services, _expressionBuilder, _wizardManager, Parameters.Items);
                var dataSets = Model.DataSets;
                for (var i = 0; i < dataSets.Length; i++)
                {
                    var dataSet = dataSets[i];
                    dataSet.Fields = await fieldsService.GetFieldsAsync(dataSet, ds);
                }

            }
            // SaveStepResult returns true in every case, so reaching this line means success.
            return result;
        }

        /// <summary>
        /// Copies the parameters into the model and, when finishing from the page settings step,
        /// its page settings too. On the report-type step, a Section choice overrides the requested
        /// finish state with SectionNext; any other choice passes it through.
        /// </summary>
        public FinishState BeforeFinish(FinishState finishState)
        {
            Model.Parameters = Parameters.Items;
            if (CurrentStep is WizardSteps.PageSettingsStep ps)
                Model.PageSettings = ps.PageSettings;
            if (CurrentStep is WizardSteps.NewReport newReport)
                return newReport.ViewModel.ReportType switch
                {
                    ReportWizardReportType.Section => FinishState.SectionNext,
                    _ => finishState,
                };
            return finishState;
        }

        /// <summary>
        /// Passed to the sample report selector as its completion callback. It finishes only when
        /// the command currently allows CommonFinish.
        /// </summary>
        private void FinishAction()
        {
            if (_wizardManager.FinishCmd.CanExecute(FinishState.CommonFinish))
                _wizardManager.FinishCmd.Execute(FinishState.CommonFinish);
        }


        /// <summary>
        /// Returns true when a next step exists; a null nextStep means no transition. The usual
        /// chain is: report type, then page settings (or the sample or image step), then data
        /// source, then a connection step for the source type, then a data-set step, then the first
        /// step of the data-region wizard. The image step leads to data source selection.
        /// </summary>
        public bool TryGetNextStep(out IWizardStep<System.ComponentModel.INotifyPropertyChanged> nextStep)
        {
            // On the data source step, having no selected type produces no step, while a type not
            // listed throws ArgumentOutOfRangeException. The JSON, Web API and XML data-set steps
            // read Model.ConnectionString, so they see what SaveStepResult stored for the
            // connection step. SQL data-set steps instead take the connection string from that
            // step's test settings.
            return (nextStep = CurrentStep switch
            {
                WizardSteps.NewReport n => n.ViewModel.ReportType switch
                {
                    ReportWizardReportType.SampleReport => new WizardSteps.SampleReportStep(new SampleReportSelector(_services.SampleReportsProvider, FinishAction)),
                    ReportWizardReportType.ReportFromImage => new WizardSteps.ReportFromImage(new ReportFromImageViewModel(new ReportFromImageRecognizer(_services.ReportImageAnalyzerService)), _wizardManager),
                    _ => new WizardSteps.PageSettingsStep(new ReportSettingsModel(Model.ReportType))
                },
                WizardSteps.PageSettingsStep _ => new WizardSteps.DataSource(new DataSourceSelectionModel2(_settings.DataProviders, _wizardManager.NextCmd)),
                WizardSteps.DataSource ds => ds.ViewModel.SelectedDataSource?.Type switch
                {
                    DataSources.CSV => new WizardSteps.CsvConnection(SetParameter, Parameters.Items, Validator, _services),
                    DataSources.XML => new WizardSteps.XmlConnection(SetParameter, Parameters.Items, Validator, _services),
                    DataSources.Object => new WizardSteps.ObjectConnection(_services.ObjectDataSourceProvider),
                    DataSources.Json => new WizardSteps.JsonConnection(SetParameter, Parameters.Items, Validator, _services),
                    DataSources.JsonAPI => new WizardSteps.WebApiConnection(SetParameter, Parameters.Items, _services),
                    DataSources.Custom => new WizardSteps.CustomConnection(),
                    DataSources.XLS => new WizardSteps.ExcelConnection(SetParameter, _services.GetFactory(ds.ViewModel.SelectedDataSource.Provider), Parameters.Items, Validator, _services),
                    DataSources.MSSQLServer => WizardSteps.MsSqlConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig, Parameters.Items),
                    DataSources.MySQL => WizardSteps.MySqlConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig,
                                _services.GetFactory(ds.ViewModel.SelectedDataSource.Provider), Parameters.Items),
                    DataSources.PostgreSQL => WizardSteps.PgSqlConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig,
                                _services.GetFactory(ds.ViewModel.SelectedDataSource.Provider), Parameters.Items),
                    DataSources.SQLite => WizardSteps.SqliteConnection(SetParameter, AdvancedOptions, _services, _settings.AllowsStringsFromConfig, 
                                _services.GetFactory(ds.ViewModel.SelectedDataSource.Provider), Parameters.Items),
                    null => null,
                    _ =>  throw new ArgumentOutOfRangeException(ds.ViewModel.SelectedDataSource.Type.ToString())
                },
                WizardSteps.ExcelConnection ex => new WizardSteps.ExcelDataSets(Validator, ex.Schema, Model.ReportType),
                WizardSteps.JsonConnection js => new WizardSteps.JsonDataSets(Validator, Model.ConnectionString,
                              DataSourceDescriptor.Json.Provider,
                              js.Schema,
                              SetParameter, Parameters.Items, Model.ReportType),
                WizardSteps.WebApiConnection web => new WizardSteps.JsonDataSets(Validator, Model.ConnectionString,
                              web.Settings.DataSource.Provider,
                              web.Schema,
                              SetParameter, Parameters.Items, Model.ReportType),
                WizardSteps.XmlConnection xml => new WizardSteps.XmlDataSets(Validator,
                              DataSourceDescriptor.XML.Provider,
                              xml.Schema,
                              SetParameter, Parameters.Items, Model.ConnectionString, Model.ReportType),
                WizardSteps.CsvConnection csv => new WizardSteps.CsvDataSets(Validator, csv, _services, _alertManager, Model.ReportType),
                WizardSteps.SqlConnection<SqlServerConnectionModel> mssql => GetSqlDataSetsStep(mssql.Settings),
                WizardSteps.SqlConnection<MySqlConnectionModel> mysql => GetSqlDataSetsStep(mysql.Settings),
                WizardSteps.SqlConnection<PostgreSqlConnectionModel> pgsql => GetSqlDataSetsStep(pgsql.Settings),
                WizardSteps.SqlConnection<SqliteConnectionViewModel> sqlite => GetSqlDataSetsStep(sqlite.Settings),
                WizardSteps.ObjectConnection objConnection => new WizardSteps.ObjectDataSets(objConnection, _services.ObjectDataSourceProvider, Model.ReportType),
                WizardSteps.ExcelDataSets or WizardSteps.JsonDataSets or WizardSteps.XmlDataSets 
                or WizardSteps.CsvDataSets or WizardSteps.SqlDataSets or WizardSteps.ObjectDataSets => GetAddDataRegionStep(),
                WizardSteps.ReportFromImage _ => new WizardSteps.DataSource(new DataSourceSelectionModel2(_settings.DataProviders, _wizardManager.NextCmd)),
                _ => null
            }) != default;
        }

        /// <summary>
        /// Cases are tested in order and the first match wins, so a step matching an earlier case
        /// never reaches a later one. For example, CsvDataSets is checked before the general
        /// IModelProvider case.
        /// </summary>
        private bool SaveStepResult()
        {
            switch (CurrentStep)
            {
                case WizardSteps.NewReport n:
                    // Choosing a report type clears any image-derived settings, so an earlier
                    // image run does not carry over.
                    Model.ReportType = n.ViewModel.ReportType;
                    Model.ReportFromImageSettings = null;
                    break;
                case WizardSteps.SampleReportStep s:
                    Model.SampleReport = s.ViewModel.SelectedReport;
                    break;
                case WizardSteps.ReportFromImage istep:
                    // The image step supplies page margins, paper size and orientation in place of
                    // the page settings step.
                    Model.PageSettings = new PageLayoutSettings()
                    {
                        MarginValue = istep.ViewModel.MarginValue,
                        PaperSize = istep.ViewModel.PaperSize,
                        Orientation = istep.ViewModel.Orientation
                    };
                    Model.ReportFromImageSettings = new ReportFromImageOptions()
                    {
                        TargetReportType = istep.ViewModel.SelectedReportType,
                        ImagePath = istep.ViewModel.ImagePath,
                        TableAsSingleRow = istep.ViewModel.TableAsSingleRow,
                        ReportFromImageResult = istep.ReportImageOcrResult
                    };
                    break;
                case WizardSteps.PageSettingsStep pSetStep:
                    Model.PageSettings = pSetStep.PageSettings;
                    break;
                case WizardSteps.DataSource d:
                    var dataSet = d.ViewModel.SelectedDataSource;
                    // With no selection, the previously stored data source stays as it was.
                    if (dataSet == null)
                        break;
                    // The wizard always names its single data source DataSource1.
                    Model.DataSource = new DataSourceInfo { DataSourceDescriptor = dataSet, DataSourceName = "DataSource1" };
                    break;
                case WizardSteps.JsonConnection json:
                    // JSON and XML use the default encoding, while Excel, CSV and SQL strings use
                    // quote encoding.
                    Model.ConnectionString = _expressionBuilder.BuildExpressionValue(json.ViewModel.ConnectionString, EncodingParameters.Default) as string;
                    break;
                case WizardSteps.ExcelConnection excel:
                    Model.ConnectionString = _expressionBuilder.BuildExpressionValue(excel.ViewModel.ConnectionString, EncodingParameters.Quotes) as string;
                    break;
                case WizardSteps.CsvConnection csv:
                    Model.ConnectionString = _expressionBuilder.BuildExpressionValue(csv.ViewModel.ConnectionString, EncodingParameters.Quotes) as string;
                    break;
                case WizardSteps.XmlConnection xml:
                    // A direct cast throws if the built value is not a string, whereas the "as"
                    // casts in the neighbouring cases yield null.
                    Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(xml.ViewModel.ConnectionString, EncodingParameters.Default);
                    break;
                case WizardSteps.ObjectConnection _:
                    break;
                case WizardSteps.WebApiConnection web:
                    // Web API strings are XML-escaped only when the request has headers.
                    Model.ConnectionString = (string)_expressionBuilder.BuildExpressionValue(web.ViewModel.ConnectionString, web.HasHeaders ? EncodingParameters.XmlEscaped : EncodingParameters.Default);
                    break;
                case WizardSteps.ISqlConnection s:
                    // A connection taken from configuration stores only its name and leaves
                    // ConnectionString untouched. CreateDataSourceFromCurrentSettings prefers the
                    // name whenever it is non-empty.
                    if (s.FromConfig)
                    {
                        Model.ConnectionName = s.ConnectionStringName;
                        break;
                    }
                    // The name is cleared so that the expression string below is the one used
                    // later.
                    Model.ConnectionName = null;
                    if (s.DsViewModel == null)
                        break;
                    Model.ConnectionString = _expressionBuilder.BuildExpressionValue(s.DsViewModel.ConnectionExpression?.ToString(), EncodingParameters.Quotes) as string;
                    // Integrated security is true only when the view model implements
                    // IConnectionStringModel and reports Windows authentication.
                    Model.IsIntegratedSecurity = s.DsViewModel is IConnectionStringModel sVm && sVm.IsWindowsAuth;
                    break;
                case WizardSteps.CsvDataSets csv:
                    // CSV data-set steps rebuild the connection string as well as the data sets,
                    // since their string is held on the data-set step.
                    Model.ConnectionString = _expressionBuilder.BuildExpressionValue((string)csv.ConnectionString, EncodingParameters.Quotes) as string;
                    Model.DataSets = csv.CreateModel();
                    break;
                case IModelProvider dsVm:
                    Model.DataSets = dsVm.CreateModel();
                    break;
                case WizardSteps.ObjectDataSets objVm:
                    // Materialized into an array because Model.DataSets is indexed by length
                    // elsewhere.
                    Model.DataSets = objVm.ViewModel.CreateDataSets().ToArray();
                    break;
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Requires Model.DataSource to be set by the data source step. It builds the report data
        /// source from the saved settings and attaches it. It then creates a data-region wizard
        /// view model over the model's data sets and the shared parameters and registers it with
        /// the manager. It returns that view model's first step, or null if the manager has no
        /// active view model.
        /// </summary>
        private IWizardStep<System.ComponentModel.INotifyPropertyChanged> GetAddDataRegionStep()
        {
            var ds = CreateDataSourceFromCurrentSettings();
            Model.DataSource.ReportDataSource = ds;
            var viewModel = WizardViewModelFactory.CreateDataRegionWizardViewModel(_services, Model.DataSets, Model.DataSource, _expressionBuilder, Parameters.Items);
            _wizardManager.AddViewModel(viewModel);
            return _wizardManager.ActiveViewModel?.FirstStep;
        }

        /// <summary>
        /// Built from the connection step's test settings, which supply the connection string, the
        /// provider and the source type.
        /// </summary>
        private WizardSteps.SqlDataSets GetSqlDataSetsStep(TestConnectionSettings settings) =>
            new (Validator, settings.ConnectionString, settings.DataSource.Provider,
                settings.DataSource.Type, SetParameter, Parameters.Items, Model.ReportType);

        /// <summary>
        /// The connection name wins when non-empty. For example, the name "Main" gives
        /// ConnectString "Main" with type Name, while an empty name gives Model.ConnectionString
        /// with type Expression.
        /// </summary>
        private DataSource CreateDataSourceFromCurrentSettings() => new()
        {
            ConnectionProperties = new ConnectionProperties
            {
                ConnectString = !string.IsNullOrEmpty(Model.ConnectionName) ? Model.ConnectionName : Model.ConnectionString,
                ConnectStringType = !string.IsNullOrEmpty(Model.ConnectionName) ? ConnectStringType.Name : ConnectStringType.Expression,
                DataProvider = Model.DataSource.DataSourceDescriptor.Provider,
                IntegratedSecurity = Model.IsIntegratedSecurity
            }
        };

        /// <summary>
        /// On every step change, the previous test result and validation state are reset. The test
        /// button is shown only on settings steps.
        /// </summary>
        private void SubscribeToChanges()
        {
            _wizardManager.Listen(x => x.CurrentStep, (WizardViewModelManager i) =>
            {
                TestConnectionVm.ConnectionState = ConnectionState.Unknown;
                TestConnectionVm.TestConnectionButtonVisible = CurrentStep is ISettingsProvider;
                Validator.ValidationState = ValidationState.Unknown;
            });
        }

        /// <summary>
        /// The report-type selector becomes the first step. Each of its buttons advances the wizard
        /// directly.
        /// </summary>
        private void Initialize()
        {
            var viewModel = new ReportTypeSelector(_settings.ReportOptions);
            FirstStep = new WizardSteps.NewReport(viewModel);
            foreach (var btn in viewModel.ButtonsVM)
                btn.Next = new DelegateCommand(() =>
                {
                    // Section is excluded because CanGoNext handles that type by finishing the
                    // wizard instead of moving on.
                    if (viewModel.ReportType != ReportWizardReportType.Section)
                        _wizardManager.NextCmd.Execute(null);
                });
            SubscribeToChanges();
        }

        /// <summary>
        /// Cancelling from the image step stops any recognition still running there.
        /// </summary>
        public void BeforeCancel(IWizardStep<System.ComponentModel.INotifyPropertyChanged> currentStep)
        {
            if (currentStep is WizardSteps.ReportFromImage)
            {
                (currentStep as WizardSteps.ReportFromImage)?.CancelRecognizer();
            }
        }
    }
}
