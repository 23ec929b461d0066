/*
 * Edits a data set's query (command type, command text and timeout) inside a designer smart panel,
 * and keeps the report's fields, parameters and child data sets in line with that query. The
 * constructor picks a command-text editor: a plain multiline text box with a query toolbar when no
 * editor type is registered for the data source's provider, or a typed value editor bound to
 * CommandText otherwise. Edits are committed to the data set through
 * UpdateDataSetCommandTextFromUI, and ValidateQueryAndGetSchema asks the data source service for
 * parameters, a validation outcome and a schema, then rebuilds fields and child data sets from it.
 * The toolbar's Design button opens an XML, Excel, JSON or general query designer, and each one
 * returns its text through a delegate that runs on the UI thread. The _initialized flag keeps
 * validation from running until the first values are loaded.
 */
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;
using DdrResources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using DataSetSmartPanel = GrapeCity.ActiveReports.Design.Resources.DataSetSmartPanel;
using StringExpressionInfoConverter = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.StringExpressionInfoConverter;
using ExpressionForm = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ExpressionForm;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    using Action = System.Action;

    internal sealed class DataSetQueryPage : DataSetBasePageWithSchemaUpdate
    {
        /// <summary>
        /// Stays null when the service provider has no IDataSourceService;
        /// ValidateQueryAndGetSchema then reports the provider as not available instead of calling
        /// it.
        /// </summary>
        private readonly IDataSourceService _schemaProvider;
        /// <summary>
        /// Cache of schemas keyed by data set, which may be null; every use goes through the
        /// null-conditional operator, so a missing cache just means the schema is fetched each
        /// time.
        /// </summary>
        private ISchemaStore _schemaCacheService;

        /// <summary>
        /// Multiplier applied to the text box's single-line default height to give the query editor
        /// room for several lines.
        /// </summary>
        private const int QueryEditorHeightFactor = 8;
        private const string CommandTypePropertyName = "CommandType";
        private const string CommandTextPropertyName = "CommandText";
        private const string TimeoutPropertyName = "Timeout";

        private static readonly StringExpressionInfoConverter ExpressionConverter =
            new StringExpressionInfoConverter();

        private TypedValueEditor _commandTypeEditor;
        private TypedValueEditor _commandTextEditor;
        /// <summary>
        /// Exactly one of _queryEditor and _commandTextEditor is created, and many methods branch
        /// on whether _queryEditor is null to tell which editor path is active.
        /// </summary>
        private TextBoxEx _queryEditor;
        /// <summary>
        /// Created only together with _queryEditor, so it is null on the typed-editor path and
        /// every use checks for that.
        /// </summary>
        private QueryToolbar _queryToolbar;
        private AssociatedControlGroup _queryControlGroup;
        private TypedValueEditor _timeoutEditor;
        /// <summary>
        /// Set last in InitializeInitialValues; until then ValidateQueryAndGetSchema returns at
        /// once, so loading the first values cannot start a validation.
        /// </summary>
        private bool _initialized;
        private IQueryDesignerHostInternal _queryHost;
        private readonly Report _report;
        /// <summary>
        /// Chosen in InitializeComponents to match the active editor; it takes designer output
        /// (text and parameters) and writes it into that editor on the UI thread.
        /// </summary>
        private Action<String, ICollection<QueryParameter>> _setCommandText;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// The query text seen by the last TextChanged, compared with the new text to decide
        /// whether the Validate toolbar item should be enabled.
        /// </summary>
        private String _oldQueryText;
        private readonly PageReportModel.DataSource _dataSource;

        private PageReportModel.DataSource DataSource
        {
            get { return _dataSource; }
        }



        /// <summary>
        /// Runs once per type before any instance is created, so the designer resources are
        /// injected before the first page reads them.
        /// </summary>
        static DataSetQueryPage()
        {
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(DdrResources));
        }


        /// <summary>
        /// Throws ArgumentNullException for a null data source. The provider lookup matches
        /// invariant names case-insensitively, and FirstOrDefault yields null when nothing matches,
        /// which selects the text-box path. The wait cursor is restored in the finally block even
        /// when building the controls throws.
        /// </summary>
        public DataSetQueryPage(IServiceProvider serviceProvider, IDataSet dataSet, PageReportModel.DataSource dataSource, Report report) : base(serviceProvider, dataSet, "Query_Panel")
        {

            if (dataSource == null)
                throw new ArgumentNullException("dataSource");
            _dataSource = dataSource;
            _report = report;
            // Both lookups use 'as', so each field is null when the service is not registered or
            // has another type.
            _schemaProvider = serviceProvider.GetService(typeof(IDataSourceService)) as IDataSourceService;
            _schemaCacheService = serviceProvider.GetService(typeof(ISchemaStore)) as ISchemaStore;
            _serviceProvider = serviceProvider;
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                InitializeComponents(SmartPanelDataProviderManager
                    .Create(serviceProvider).AvailableDataProviders
                    .Where(e => string.Equals(dataSource.ConnectionProperties.DataProvider, e.InvariantName, StringComparison.InvariantCultureIgnoreCase))
                    .Select(f => f.CommandTextEditorType).FirstOrDefault());
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Hides the toolbar's wait image when a base-class schema update stops. The guard skips
        /// this on the typed-editor path (no toolbar) and when the control has no handle or is
        /// disposed.
        /// </summary>
        protected override void OnUpdateStopped()
        {
            if (_queryToolbar == null || !IsHandleCreated || IsDisposed)
                return;
            _queryToolbar.ShowWaitImage(false);
        }

        /// <summary>
        /// Counterpart of OnUpdateStopped: shows the wait image while a schema update runs, with
        /// the same guards.
        /// </summary>
        protected override void OnUpdateStarted()
        {
            if (_queryToolbar == null || !IsHandleCreated || IsDisposed)
                return;
            _queryToolbar.ShowWaitImage(true);
        }

        /// <summary>
        /// Builds the controls in panel order (command type, query area, timeout), then loads the
        /// starting values. A null editor type leads to the text box with toolbar; any other type
        /// is passed to ComponentProperty.Create as the CommandText editor.
        /// </summary>
        private void InitializeComponents(Type commandTextEditorType)
        {
            _commandTypeEditor = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.LabelCommandType,
                DataSet,
                CommandTypePropertyName);
            _commandTypeEditor.ValueChanged += _commandTypeEditor_ValueChanged;

            if (commandTextEditorType == null)
            {
                _queryEditor = new TextBoxEx(ServiceProvider);
                _queryEditor.Multiline = true;
                // Multiplies the default single-line height, so the box is eight text-box heights
                // tall.
                _queryEditor.Height *= QueryEditorHeightFactor;
                _queryEditor.ScrollBars = ScrollBars.Vertical;

                _queryEditor.TextChanged += _queryEditor_TextChanged;
                _queryEditor.Validating += _queryEditor_Validating;
                _queryEditor.Validated += _queryEditor_Validated;
                _queryEditor.KeyDown += _queryEditor_KeyDown;

                // Invoke runs the body on the UI thread and waits for it, so designers that call
                // this from another thread can still update controls. Parameters are loaded into
                // the parameters page before the text is set.
                _setCommandText = (s, parameters) =>
                {
                    ICollection<QueryParameter> qParams = parameters;
                    String val = s;
                    this.Invoke((MethodInvoker)(() =>
                    {
                        if (ParametersPage != null) ParametersPage.LoadQueryParameters(qParams);
                        _queryEditor.Text = val;
                    }));
                };
            }
            else
            {
                var converterProperty = ComponentProperty.Create(DataSet, CommandTextPropertyName, commandTextEditorType);
                _commandTextEditor = new TypedValueEditor(
                    ServiceProvider,
                    LayoutStyle.LabelAbove,
                    CommonResources.LabelQueryString,
                    converterProperty);
                _commandTextEditor.Validating += _commandTextEditor_Validating;
                _commandTextEditor.Validated += _commandTextEditor_Validated;

                // This path has no parameters page update: the parameter collection is ignored and
                // a null text is stored as an empty string.
                _setCommandText = (s, parameters) =>
                {
                    String val = s; this.Invoke((MethodInvoker)
                    (() => _commandTextEditor.Value = val ?? string.Empty));
                };
            }

            _timeoutEditor = new TypedValueEditor(
                ServiceProvider,
                LayoutStyle.LabelAbove,
                CommonResources.LabelTimeout,
                DataSet,
                TimeoutPropertyName);

            // The toolbar and its group exist only with the text box; the typed editor is added to
            // the panel directly.
            if (commandTextEditorType == null)
            {
                _queryToolbar = new QueryToolbar(ServiceProvider,
                    this.DataSource.IsVqdSupported(this.ServiceProvider, this));
                _queryToolbar.SetDesignerTooltip(GetDesignerTooltip());
                _queryToolbar.ItemCommand += _queryToolbar_ItemCommand;
                _queryToolbar.Validated += _queryToolbar_Validated;
                _queryControlGroup = new AssociatedControlGroup(_queryToolbar, _queryEditor, ServiceProvider);
            }

            Controls.Add(_commandTypeEditor);
            if (_queryControlGroup != null)
                Controls.Add(_queryControlGroup);
            else
                Controls.Add(_commandTextEditor);
            Controls.Add(_timeoutEditor);

            // With CausesValidation off, moving focus to the Design control does not raise
            // Validating on the query editor, so clicking Design for a JSON source does not first
            // run a query validation.
            if (string.Equals(_dataSource.ConnectionProperties.DataProvider, "JSON",StringComparison.InvariantCultureIgnoreCase))
                _queryToolbar.DesignItem.Control.CausesValidation = false;

            // Runs after every control exists, because it reads the command type editor and the
            // toolbar.
            InitializeInitialValues();
        }

        /// <summary>
        /// Uppercases the provider name so "json", "Json" and "JSON" all pick the JSON tip. Missing
        /// connection properties give an empty string, which falls through to the general query
        /// designer tip.
        /// </summary>
        private string GetDesignerTooltip()
        {
            switch (this.DataSource.GetConnectionProperties(this.ServiceProvider.GetService<ResourceLocator>())?.DataProvider.ToUpperInvariant()??String.Empty)
            {
                case "JSON":
                    return CommonResources.TipEditWithJsonDesigner;
                case "XML":
                    return CommonResources.TipEditWithXmlDesigner;
                case "EXCEL":
                    return CommonResources.TipEditWithExcelDesigner;
            }
            return CommonResources.TipEditWithQueryDesigner;
        }

        /// <summary>
        /// Sets _oldQueryText before the text box text, so the TextChanged raised by that
        /// assignment sees no change and leaves Validate disabled. Forcing the command type and
        /// button visibility happens before _initialized turns true, so any ValueChanged they raise
        /// cannot start a validation.
        /// </summary>
        private void InitializeInitialValues()
        {
            if (_queryEditor != null)
            {
                _oldQueryText = ExpressionConverter.ConvertTo(DataSet.Query.CommandText, typeof(string)) as string;
                _queryEditor.Text = _oldQueryText;
            }

            if (_queryToolbar != null)
                _queryToolbar.ValidateItem.Enabled = false;

            ResetCommandType();

            SetVqdDesignButtonVisibility();

            _initialized = true;
        }

        /// <summary>
        /// Detaches the handlers attached in InitializeComponents for the text box, typed editor
        /// and toolbar before the base class disposes the controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _queryEditor != null)
            {
                _queryEditor.TextChanged -= _queryEditor_TextChanged;
                _queryEditor.Validating -= _queryEditor_Validating;
                _queryEditor.Validated -= _queryEditor_Validated;
            }

            if (disposing && _commandTextEditor != null)
            {
                _commandTextEditor.Validating -= _commandTextEditor_Validating;
                _commandTextEditor.Validated -= _commandTextEditor_Validated;
            }

            if (disposing && _queryToolbar != null)
            {
                _queryToolbar.ItemCommand -= _queryToolbar_ItemCommand;
                _queryToolbar.Validated -= _queryToolbar_Validated;
            }

            base.Dispose(disposing);
        }

        private void _commandTypeEditor_ValueChanged(object sender, EventArgs e)
        {
            SetVqdDesignButtonVisibility();
        }

        /// <summary>
        /// The Design button is shown only when the command type is Text; on the typed-editor path
        /// there is no toolbar and nothing changes.
        /// </summary>
        private void SetVqdDesignButtonVisibility()
        {
            var currentCommandType = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            if (_queryToolbar != null)
                _queryToolbar.DesignButtonVisible = currentCommandType == QueryCommandType.Text;
        }

        /// <summary>
        /// Keeps the command type valid for the provider, compared case-sensitively. Example:
        /// TableDirect with provider "SQL" becomes Text, while TableDirect with "OLEDB" is kept.
        /// JSON and XML sources are always forced to Text, whatever type was stored.
        /// </summary>
        private void ResetCommandType()
        {
            var currentCommandType = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            var currentDataProvider = DataSource.ConnectionProperties.DataProvider;

            if (currentCommandType == QueryCommandType.TableDirect)
            {
                if (currentDataProvider != "OLEDB")
                {
                    currentCommandType = QueryCommandType.Text;
                    _commandTypeEditor.Value = currentCommandType;
                }
            }

            if (currentDataProvider == "JSON" || currentDataProvider == "XML")
            {
                currentCommandType = QueryCommandType.Text;
                _commandTypeEditor.Value = currentCommandType;
            }
        }

        /// <summary>
        /// Commits the editor text to the data set whenever the toolbar finishes validating.
        /// </summary>
        private void _queryToolbar_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Dispatches toolbar clicks: Design opens a provider-specific designer, BuildExpression
        /// opens the expression builder, and Validate runs query validation.
        /// </summary>
        private void _queryToolbar_ItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
        {
            if (e.Item == _queryToolbar.DesignItem)
            {
                // if query is changed, invalidate cached schema.
                IDataSet oldDataSet = null;
                // A copy of the current data set is taken only when the cache already holds a
                // schema for it, so the entry can be found and evicted afterwards.
                if (_schemaCacheService?.GetSchema(DataSet) != null)
                {
                    oldDataSet = GetCurrentDataSetCopy();
                }

                var reportParameters = TypeDescriptor.GetProperties(_report)["ReportParameters"];
                // Wraps the designer run in a change of the report's ReportParameters property,
                // because the designer can add report parameters.
                using (new ComponentUpdate(_report, reportParameters))
                {
                    OpenQueryDesigner();
                }
                // Evicts the cached schema only when the designer changed the command text,
                // compared as strings. An unchanged query keeps its cached schema.
                if (oldDataSet != null && !string.Equals(oldDataSet.Query.CommandText.ToString(), DataSet.Query.CommandText.ToString()))
                    if (_schemaCacheService?.GetSchema(oldDataSet) != null)
                        _schemaCacheService.Remove(oldDataSet);
            }
            else if (e.Item == _queryToolbar.BuildExpressionItem)
            {
                ShowExpressionBuilderDialog();
            }
            else if (e.Item == _queryToolbar.ValidateItem)
            {
                ValidateQueryAndGetSchema();
            }
        }

        /// <summary>
        /// Routes by provider name, compared case-sensitively: XML and EXCEL open their own editors
        /// and return, JSON opens the JSON designer, and every other provider gets the general
        /// query designer. A missing connection properties object gives an empty provider name and
        /// therefore the general designer.
        /// </summary>
        private void OpenQueryDesigner()
        {
            IDataSet dataSet;
            var connectionProperties = DataSource.GetConnectionProperties(ServiceProvider.GetService<ResourceLocator>());
            var dataProvider = connectionProperties != null ? connectionProperties.DataProvider : "";
            if (dataProvider == "XML")
            {
                OpenXmlQueryDesigner();
                return;
            }
            if (dataProvider == "EXCEL")
            {
                OpenExcelQueryEditor();
                return;
            }
            // The active form becomes the owner of dialogs and error boxes, falling back to this
            // page when no form is active.
            var ownerForm = (Control)Form.ActiveForm ?? this;
            try
            {
                dataSet = GetCurrentDataSetCopy();
                // Shared callback for the designers. It turns the text into an ExpressionInfo,
                // falling back to FromString when the converter returns something else. It returns
                // early when the text equals the copy's current command text. Otherwise it pushes
                // text and parameters into the editor, validates non-empty text, and commits the
                // editor text to the data set.
                Action<string> setCommandText = s => Invoke((MethodInvoker) (() =>
                {
                    var commandText = (ExpressionConverter.ConvertFrom(s) as ExpressionInfo)?? ExpressionInfo.FromString(s);
                    if (string.Equals(dataSet.Query.CommandText.ToString(),commandText.ToString())) return;
                    dataSet.Query.CommandText = commandText;
                    _setCommandText(s, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
                    if (!string.IsNullOrEmpty(s))
                        ValidateQueryAndGetSchema();
                    UpdateDataSetCommandTextFromUI();
                }));

                var credentials = DataSource.GetCredentials(ServiceProvider, this);
                if (dataProvider == "JSON")
                    OpenJsonQueryDesigner(dataSet, credentials, setCommandText);
                else
                    OpenDefaultQueryDesigner(dataSet, credentials, setCommandText, ownerForm);
            }
            catch (Exception ex)
            {
                // Any failure while preparing the copy, credentials or designer is shown as a
                // plain message box with the exception text.
                MessageBox.Show(ownerForm, ex.Message);
            }
        }

        /// <summary>
        /// An expression command text is evaluated first, so the designer edits the resulting
        /// string. The schema is fetched lazily through a delegate that queries the data source
        /// with the root path "$". Nothing is shown when no IUIService is available.
        /// </summary>
        private void OpenJsonQueryDesigner(IDataSet dataSet, Credentials2 credentials, Action<string> setCommandText)
        {
            var query = dataSet.Query;
            if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
                query = EvaluateQuery(query);
            var queryDesigner = new JsonQueryDesignerForm(() => _schemaProvider.GetSchema(DataSource, new Query() { CommandText = (ExpressionInfo)"$" }, credentials), true)
            {
                Text = DdrResources.QueryDesignerTitleJson,
                Query = (string)query.CommandText
            };
            queryDesigner.StartPosition = FormStartPosition.CenterParent;
            var uiService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
            if (uiService is null)
                return;

            // In multi-query mode the first query becomes this data set's command text. Each
            // remaining query is added as a new data set (with nested ones) through the report
            // explorer, and only when that explorer service is present.
            if (uiService.ShowDialog(queryDesigner) == DialogResult.OK)
                if (!queryDesigner.MultiQueriesEnabled)
                    setCommandText(queryDesigner.Query);
                else
                {
                    var firstQuery = queryDesigner.Queries.FirstOrDefault();
                    setCommandText(firstQuery);
                    ReportExplorer2 nameHandler = this._serviceProvider.GetService(typeof(ITreeView)) as ReportExplorer2;
                    if (queryDesigner.Queries.Any() && nameHandler != null)
                    {
                        foreach (var query1 in queryDesigner.Queries.Skip(1))
                        {
                            nameHandler.AddDataSetWithNested(DataSource, query1, credentials);
                        }
                    }
                }
        }

        /// <summary>
        /// Hides the Design button and shows the wait image while the general designer's schema is
        /// loaded, so it cannot be clicked again meanwhile.
        /// </summary>
        private void TurnWaitStateOn()
        {
            this.Cursor = Cursors.WaitCursor;
            this._queryToolbar.ShowWaitImage(true);
            this._queryToolbar.DesignButtonVisible = false;
        }

        private void TurnWaitStateOff()
        {
            this._queryToolbar.ShowWaitImage(false);
            this._queryToolbar.DesignButtonVisible = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// async void, so the caller returns at the first await. The schema check runs on a
        /// thread-pool thread, and execution after the await goes back to the UI thread to restore
        /// the toolbar. A non-null error message is shown and the designer is not opened.
        /// </summary>
        private async void OpenDefaultQueryDesigner(IDataSet dataSet, Credentials2 credentials, Action<string> setCommandText, Control owner)
        {
            var queryDesignerHostBuilder = new QueryDesignerHostBuilder(
                DataSource,
                credentials,
                ServiceProvider,
                parametersConverter: null,
                schemaProvider: ServiceProvider.GetService<IDataSourceService>());

            TurnWaitStateOn();
            var errorMessage = await Task.Run(() =>
                GetSchemaValidator.Validate(() => queryDesignerHostBuilder.ObtainSchema(), out DataSchema _));
            TurnWaitStateOff();
            if (errorMessage is not null)
            {
                MessageBox.Show(owner, errorMessage, DdrResources.InternalError, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            _queryHost = (IQueryDesignerHostInternal)queryDesignerHostBuilder.Build();
            // Starts the dialog with the current editor text, or an empty string when it cannot be
            // converted, and with the data set's query parameters.
            var queryDesigner = new QueryDesignerDialog(_queryHost)
            {
                Query = ExpressionConverter.ConvertTo(GetCurrentCommandText(), typeof(string)) as string ?? string.Empty,
                Parameters = dataSet.Query.QueryParameters.ConvertToParametersInfo()
            };

            if (queryDesigner.ShowDialog(owner, true) == DialogResult.OK)
            {
                var parametersHelper = new BuilderParametersHelper(_report, AddParameterToReportMethod);
                // Parameters is read for the list capacity; a null array gives a capacity of zero.
                var parametersToAdd = new List<QueryParameterInfo>(queryDesigner.Parameters?.Length ?? 0);
                if (queryDesigner.Parameters != null && queryDesigner.Parameters.Any())
                {
                    foreach (var parameter in queryDesigner.Parameters)
                    {
                        // Only parameters whose names are not already report parameters are passed
                        // on, compared ignoring case. Example: with report parameter "Year" and
                        // designer parameters "year" and "Region", only "Region" is added.
                        if (_report.ReportParameters.All(a => !a.Name.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            parametersToAdd.Add(parameter);
                        }
                    }
                }
                parametersHelper.EnsureParameters(parametersToAdd, dataSet, _queryHost.Dialect);
                // The command text is set after the parameters are ensured, so the validation
                // started by setCommandText sees them.
                setCommandText(queryDesigner.Query);
            }
        }

        /// <summary>
        /// Returns the query unchanged when it is null or no expression evaluator service is
        /// registered; otherwise returns the result of DataSourceManager evaluating it.
        /// </summary>
        private Query EvaluateQuery(Query query)
        {
            if (query == null)
                return query;
            if (_serviceProvider.GetService(typeof(IExpressionEvaluatorService)) is not IExpressionEvaluatorService evaluator)
                return query;
            return new DataSourceManager(evaluator).EvaluateQuery(query);
        }

        /// <summary>
        /// Gives the text the XML designer should start with: an empty string when query or schema
        /// is null, the first table's name when the command text is empty, the evaluated text for
        /// an expression, and the literal text otherwise. Example: empty command text and tables
        /// Orders, Items gives "Orders".
        /// </summary>
        private string GetXmlQueryCommandText(Query query, DataSchema dataSchema)
        {
            if (query == null || dataSchema == null)
                return String.Empty;

            if (dataSchema.Tables != null)
            {
                var firstTable = dataSchema.Tables.Any() ? dataSchema.Tables.First().Name?.Name : null;
                if (query.CommandText.IsEmptyString && firstTable != null)
                {
                    return firstTable;
                }
            }
            if (!query.CommandText.IsConstant && query.CommandText.IsExpression)
            {
                return (string)EvaluateQuery(query)?.CommandText;
            }
            return (string)query.CommandText;
        }

        /// <summary>
        /// Loads the XML schema before showing the designer; any failure shows a warning or error
        /// and returns without opening it.
        /// </summary>
        private void OpenXmlQueryDesigner()
        {
            IDataSet dataSet = GetCurrentDataSetCopy();
            Action<string> setCommandText = s => Invoke((MethodInvoker)(() =>
            {
                var commandText = (ExpressionConverter.ConvertFrom(s) as ExpressionInfo)?? ExpressionInfo.FromString(s);
                // Unlike the general designer callback, this compares the ExpressionInfo values
                // with == rather than their string forms.
                if (dataSet.Query.CommandText == commandText) return;
                dataSet.Query.CommandText = commandText;
                _setCommandText(s, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
                UpdateDataSetCommandTextFromUI();
            }));

            DataSchema schema;

            try
            {
                schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (XmlException)
            {
                ArMessageBox.Show(
                    this,
                    String.Format(CommonResources.InvalidXmlAction, DataSource.Name),
                    String.Format(CommonResources.InvalidXmlReason, DataSource.Name),
                    CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (WebException)
            {
                ArMessageBox.Show(
                    this,
                    String.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    String.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (System.IO.IOException)
            {
                ArMessageBox.Show(
                    this,
                    String.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    String.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (Exception exc)
            {
                ArMessageBox.Show(
                    this,
                    exc.Message,
                    CommonResources.ErrorCaption,
                    CommonResources.ErrorCaption,
                    MessageBoxIcon.Error);
                return;
            }

            var oldCommandText = GetXmlQueryCommandText(dataSet.Query, schema);

            var queryDesigner = new XmlQueryDesignerForm(schema)
            {
                Text = DdrResources.QueryDesignerTitleXml,
                Query = oldCommandText,
                StartPosition = FormStartPosition.CenterParent
            };

            // Validation runs after the new text is set, so it checks the selected columns against
            // that text.
            if (ShowDialog(queryDesigner) == DialogResult.OK)
            {
                setCommandText(queryDesigner.Query);
                // To be sure that selected columns from query is exists in report datafields.
                // And it shows be done after we'll set new command text.
                ValidateQueryAndGetSchema();
            }
        }

        /// <summary>
        /// Same flow as the XML editor, without a malformed-XML branch. Its callback is created
        /// only after the dialog returns OK and is called at once.
        /// </summary>
        private void OpenExcelQueryEditor()
        {
            var dataSet = GetCurrentDataSetCopy();
            DataSchema schema;

            try
            {
                schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (WebException)
            {
                ArMessageBox.Show(
                    this,
                    String.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    String.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (System.IO.IOException)
            {
                ArMessageBox.Show(
                    this,
                    String.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    String.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (Exception exc)
            {
                ArMessageBox.Show(
                    this,
                    exc.Message,
                    CommonResources.ErrorCaption,
                    CommonResources.ErrorCaption,
                    MessageBoxIcon.Error);
                return;
            }
            var query = dataSet.Query;
            // An expression command text is evaluated before it seeds the Excel designer, as for
            // JSON.
            if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
                query = EvaluateQuery(query);

            var queryDesigner = new GrapeCity.ActiveReports.Design.Controls.ExcelQueryDesignerForm(schema, _serviceProvider, (string)query.CommandText)
            {
                Text = CommonResources.QueryDesignerTextExcel,
                StartPosition = FormStartPosition.CenterParent
            };

            if (ShowDialog(queryDesigner) == DialogResult.OK)
            {
                Action<string> setCommandText = commandText => Invoke((MethodInvoker)(() =>
                {
                    var converter = (ExpressionConverter.ConvertFrom(commandText) as ExpressionInfo) ?? ExpressionInfo.FromString(commandText);
                    if (dataSet.Query.CommandText == converter) return;
                    dataSet.Query.CommandText = converter;
                    _setCommandText(commandText, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
                    UpdateDataSetCommandTextFromUI();
                }));
                setCommandText(queryDesigner.Query);
                ValidateQueryAndGetSchema();
            }
        }

        /// <summary>
        /// Called by BuilderParametersHelper. Off the UI thread it reposts itself with BeginInvoke
        /// and returns before the parameter is added. On the UI thread it adds the parameter inside
        /// a ReportParameters component update, so the change is recorded as a property change.
        /// </summary>
        private void AddParameterToReportMethod(Report report, ReportParameter parameter)
        {
            if (InvokeRequired)
            {
                BeginInvoke((Action)(() => AddParameterToReportMethod(report, parameter)));
                return;
            }
            var reportParameters = TypeDescriptor.GetProperties(report)["ReportParameters"];
            using var _ = new ComponentUpdate(report, reportParameters);
            report.ReportParameters.Add(parameter);
        }

        /// <summary>
        /// Prefers the designer's IUIService for showing dialogs and falls back to a modal dialog
        /// owned by this page.
        /// </summary>
        private DialogResult ShowDialog(Form form)
        {
            return (ServiceProvider.GetService(typeof(IUIService)) is IUIService uiService) ? uiService.ShowDialog(form) : form.ShowDialog(this);
        }

        /// <summary>
        /// Does nothing without an IDesignerHost or when the builder is not confirmed with OK.
        /// Otherwise the expression goes into whichever editor is active and is then committed to
        /// the data set.
        /// </summary>
        private void ShowExpressionBuilderDialog()
        {
            var designerHost = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designerHost == null)
                return;
            var expressionForm = new ExpressionForm(designerHost);
            
            var commandText = GetCurrentCommandText(); 
            expressionForm.Expression = (string)commandText;
            expressionForm.StartPosition = FormStartPosition.CenterParent;
            if (ShowDialog(expressionForm) != DialogResult.OK)
                return;

            if (_queryEditor != null)
            {
                
                _queryEditor.Text = expressionForm.Expression;
            }
            else
            {
                
                _commandTextEditor.ValueAsExpression = (ExpressionInfo)expressionForm.Expression;
            }

            // Only the text-box path validates here, and only for non-empty text. The typed-editor
            // path relies on its own Validating handler.
            if (_queryEditor != null && !string.IsNullOrEmpty(_queryEditor.Text))
                ValidateQueryAndGetSchema();

            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Empty text is not validated. The validation result cancels focus change only when it
        /// signals an unavailable provider, and not when focus is moving to a dialog's Cancel
        /// button, so the user can still close the dialog.
        /// </summary>
        private void _queryEditor_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(_queryEditor.Text))
                return;
            try
            {
                var reslt = ValidateQueryAndGetSchema();

                {
                    var dialogButton = FindForm()?.ActiveControl as Button;
                    if (dialogButton != null && dialogButton.DialogResult == DialogResult.Cancel)
                        return;
                }

                e.Cancel = reslt;
            }
            catch (Exception ex)
            {

                ArMessageBox msgBox = new ArMessageBox(ex.Message,
                    CommonResources.ErrorValidateQuery, CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
                ShowDialog(msgBox);
                Cursor = Cursors.Default;
            }
        }
        private void _queryEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Resets the background colour on every edit. Validate is enabled only for non-empty text
        /// that differs from the previous text. Example: "SELECT 1" edited to "SELECT 12" enables
        /// it, and clearing the box disables it.
        /// </summary>
        private void _queryEditor_TextChanged(object sender, EventArgs e)
        {
            _queryEditor.BackColor = ControlRendering.Colors.Content;

            if (_queryToolbar != null)
            {
                var queryText = _queryEditor.Text;

                _queryToolbar.ValidateItem.Enabled = !string.IsNullOrEmpty(queryText) &&
                                                     _oldQueryText != queryText;
                _oldQueryText = queryText;
            }
        }

        /// <summary>
        /// Ctrl+A selects the whole query text.
        /// </summary>
        private void _queryEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
            {
                _queryEditor.SelectAll();
            }
        }

        /// <summary>
        /// Unlike the text-box handler, this validates even when the value is empty. It applies the
        /// same Cancel-button exception before deciding whether to cancel.
        /// </summary>
        private void _commandTextEditor_Validating(object sender, CancelEventArgs e)
        {
            var res = ValidateQueryAndGetSchema();
            {
                var dialogButton = FindForm()?.ActiveControl as Button;
                if (dialogButton != null && dialogButton.DialogResult == DialogResult.Cancel)
                    return;
            }
            e.Cancel = res;
        }

        private void _commandTextEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Returns true only when the data source service or provider is unavailable; callers use
        /// that to cancel validation. Every other path returns false, including before
        /// initialization. A message of kind None is set first, which clears any earlier message on
        /// the editor.
        /// </summary>
        private bool ValidateQueryAndGetSchema()
        {
            if (!_initialized)
                return false;

            var messageKind = MessageKind.None;
            string messageText = string.Empty;
            if (_schemaProvider == null || !this.DataSource.IsSupportedDataProvider(this.ServiceProvider))
            {
                messageKind = MessageKind.Error;
                messageText = DataSetSmartPanel.DataProvider_not_available;
            }

            UserMessage userMessage;
            if (_queryEditor != null)
                userMessage = new UserMessage(messageKind, messageText, _queryEditor);
            else
                userMessage = new UserMessage(messageKind, messageText, _commandTextEditor);

            if (IsHandleCreated && !IsDisposed)
                Invoke((MethodInvoker)(() => UserMessageProvider.SetMessage(userMessage)));

            if (messageKind != MessageKind.None)
                return true;

            // On the text-box path a disabled Validate item means nothing changed since the last
            // check, so validation stops. Otherwise the item is disabled so the same text is not
            // validated twice.
            if (_queryToolbar != null)
            {
                var validateItemDisabled = !_queryToolbar.ValidateItem.Enabled;
                _queryToolbar.ValidateItem.Enabled = false;
                if (validateItemDisabled)
                    return false;
            }

            this.Cursor = Cursors.WaitCursor;
            var credentials = DataSource.GetCredentials(ServiceProvider, this);
            // Query parameters are gathered from the uncommitted editor text through a data set
            // copy and merged into the parameters page before the slower validation starts.
            var dataParameters = _schemaProvider.GetParameters(DataSource, GetCurrentDataSetCopy(), credentials);
            if (ParametersPage != null)
                ParametersPage.AddDataParameters(dataParameters);
            Cursor = Cursors.Default;

            // The wait form runs the delegate while it is shown modally, and the delegate makes
            // every UI change through Invoke. The Design item is hidden during validation and its
            // visibility is worked out again from the schema afterwards. A schema is fetched only
            // for a query the service reports as Valid.
            using (var waitForm = new WaitForm(() =>
            {
                Invoke((MethodInvoker)(() =>
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (_queryToolbar != null)
                        _queryToolbar.DesignItem.Visible = false;
                }));

                var queryValidation = _schemaProvider.ValidateQuery(DataSource, GetCurrentDataSetCopy(), credentials);

                Invoke((MethodInvoker)(() => HandleQueryValidationResults(queryValidation)));

                ISchemaModel schema = null;
                if (queryValidation.Result == QueryValidationResult.Valid)
                {
                    var tmp = GetCurrentDataSetCopy();
                    schema = PerformQueryUpdate(tmp, credentials);
                }

                Invoke((MethodInvoker)(() =>
                {
                    this.Cursor = Cursors.Default;

                    if (_queryToolbar != null)
                        _queryToolbar.DesignItem.Visible = this.DataSource.IsVqdSupported(this.ServiceProvider, this, schema);
                }));
            }))
            {
                waitForm.SetVisibleIcon(false);
                waitForm.ShowDialog(this);
            }

            return false;
        }

        /// <summary>
        /// Removes every data set nested under this one from the report, so PerformQueryUpdate can
        /// rebuild them from the new schema without duplicates.
        /// </summary>
        private void RemoveNestedDataSets(IDataSet dataSet)
        {
            var nestedDataSets = DataSetUtils.GetNestedDataSets(dataSet, _report?.DataSets).ToList();
            foreach (var nestedDataSet in nestedDataSets)
            {
                _report.DataSets.Remove(nestedDataSet);
            }
        }

        /// <summary>
        /// Prefers a cached schema and stores a freshly fetched one in the cache when one exists.
        /// Schema fields become database fields, and existing fields without a DataField
        /// (calculated ones) are kept. The field list is loaded into the fields page on the UI
        /// thread. Returns the schema, which may be null.
        /// </summary>
        private ISchemaModel PerformQueryUpdate(IDataSet dataSet, Credentials2 credentials)
        {
            RemoveNestedDataSets(dataSet);

            ISchemaModel schema = _schemaCacheService?.GetSchema(dataSet);
            if (schema == null)
            {
                schema = _schemaProvider.GetSchema(DataSource, dataSet, credentials);
                _schemaCacheService?.SetSchema(dataSet, schema);
            }

            var fields = schema?.Fields ?? Enumerable.Empty<ISchemaField>();

            var dbFields = DataSetUtils.GetFieldsFromSchema(fields);

            // Add existing fields (computed from schema ones) with changed calculated property
            dbFields.AddRange(dataSet.Fields.Where(f => string.IsNullOrEmpty(f.DataField)));

            if (FieldsPage != null)
                Invoke((MethodInvoker) (() => FieldsPage.LoadFields(dbFields)));

            // The report explorer is optional; when it is missing the data source tree is simply
            // not rebuilt.
            var ds = _serviceProvider.GetService(typeof(ITreeView)) as ReportExplorer2;

            var reportDataSets = TypeDescriptor.GetProperties(_report)["DataSets"];

            using (new ComponentUpdate(_report, reportDataSets))
            {
                // Runs inside a DataSets component update so adding child data sets counts as one
                // report change; child data sets are built only when a schema was found.
                if (schema != null)
                    DataSetUtils.CreateChildDataSets(_report.DataSets, dataSet, schema.Fields, dbFields);

                ds?.RebuildDataSourcesSubtree();
            }

            return schema;
        }

        /// <summary>
        /// Maps the outcome to a message: Invalid and NotSupported give a warning with the
        /// service's text, while NoDataSourceConnection and Valid give no message. The message and
        /// toolbar state are updated only while the page has a handle, is not disposed and is
        /// active.
        /// </summary>
        private void HandleQueryValidationResults(QueryValidationOutcome queryValidation)
        {
            UserMessage userMessage;

            MessageKind messageKind = MessageKind.None;
            string messageText = string.Empty;
            if (queryValidation.Result == QueryValidationResult.Invalid)
            {
                messageKind = MessageKind.Warning;
                messageText = queryValidation.Message;
            }
            else if (queryValidation.Result == QueryValidationResult.NotSupported)
            {
                messageKind = MessageKind.Warning;
                messageText = queryValidation.Message;
            }
            else if (queryValidation.Result == QueryValidationResult.NoDataSourceConnection)
            {
                messageKind = MessageKind.None;
                messageText = string.Empty;
            }

            if (_queryEditor != null)
                userMessage = new UserMessage(messageKind, messageText, _queryEditor);
            else
                userMessage = new UserMessage(messageKind, messageText, _commandTextEditor);

            if (IsHandleCreated && !IsDisposed && IsActive)
            {
                Invoke((MethodInvoker)(() => UserMessageProvider.SetMessage(userMessage)));

                var toolbarControl = UserMessageProvider as SmartPanelControl;
                if (toolbarControl != null)
                    toolbarControl.UpdateToolbarState((uint)userMessage.Kind > 0);
            }
        }

        /// <summary>
        /// Reads from whichever editor is active. The text-box result is null when the converter
        /// returns something other than an ExpressionInfo.
        /// </summary>
        private ExpressionInfo GetCurrentCommandText()
        {
            if (_queryEditor == null)
                return _commandTextEditor.ValueAsExpression;
            return ExpressionConverter.ConvertFrom(_queryEditor.Text) as ExpressionInfo;
        }

        /// <summary>
        /// Writes through ComponentProperty rather than assigning to the query directly, so the
        /// change goes through the component property path.
        /// </summary>
        private void UpdateDataSetCommandTextFromUI()
        {
            var commandText = ComponentProperty.Create(DataSet, CommandTextPropertyName);
            commandText.SetValue(GetCurrentCommandText());
        }

        /// <summary>
        /// Builds a separate data set holding the uncommitted editor text and the real data set's
        /// other query settings and collation flags. Service calls and schema cache keys use this
        /// copy, so validation never changes the real data set. Fields are not carried over.
        /// </summary>
        private IDataSet GetCurrentDataSetCopy()
        {
            var query = new Query
            {
                CommandText = GetCurrentCommandText(),
                CommandType = DataSet.Query.CommandType,
                DataSourceName = DataSet.Query.DataSourceName,
                Timeout = DataSet.Query.Timeout,
            };
            foreach (QueryParameter parameter in DataSet.Query.QueryParameters)
            {
                query.QueryParameters.Add(parameter);
            }

            return new PageReportModel.DataSet
            {
                Name = DataSet.Name,
                CaseSensitivity = DataSet.CaseSensitivity,
                Collation = DataSet.Collation,
                AccentSensitivity = DataSet.AccentSensitivity,
                KanatypeSensitivity = DataSet.KanatypeSensitivity,
                WidthSensitivity = DataSet.WidthSensitivity,
                Query = query
            };
        }

        /// <summary>
        /// Evaluates an expression to text, returning an empty string when no
        /// IExpressionEvaluatorService is registered.
        /// </summary>
        protected string EvaluateExpressionAsString(ExpressionInfo expr)
        {
            if (_serviceProvider.GetService<IExpressionEvaluatorService>() is not { } eval)
            {
                return "";
            }
            else
            {
                return Convert.ToString(eval.Evaluate(expr));
            }
        }

        public override Guid UserContext => ChartUserContexts.DatasetSPQueryContext;
    }
}
