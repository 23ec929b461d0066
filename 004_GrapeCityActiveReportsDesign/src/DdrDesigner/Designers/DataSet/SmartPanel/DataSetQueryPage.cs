/*
 * Edits a data set's query (command type, command text and timeout) in a smart panel page, and
 * keeps the data set's fields and child data sets in step with the query's schema. The constructor
 * picks the command text editor from the data provider list. With no custom editor type it uses a
 * multiline text box plus a toolbar with design, expression and validate items; otherwise it uses
 * a typed value editor. Designer dialogs work on a copy of the data set built from the editor's
 * current text, and push the chosen text back through the _setCommandText delegate on the UI
 * thread. Validating runs ValidateQueryAndGetSchema, which loads parameters, checks the query and,
 * when it is valid, rebuilds fields and nested data sets from a cached or freshly fetched schema.
 * Validated writes the editor text back to the data set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Dialogs;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    /// <summary>
    /// One instance serves one data set and its data source. The _queryEditor/_queryToolbar pair
    /// and _commandTextEditor are mutually exclusive: exactly one layout is built in
    /// InitializeComponents, and most methods branch on whether _queryEditor is null.
    /// </summary>
    internal sealed class DataSetQueryPage : DataSetBasePageWithSchemaUpdate
    {
        #region Constants
        /// <summary>
        /// The text box's default height is multiplied by this, so a 20-pixel single-line box
        /// becomes a 160-pixel query area.
        /// </summary>
        private const int QueryEditorHeightFactor = 8;
        /// <summary>
        /// Names passed to the editors and to ComponentProperty.Create to select which data set
        /// property each one edits.
        /// </summary>
        private const string CommandTypePropertyName = "CommandType";
        private const string CommandTextPropertyName = "CommandText";
        private const string TimeoutPropertyName = "Timeout";
        #endregion

        #region Static fields
        /// <summary>
        /// Shared by every instance. It turns the data set's ExpressionInfo into editor text
        /// (ConvertTo string) and turns edited text back into an ExpressionInfo (ConvertFrom).
        /// </summary>
        private static readonly StringExpressionInfoConverter ExpressionConverter = new StringExpressionInfoConverter();
        #endregion

        #region Fields
        private TypedValueEditor _commandTypeEditor;
        private TypedValueEditor _commandTextEditor;
        private TextBoxEx _queryEditor;
        private QueryToolbar _queryToolbar;
        private AssociatedControlGroup _queryControlGroup;
        private TypedValueEditor _timeoutEditor;
        /// <summary>
        /// Set only at the end of InitializeInitialValues. Until then ValidateQueryAndGetSchema
        /// returns false at once, so validation cannot run while the editors are being filled.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Assigned when the generic query designer is built; OpenDefaultQueryDesigner reads its
        /// Dialect when it syncs report parameters.
        /// </summary>
        private IQueryDesignerHostInternal? _queryHost;
        private readonly Win.Internal.SchemaProvider _dataSourceManager;          // current report data source manager
        private readonly Win.Internal.DataSourceSchemaProvider _schemaProvider;             // schema provider wrapper
        private Win.Internal.DataSourceSchemaCache? _schemaCacheService;     // schema cache service
        private readonly Report _report;
        /// <summary>
        /// Built in InitializeComponents to match the chosen editor. Designer callbacks pass it the
        /// new text and the copy's query parameters, and it applies them on the UI thread through
        /// Invoke.
        /// </summary>
        private Action<string, ICollection<QueryParameter>> _setCommandText;
        private readonly IServiceProvider _serviceProvider;

        /// <summary>
        /// Text last seen by the text box; TextChanged compares against it to decide whether the
        /// Validate item should be enabled.
        /// </summary>
        private string? _oldQueryText;
        #endregion
        #region Static constructor
        static DataSetQueryPage()
        {
            // Runs once, before the first instance is created, so this call comes before any use
            // of the resource types by this class.
            EmbeddedResourceManager.InjectTo(typeof(CommonResources), typeof(Resources.Ddr.Resources));
        }
        #endregion

        private readonly PageReportModel.DataSource _dataSource;
        private PageReportModel.DataSource DataSource => _dataSource;

        public DataSetQueryPage(IServiceProvider serviceProvider, IDataSet dataSet, PageReportModel.DataSource dataSource, Report report)
            : base(serviceProvider, dataSet, "Query_Panel")
        {
            // A null data source fails fast, because the constructor reads its connection
            // properties straight away; the report argument is not checked.
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            _report = report;
            // Each of these services may be missing. A null _dataSourceManager makes validation
            // report that the data provider is not available.
            _dataSourceManager = serviceProvider.GetService(typeof(Win.Internal.SchemaProvider)) as Win.Internal.SchemaProvider;
            _schemaProvider = Win.Internal.ServiceProviderExtensions.FindService<Win.Internal.DataSourceSchemaProvider>(serviceProvider);
            _schemaCacheService = serviceProvider.GetService(typeof(Win.Internal.DataSourceSchemaCache)) as Win.Internal.DataSourceSchemaCache;
            _serviceProvider = serviceProvider;
            try
            {
                // The wait cursor covers editor creation; the finally block restores the default
                // cursor even if creation throws.
                Cursor.Current = Cursors.WaitCursor;
                // Chooses the first provider whose InvariantName matches the connection's
                // DataProvider, ignoring case, so "sql" matches "SQL". FirstOrDefault yields null
                // when nothing matches or the match has no editor type, and null selects the plain
                // text box layout.
                InitializeComponents(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.SmartPanelDataProviderManager.Create(serviceProvider)
                    .AvailableDataProviders
                    .Where(dp => string.Equals(dataSource.ConnectionProperties.DataProvider, dp.InvariantName, StringComparison.InvariantCultureIgnoreCase))
                    .Select(dp => dp.CommandTextEditorType)
                    .FirstOrDefault());
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        #region UI update events handling
        protected override void OnUpdateStopped()
        {
            // The toolbar exists only in the text box layout; without a window handle, or once
            // disposed, the control must not be touched.
            if (_queryToolbar == null)
                return;
            if (!IsHandleCreated || IsDisposed)
                return;
            _queryToolbar.ShowWaitImage(false);
        }

        protected override void OnUpdateStarted()
        {
            if (_queryToolbar == null)
                return;
            if (!IsHandleCreated || IsDisposed)
                return;
            _queryToolbar.ShowWaitImage(true);
        }
        #endregion

        private void InitializeComponents(Type commandTextCustomEditor)
        {
            _commandTypeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonResources.LabelCommandType, DataSet, CommandTypePropertyName);
            _commandTypeEditor.ValueChanged += _commandTypeEditor_ValueChanged;
            // No custom editor: the command text is edited as raw text in a text box, and is
            // converted to and from an expression by ExpressionConverter.
            if (commandTextCustomEditor == null)
            {
                _queryEditor = new TextBoxEx(ServiceProvider, null);
                _queryEditor.Multiline = true;
                _queryEditor.Height *= QueryEditorHeightFactor;
                _queryEditor.ScrollBars = ScrollBars.Vertical;
                _queryEditor.TextChanged += _queryEditor_TextChanged;
                _queryEditor.Validating += _queryEditor_Validating;
                _queryEditor.Validated += _queryEditor_Validated;
                _queryEditor.KeyDown += _queryEditor_KeyDown;
                // Parameters are loaded before the text is assigned, so the parameters page is
                // current by the time TextChanged fires. Invoke blocks the caller until the UI
                // thread has run the body.
                _setCommandText = (text, qParams) =>
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        if(ParametersPage != null)
                            ParametersPage.LoadQueryParameters(qParams);
                        _queryEditor.Text = text;
                    }));
                };
            }
            else
            {
                var commandTextProperty = ComponentProperty.Create(DataSet, CommandTextPropertyName, commandTextCustomEditor);
                _commandTextEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonResources.LabelQueryString, commandTextProperty);
                _commandTextEditor.Validating += _commandTextEditor_Validating;
                _commandTextEditor.Validated += _commandTextEditor_Validated;
                // The custom editor layout ignores the parameter list and turns a null text into
                // an empty string.
                _setCommandText = (text, _) =>
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        _commandTextEditor.Value = text ?? string.Empty;
                    }));
                };
            }
            _timeoutEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonResources.LabelTimeout, DataSet, TimeoutPropertyName);
            if (commandTextCustomEditor == null)
            {
                // Whether the Design button is offered depends on the data source's visual query
                // designer support, which is checked once here.
                _queryToolbar = new QueryToolbar(ServiceProvider, this.DataSource.IsVqdSupported(ServiceProvider, this));
                _queryToolbar.SetDesignerTooltip(GetDesignerTooltip());
                _queryToolbar.ItemCommand += _queryToolbar_ItemCommand;
                _queryToolbar.Validated += _queryToolbar_Validated;
                // Groups the toolbar with the text box so the two are laid out as one unit.
                _queryControlGroup = new AssociatedControlGroup(_queryToolbar, _queryEditor, ServiceProvider);
            }

            // Controls are added top to bottom: command type, then the query area, then timeout.
            Controls.Add(_commandTypeEditor);
            if (_queryControlGroup != null)
                Controls.Add(_queryControlGroup);
            else
                Controls.Add(_commandTextEditor);
            Controls.Add(_timeoutEditor);
            // For JSON sources, moving focus to the toolbar's design control does not raise
            // Validating on the text box, so clicking Design does not first validate the current
            // text.
            if (string.Equals(_dataSource.ConnectionProperties.DataProvider, "JSON", StringComparison.InvariantCultureIgnoreCase))
            {
                _queryToolbar.DesignItem.Control.CausesValidation = false;
            }
            // Must run after all editors exist, because it reads _commandTypeEditor and writes to
            // _queryEditor and _queryToolbar.
            InitializeInitialValues();
        }

        /// <summary>
        /// Picks the toolbar tooltip by upper-cased provider name, so "json" gives the JSON
        /// designer tip. Missing connection properties give an empty name, which falls to the
        /// default query designer tip.
        /// </summary>
        private string GetDesignerTooltip()
        {
            var dataProvider = this.DataSource.GetConnectionProperties(this.ServiceProvider)?.DataProvider.ToUpperInvariant() ?? string.Empty;
            switch (dataProvider)
            {
                case "JSON":
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.TipEditWithJsonDesigner;
                case "XML":
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.TipEditWithXmlDesigner;
                case "EXCEL":
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.TipEditWithExcelDesigner;
                default:
                    return GrapeCity.ActiveReports.Design.Resources.CommonResources.TipEditWithQueryDesigner;
            }
        }
        private void InitializeInitialValues()
        {
            if (_queryEditor != null)
            {
                // Stored as the last-seen text before being assigned, so the TextChanged raised by
                // the assignment sees identical text and leaves Validate disabled.
                _oldQueryText = ExpressionConverter.ConvertTo(DataSet.Query.CommandText, typeof(string)) as string;
                _queryEditor.Text = _oldQueryText;
            }
            if (_queryToolbar != null)
                _queryToolbar.ValidateItem.Enabled = false;
            // The command type is normalised before the Design button's visibility is derived from
            // it.
            ResetCommandType();
            SetVqdDesignButtonVisibility();
            _initialized = true;
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the handlers attached in InitializeComponents for whichever layout was
            // built, and then lets the base class dispose the child controls.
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

        #region Command Type UI events handling
        private void _commandTypeEditor_ValueChanged(object? sender, EventArgs e)
        {
            SetVqdDesignButtonVisibility();
        }

        /// <summary>
        /// The Design button is shown only for the Text command type, for example hidden for
        /// StoredProcedure or TableDirect.
        /// </summary>
        private void SetVqdDesignButtonVisibility()
        {
            var commandType = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            if (_queryToolbar != null)
            {
                _queryToolbar.DesignButtonVisible = (commandType == QueryCommandType.Text);
            }
        }

        /// <summary>
        /// Normalises the stored command type for the current provider by writing through the
        /// editor. Provider names are compared with exact case here.
        /// </summary>
        private void ResetCommandType()
        {
            QueryCommandType commandType = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            var dataProvider = this.DataSource.ConnectionProperties.DataProvider;
            if (commandType == QueryCommandType.TableDirect)
            {
                // table direct is only supported by OLEDB provider
                if (dataProvider != "OLEDB")
                {
                    commandType = QueryCommandType.Text;
                    _commandTypeEditor.Value = commandType;
                }
            }
            // fix up command types for JSON and XML data providers
            if (dataProvider == "JSON" || dataProvider == "XML")
            {
                commandType = QueryCommandType.Text;
                _commandTypeEditor.Value = commandType;
            }
        }
        #endregion

        #region Commands handling (e.g. button clicks)
        /// <summary>
        /// Leaving the toolbar commits the editor's text to the data set.
        /// </summary>
        private void _queryToolbar_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        private void _queryToolbar_ItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
        {
            if (e.Item == _queryToolbar.DesignItem)
            {
                IDataSet? clonedDataSetBeforeQuery = null;
                // A copy taken before the designer runs keeps the old text, so the cache entry for
                // that text can still be found once the designer has changed the query.
                if (_schemaCacheService?.GetSchema(DataSet) != null)
                {
                    clonedDataSetBeforeQuery = GetCurrentDataSetCopy();
                }

                var reportParametersPropertyDescriptor = TypeDescriptor.GetProperties(_report)[nameof(Report.ReportParameters)];
                // Report parameter additions made while the designer opens are grouped into one
                // ReportParameters change.
                using (new ComponentUpdate(_report, reportParametersPropertyDescriptor))
                {
                    OpenQueryDesigner();
                }

                // Only a changed text invalidates the cache. For example, with "SELECT a" cached
                // and "SELECT b" chosen, the copy still holding "SELECT a" is used to remove the
                // stale entry.
                if (clonedDataSetBeforeQuery != null
                    && !string.Equals(clonedDataSetBeforeQuery.Query.CommandText.ToString(), DataSet.Query.CommandText.ToString()))
                {
                    if (_schemaCacheService?.GetSchema(clonedDataSetBeforeQuery) != null)
                    {
                        _schemaCacheService.Remove(clonedDataSetBeforeQuery);
                    }
                }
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
        /// Dispatches on the exact provider name: XML and EXCEL run their own flows and return,
        /// JSON gets the JSON designer, and any other name gets the generic query designer.
        /// </summary>
        private void OpenQueryDesigner()
        {
            var connectionProperties = this.DataSource.GetConnectionProperties(this.ServiceProvider);
            var provider = connectionProperties is not null && !string.IsNullOrEmpty(connectionProperties.DataProvider)
                ? connectionProperties.DataProvider
                : string.Empty;

            switch (provider)
            {
                case "XML":
                    OpenXmlQueryDesigner();
                    return;
                case "EXCEL":
                    OpenExcelQueryEditor();
                    return;
            }

            // Dialogs and error boxes are owned by the active form when there is one, otherwise by
            // this page.
            var owner = Form.ActiveForm != null ? (Control)Form.ActiveForm : this;
            try
            {
                // The designers edit a copy built from the editor's current text, not the data set
                // itself.
                var dataSet = GetCurrentDataSetCopy();

                Action<string> setCommandText = s =>
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        // Text the converter cannot turn into an ExpressionInfo is wrapped with
                        // ExpressionInfo.FromString instead.
                        var newExpression = ExpressionConverter.ConvertFrom(s) as ExpressionInfo ?? ExpressionInfo.FromString(s);

                        // Unchanged text leaves the cache, the editor and the data set untouched.
                        if (string.Equals(dataSet.Query.CommandText.ToString(), newExpression.ToString()))
                            return;

                        // The cached schema for the previous query text is dropped before the copy takes the new text.
                        if (_schemaCacheService?.GetSchema(dataSet) != null)
                            _schemaCacheService.Remove(dataSet);

                        dataSet.Query.CommandText = newExpression;
                        // Updates the editor and the parameters page, then validates non-empty
                        // text, and finally commits the editor text to the data set.
                        _setCommandText(s, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
                        if (!string.IsNullOrEmpty(s))
                            ValidateQueryAndGetSchema();
                        UpdateDataSetCommandTextFromUI();
                    }));
                };

                var credentials = this.DataSource.GetCredentials(ServiceProvider, this);

                if (provider == "JSON")
                    OpenJsonQueryDesigner(dataSet, credentials, setCommandText);
                else
                    OpenDefaultQueryDesigner(dataSet, credentials, setCommandText, owner);
            }
            catch (Exception ex)
            {
                // Only exceptions thrown before a designer method returns reach this handler;
                // their message is shown in a plain box.
                _ = MessageBox.Show(owner, ex.Message);
            }
        }

        private void OpenJsonQueryDesigner(IDataSet dataSet, Win.Internal.DataSourceCredentials credentials, Action<string> setCommandText)
        {
            // An expression-valued command text is evaluated first, so the JSON form receives a
            // plain string.
            var query = dataSet.Query;
            if (query is not null
                && !query.CommandText.IsConstant
                && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }

            // The schema callback asks for the schema using a fixed "$" query; a
            // DataSourceException yields a null schema rather than an error.
            var jForm = new Win.Internal.JsonQueryDesignerForm(() =>
            {
                try
                {
                    return _schemaProvider.GetSchema(this.DataSource, new Query() { CommandText = (ExpressionInfo)"$" }, credentials);
                }
                catch (DataSourceException)
                {
                    return null;
                }
            }, true)
            {
                Text = Resources.Ddr.Resources.QueryDesignerTitleJson,
                Query = (string)query.CommandText,
                StartPosition = FormStartPosition.CenterParent
            };
            // Without an IUIService the JSON form is never shown and nothing changes.
            if (!(ServiceProvider.GetService(typeof(IUIService)) is IUIService uiService))
                return;

            if (uiService.ShowDialog(jForm) == DialogResult.OK)
            {
                // Single-query mode: the form's one query becomes this data set's text.
                if (!jForm.MultiQueriesEnabled)
                {
                    setCommandText(jForm.Query);
                    return;
                }
                // Multi-query mode: the first query goes to this data set, and each later query is
                // added as a new data set on the same source.
                var activeSet = jForm.Queries.FirstOrDefault();
                setCommandText(activeSet);

                // Null when the service is missing or is not a ReportExplorerTree; in that case
                // queries after the first are not added.
                var dataSourcesService = _serviceProvider.GetService(typeof(Win.Internal.DataWizardService)) as Win.Internal.ReportExplorerTree;
                if (!jForm.Queries.Any() || dataSourcesService is null)
                    return;

                foreach (var newSet in jForm.Queries.Skip(1))
                {
                    dataSourcesService.AddDataSetWithNested(this.DataSource, newSet, credentials);
                }
            }
        }

        /// <summary>
        /// Paired with TurnWaitStateOff around the background schema check. Hiding the Design
        /// button keeps it from being clicked again while the check runs.
        /// </summary>
        private void TurnWaitStateOn()
        {
            Cursor = Cursors.WaitCursor;
            _queryToolbar.ShowWaitImage(true);
            _queryToolbar.DesignButtonVisible = false;
        }

        private void TurnWaitStateOff()
        {
            _queryToolbar.ShowWaitImage(false);
            _queryToolbar.DesignButtonVisible = true;
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Async void, so its caller regains control at the first await. ConfigureAwait(true)
        /// resumes on the UI thread, which TurnWaitStateOff and the dialogs require.
        /// </summary>
        private async void OpenDefaultQueryDesigner(IDataSet dataSet, Win.Internal.DataSourceCredentials credentials, Action<string> setCommandText, Control owner)
        {
            var queryDesignerHostBuilder = new QueryDesignerHostBuilder(this.DataSource, credentials, this.ServiceProvider, null!, null!);

            TurnWaitStateOn();
            // The host builder could use C/ODBC connector with connection timeout - which blocks UI, hence using a background thread
            string? failReason = await Task.Run(() => GetSchemaValidator.Validate(queryDesignerHostBuilder.ObtainSchema, out _)).ConfigureAwait(true);
            TurnWaitStateOff();
            // A non-null reason means the schema could not be obtained; it is shown and no
            // designer opens.
            if (failReason != null)
            {
                _ = MessageBox.Show(owner, failReason, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            _queryHost = (IQueryDesignerHostInternal)queryDesignerHostBuilder.Build();
            // The dialog starts from the editor's current text and from the copy's query
            // parameters.
            var qdialog = new QueryDesignerDialog(_queryHost)
            {
                Query = ExpressionConverter.ConvertTo(GetCurrentCommandText(), typeof(string)) as string ?? string.Empty,
                Parameters = dataSet.Query.QueryParameters.ConvertToParametersInfo()
            };

            if (qdialog.ShowDialog(owner, true) == DialogResult.OK)
            {
                var parametersUpdateService = new Win.Internal.PageReportParameterSync(_report, AddParameterToReportMethod);
                // A null qdialog.Parameters gives a list capacity of zero.
                var parameters = new List<QueryParameterInfo>(qdialog.Parameters?.Length ?? 0); // convert missing report parameters
                //Remove parameters that are already in the report
                if (qdialog.Parameters != null && qdialog.Parameters.Any())
                {
                    foreach (var parameter in qdialog.Parameters)
                    {
                        // Keeps only dialog parameters whose names are absent from the report,
                        // ignoring case. With dialog "Id" and "Region" and report "ID", only
                        // "Region" is passed on.
                        if (_report.ReportParameters.All(pr => !pr.Name.Equals(parameter.Name, StringComparison.OrdinalIgnoreCase)))
                        {
                            parameters.Add(parameter);
                        }
                    }
                }
                // EnsureParameters runs on every OK, even when no parameters are missing. The
                // caller's update scope has closed at the first await, so it opens its own.
                using (new ComponentUpdate(_report, TypeDescriptor.GetProperties(_report)[nameof(Report.ReportParameters)]))
                {
                    parametersUpdateService.EnsureParameters(parameters, dataSet, _queryHost.Dialect);
                }
                // The text is applied after the report parameters, so the validation run by
                // setCommandText sees them.
                setCommandText(qdialog.Query);
            }
        }

        /// <summary>
        /// Returns the query unchanged when it is null or no expression evaluator service exists;
        /// otherwise returns the evaluated query.
        /// </summary>
        private Query? EvaluateQuery(Query query)
        {
            if (query is null)
                return query;

            if (!(_serviceProvider.GetService(typeof(IExpressionEvaluatorService)) is IExpressionEvaluatorService evaluator))
                return query;

            return query.EvaluateAsQuery(evaluator);
        }

        /// <summary>
        /// Picks the XML designer's starting text. An empty command text with at least one schema
        /// table gives that first table's name; for tables Orders and Items it gives "Orders".
        /// Otherwise an expression is evaluated, and a constant is used as is.
        /// </summary>
        private string GetXmlQueryCommandText(Query query, Extensibility.Data.SchemaModel.DataSchema schema)
        {
            if (query is null || schema is null)
                return string.Empty;
            if (schema.Tables != null)
            {
                string? firstTableName = schema.Tables.Any() ? schema.Tables.First().Name?.Name : null;

                if (query.CommandText.IsEmptyString && firstTableName != null)
                    return firstTableName;
            }

            if (!query.CommandText.IsConstant
                    && query.CommandText.IsExpression)
            {
                return (string)EvaluateQuery(query)?.CommandText;
            }

            return (string)query.CommandText;
        }

        /// <summary>
        /// XML sources: the schema is read synchronously before the designer opens, and any failure
        /// ends the flow after a message.
        /// </summary>
        private void OpenXmlQueryDesigner()
        {
            var dataSet = GetCurrentDataSetCopy();
            Action<string> setCommandText = s =>
            {
                Invoke(new MethodInvoker(() =>
                {
                    var newExpression = ExpressionConverter.ConvertFrom(s) as ExpressionInfo ?? ExpressionInfo.FromString(s);
                    // ExpressionInfo equality is used to skip unchanged text.
                    if (dataSet.Query.CommandText == newExpression)
                        return;

                    dataSet.Query.CommandText = newExpression;
                    _setCommandText(s, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
                    UpdateDataSetCommandTextFromUI();
                }));
            };
            Extensibility.Data.SchemaModel.DataSchema schema;
            try
            {
                schema = _schemaProvider.GetSchema(this.DataSource, this.DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (XmlException)
            {
                ArMessageBoxDialog.Show(this, string.Format(CommonResources.InvalidXmlAction, DataSource.Name),
                    string.Format(CommonResources.InvalidXmlReason, DataSource.Name),
                    CommonResources.QueryBuilder, MessageBoxIcon.Warning);
                return;
            }
            catch (WebException)
            {
                ArMessageBoxDialog.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder, MessageBoxIcon.Warning);
                return;
            }
            catch (IOException)
            {
                ArMessageBoxDialog.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder, MessageBoxIcon.Warning);
                return;
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            string sCommmand = GetXmlQueryCommandText(dataSet.Query, schema);

            var xmlDesigner = new Win.Internal.XmlQueryDesignerForm(schema)
            {
                Text = Resources.Ddr.Resources.QueryDesignerTitleXml,
                Query = sCommmand,
                StartPosition = FormStartPosition.CenterParent
            };
            // On OK the text is applied and then validated unconditionally, so an empty result is
            // validated too.
            if (ShowDialog(xmlDesigner) == DialogResult.OK)
            {
                setCommandText(xmlDesigner.Query);
                ValidateQueryAndGetSchema();
            }
        }

        /// <summary>
        /// Excel sources follow the XML flow but have no XmlException case, and they pass an
        /// evaluated command text to the editor.
        /// </summary>
        private void OpenExcelQueryEditor()
        {
            var dataSet = GetCurrentDataSetCopy();
            Extensibility.Data.SchemaModel.DataSchema schema;
            try
            {
                schema = _schemaProvider.GetSchema(this.DataSource, this.DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (WebException)
            {
                ArMessageBoxDialog.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder, MessageBoxIcon.Warning);
                return;
            }
            catch (IOException)
            {
                ArMessageBoxDialog.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                    CommonResources.QueryBuilder, MessageBoxIcon.Warning);
                return;
            }
            catch (Exception ex)
            {
                _ = MessageBox.Show(this, ex.Message, CommonResources.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            var query = dataSet.Query;
            if (query is not null
                && !query.CommandText.IsConstant
                && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }

            var excelEditor = new Win.Internal.ExcelQueryEditorForm(schema, _serviceProvider, (string)query.CommandText)
            {
                Text = CommonResources.QueryDesignerTextExcel,
                StartPosition = FormStartPosition.CenterParent
            };
            if (ShowDialog(excelEditor) == DialogResult.OK)
            {
                SetCommandText(excelEditor.Query);
                ValidateQueryAndGetSchema();
            }

            // Local function capturing the copy; it works like the XML callback, skipping
            // unchanged text and committing the editor text afterwards.
            void SetCommandText(string s)
            {
                Invoke(new MethodInvoker(() =>
                {
                    var newExpression = ExpressionConverter.ConvertFrom(s) as ExpressionInfo ?? ExpressionInfo.FromString(s);
                    if (dataSet.Query.CommandText == newExpression)
                        return;

                    dataSet.Query.CommandText = newExpression;
                    _setCommandText(s, dataSet.Query.QueryParameters.Cast<QueryParameter>().ToList());
                    UpdateDataSetCommandTextFromUI();
                }));
            }
        }

        /// <summary>
        /// Callback used by the parameter sync to add a report parameter. Off the UI thread it
        /// re-queues itself with BeginInvoke and returns at once, so the add happens later on the
        /// UI thread.
        /// </summary>
        private void AddParameterToReportMethod(Report report, ReportParameter reportParameter)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddParameterToReportMethod(report, reportParameter)));
                return;
            }
            var propertyDescriptor = TypeDescriptor.GetProperties(report)[nameof(Report.ReportParameters)];
            // Each added parameter is recorded as a ReportParameters change on the report.
            using (var action = new ComponentUpdate(report, propertyDescriptor))
            {
                report.ReportParameters.Add(reportParameter);
            }
        }

        /// <summary>
        /// Uses the designer's IUIService when available; otherwise shows the form modally, owned
        /// by this page.
        /// </summary>
        private DialogResult ShowDialog(Form form)
        {
            var uiService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
            return uiService is not null ? uiService.ShowDialog(form) : form.ShowDialog(this);
        }

        private void ShowExpressionBuilderDialog()
        {
            // The expression builder needs the designer host; without one the command does
            // nothing.
            if (!(ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
                return;

            var expressionForm = new ExpressionForm(designerHost)
            {
                Expression = (string)this.GetCurrentCommandText(),
                StartPosition = FormStartPosition.CenterParent
            };
            if (ShowDialog(expressionForm) != DialogResult.OK)
                return;

            // The result goes to whichever editor exists. Only non-empty text box text is
            // validated before the value is committed to the data set.
            if (_queryEditor != null)
                _queryEditor.Text = expressionForm.Expression;
            else
                _commandTextEditor.ValueAsExpression = (ExpressionInfo)expressionForm.Expression;
            if (_queryEditor != null && !string.IsNullOrEmpty(_queryEditor.Text))
                ValidateQueryAndGetSchema();
            UpdateDataSetCommandTextFromUI();
        }
        #endregion

        #region Command text editor events handling
        private void _queryEditor_Validating(object sender, CancelEventArgs e)
        {
            // Empty text skips validation, so an empty query can always be left.
            if (string.IsNullOrEmpty(_queryEditor.Text))
                return;
            try
            {
                var result = ValidateQueryAndGetSchema();
                // When focus moved to a Cancel button the result is ignored, so the page or dialog
                // can still be cancelled.
                if ((FindForm()?.ActiveControl is Button button) && button.DialogResult == DialogResult.Cancel)
                    return;
                // True only when the data provider is unavailable, which keeps focus in the
                // editor.
                e.Cancel = result;
            }
            catch (Exception ex)
            {
                // Validation exceptions are reported instead of rethrown. e.Cancel stays false,
                // and the cursor left as a wait cursor by validation is reset.
                var dialog = new ArMessageBoxDialog(ex.Message, CommonResources.ErrorValidateQuery,
                    CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
                ShowDialog(dialog);
                Cursor = Cursors.Default;
            }
        }

        private void _queryEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        private void _queryEditor_TextChanged(object sender, EventArgs e)
        {
            // Any edit resets the background colour.
            _queryEditor.BackColor = ControlRendering.Colors.Content;
            if (_queryToolbar != null)
            {
                var qText = _queryEditor.Text;
                // Validate is enabled for non-empty text that differs from the last text seen.
                // Typing "SELECT 1" after "SELECT" enables it; clearing the box disables it.
                _queryToolbar.ValidateItem.Enabled = !string.IsNullOrEmpty(qText) && _oldQueryText != qText;
                _oldQueryText = qText;
            }
        }

        private void _queryEditor_KeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            if (keyEventArgs.Control)
            {
                // Ctrl+A selects the whole query text.
                if (keyEventArgs.KeyCode == Keys.A)
                {
                    _queryEditor.SelectAll();
                }
            }
        }

        private void _commandTextEditor_Validating(object? sender, CancelEventArgs e)
        {
            // Same cancel rule as the text box, but with no empty-text shortcut and no exception
            // handling.
            var result = ValidateQueryAndGetSchema();
            if ((FindForm()?.ActiveControl is Button button) && button.DialogResult == DialogResult.Cancel)
                return;
            e.Cancel = result;
        }

        private void _commandTextEditor_Validated(object? sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Returns true only when the data provider is unavailable, which tells Validating handlers
        /// to cancel. Before initialisation, when nothing changed, and after a full validation it
        /// returns false.
        /// </summary>
        private bool ValidateQueryAndGetSchema()
        {
            if (!_initialized)
                return false;
            var messageKind = MessageKind.None;
            string message = string.Empty;
            if (_dataSourceManager == null || !DataSource.IsSupportedDataProvider(ServiceProvider))
            {
                messageKind = MessageKind.Error;
                message = GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSet.DataProvider_not_available;
            }

            UserMessage userMessage;
            if (_queryEditor != null)
            {
                userMessage = new UserMessage(messageKind, message, _queryEditor);
            }
            else
            {
                userMessage = new UserMessage(messageKind, message, _commandTextEditor);
            }

            // Posting a message with kind None clears any earlier message on the editor.
            if (IsHandleCreated && !IsDisposed)
                Invoke(new MethodInvoker(() => UserMessageProvider.SetMessage(userMessage)));

            if (messageKind != MessageKind.None)
                return true;

            if (_queryToolbar != null)
            {
                // In the text box layout the Validate item's Enabled state marks unvalidated
                // edits. It is cleared here, so unchanged text is not validated twice.
                var nothingToValidate = !_queryToolbar.ValidateItem.Enabled;
                _queryToolbar.ValidateItem.Enabled = false;
                if (nothingToValidate)
                    return false;
            }

            Cursor = Cursors.WaitCursor;
            var credentials = this.DataSource.GetCredentials(ServiceProvider, this);
            // Parameters are read from a fresh copy of the current text and merged into the
            // parameters page before the query itself is validated.
            var parameters = _dataSourceManager.GetParameters(this.DataSource, GetCurrentDataSetCopy(), credentials);

            if (ParametersPage != null)
                ParametersPage.AddDataParameters(parameters);
            Cursor = Cursors.Default;
            // The wait dialog's work marshals every control access through Invoke, so it can run
            // away from the UI thread while the dialog is modal.
            using (var dialog = new Win.Internal.WaitProgressDialog(() =>
            {
                MethodInvoker invoker = () =>
                {
                    Cursor = Cursors.WaitCursor;
                    if (_queryToolbar != null)
                        _queryToolbar.DesignItem.Visible = false;
                };
                Invoke(invoker);
                var queryValidation = _dataSourceManager.ValidateQuery(this.DataSource, GetCurrentDataSetCopy(), credentials);

                Invoke(new MethodInvoker(() => HandleQueryValidationResults(queryValidation)));
                // Only a valid query rebuilds fields and nested data sets; other results just
                // display their message.
                if (queryValidation.Result == QueryValidationResult.Valid)
                {
                    var currentDataSetCopy = GetCurrentDataSetCopy();
                    PerformQueryUpdate(currentDataSetCopy, credentials);
                }
                invoker = () =>
                {
                    Cursor = Cursors.Default;
                    if (_queryToolbar != null)
                        _queryToolbar.DesignItem.Visible = this.DataSource.IsVqdSupported(this.ServiceProvider, this);
                };
                Invoke(invoker);
            }))
            {
                dialog.SetVisibleIcon(false);
                dialog.ShowDialog(this);
            }
            return false;
        }

        private void RemoveNestedDataSets(IDataSet dataSet)
        {
            // ToList snapshots the nested data sets first, so the report's collection is not
            // modified while it is being enumerated.
            foreach (var dataSetToRemove in DataSetUtils.GetNestedDataSets(dataSet, this._report?.DataSets).ToList())
            {
                _report.DataSets.Remove(dataSetToRemove);
            }
        }
        /// <summary>
        /// Replaces the data set's nested data sets and field list with ones derived from the
        /// schema. A cached schema is reused; otherwise it is fetched and stored in the cache.
        /// </summary>
        private Win.Internal.DataSchema2 PerformQueryUpdate(IDataSet dataSet, Win.Internal.DataSourceCredentials? credentials)
        {
            RemoveNestedDataSets(dataSet);

            var schema = _schemaCacheService?.GetSchema(dataSet);
            if (schema == null)
            {
                schema = _schemaProvider.GetSchema(this.DataSource, dataSet, credentials);
                _schemaCacheService?.SetSchema(dataSet, schema);
            }

            // A null schema gives no database fields. Existing fields with an empty DataField are
            // appended so they are not lost.
            var dbFields = DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<ISchemaField>());
            foreach (var field in DataSet.Fields.Where(f => String.IsNullOrEmpty(f.DataField)))
                dbFields.Add(field);

            if (FieldsPage != null)
            {
                Invoke(new MethodInvoker(() => FieldsPage.LoadFields(dbFields)));
            }

            var dataSourcesService = _serviceProvider.GetService(typeof(Win.Internal.DataWizardService)) as Win.Internal.ReportExplorerTree;
            var dataSetPropertyDescriptor = TypeDescriptor.GetProperties(_report)[nameof(Report.DataSets)];
            // Child data set creation and the tree rebuild are recorded as one DataSets change on
            // the report.
            using (var action = new ComponentUpdate(_report, dataSetPropertyDescriptor))
            {
                if (schema != null)
                    DataSetUtils.CreateChildDataSets(_report.DataSets, dataSet, schema.Fields, dbFields);
                dataSourcesService?.RebuildDataSourcesSubtree();
            }

            return schema;
        }

        /// <summary>
        /// Maps a validation result to a panel message. Invalid and NotSupported become warnings
        /// carrying the result's text; Valid and NoDataSourceConnection clear the message.
        /// </summary>
        private void HandleQueryValidationResults(Win.Internal.QueryValidation queryValidation)
        {
            var messageKind = MessageKind.None;
            var message = string.Empty;
            if (queryValidation.Result == QueryValidationResult.Invalid)
            {
                messageKind = MessageKind.Warning;
                message = queryValidation.Message;
            }
            else if (queryValidation.Result == QueryValidationResult.NotSupported)
            {
                messageKind = MessageKind.Warning;
                message = queryValidation.Message;
            }
            else if (queryValidation.Result == QueryValidationResult.NoDataSourceConnection)
            {
                messageKind = MessageKind.None;
                message = string.Empty;
            }

            UserMessage userMessage;
            if (_queryEditor != null)
            {
                userMessage = new UserMessage(messageKind, message, _queryEditor);
            }
            else
            {
                userMessage = new UserMessage(messageKind, message, _commandTextEditor);
            }

            // Messages are shown only while the page is active; the smart panel's toolbar state
            // reflects whether a message is present.
            if (IsHandleCreated && !IsDisposed && IsActive)
            {
                Invoke(new MethodInvoker(() => UserMessageProvider.SetMessage(userMessage)));
                if (UserMessageProvider is SmartPanelControl smartPanel)
                    smartPanel.UpdateToolbarState(userMessage.Kind != MessageKind.None);
            }
        }

        /// <summary>
        /// Returns the custom editor's expression, or the text box text converted to an expression;
        /// that conversion may yield null.
        /// </summary>
        private ExpressionInfo GetCurrentCommandText()
        {
            if (_queryEditor == null)
                return _commandTextEditor.ValueAsExpression;

            return ExpressionConverter.ConvertFrom(_queryEditor.Text) as ExpressionInfo;
        }

        /// <summary>
        /// Commits the editor's current command text to the real data set.
        /// </summary>
        private void UpdateDataSetCommandTextFromUI()
        {
            var commandTextProperty = ComponentProperty.Create(DataSet, CommandTextPropertyName);
            commandTextProperty.SetValue(GetCurrentCommandText());
        }

        /// <summary>
        /// Builds a detached data set from the editor's current text plus the stored command type,
        /// source name, timeout and comparison settings. The query parameter objects are added by
        /// reference and fields are not copied. Each call builds a new copy.
        /// </summary>
        private IDataSet GetCurrentDataSetCopy()
        {
            var query = new Query
            {
                CommandText = GetCurrentCommandText(),
                CommandType = DataSet.Query.CommandType,
                DataSourceName = DataSet.Query.DataSourceName,
                Timeout = DataSet.Query.Timeout
            };
            foreach (QueryParameter qp in DataSet.Query.QueryParameters)
                query.QueryParameters.Add(qp);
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

        private string EvaluateExpressionAsString(ExpressionInfo expression)
        {
            var evaluator = Win.Internal.ServiceProviderExtensions.FindService<IExpressionEvaluatorService>(_serviceProvider);
            if (evaluator == null)
                return "";
            return Convert.ToString(evaluator.Evaluate(expression));
        }
        #endregion

        public override Guid UserContext => Win.Internal.SmartPanelContexts.DatasetSPQueryContext;
    }
}
