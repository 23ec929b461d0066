/*
 * Hosts the smart-panel page that edits a report data set's query: its command type, command text
 * and timeout. When the data source's provider registers a command-text editor type, a typed value
 * editor is used; otherwise a multiline text box is paired with a toolbar offering design,
 * build-expression and validate commands. Edited text is written back to the live data set when a
 * control validates. Validation checks provider availability, collects parameters and, inside a
 * wait form, validates the query and reloads the schema, fields and nested child data sets. The
 * JSON, XML, Excel and default query designers work on a copy of the data set and return their
 * text through `_setCommandText`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
    using GrapeCity.ActiveReports.Core.Rendering.Tools;
    internal sealed class DataSetQueryPage : DataSetBasePageWithSchemaUpdate
    {
        /// <summary>
        /// Multiplier applied to the text box's default single-line height; a default height of 20
        /// would become 160.
        /// </summary>
        private const int QueryEditorHeightFactor = 8;
        /// <summary>
        /// Property name passed to the command type editor, so that editor reads and writes the
        /// data set's CommandType property by this name.
        /// </summary>
        private const string CommandTypePropertyName = "CommandType";
        /// <summary>
        /// Used both to build the custom command-text editor and to write the edited text back to
        /// the live data set, so both must name the same property.
        /// </summary>
        private const string CommandTextPropertyName = "CommandText";
        private const string TimeoutPropertyName = "Timeout";

        /// <summary>
        /// Converts between the editor's plain string and the ExpressionInfo stored in the query.
        /// It is static, so one converter serves every page instance.
        /// </summary>
        private static readonly Tools.StringExpressionInfoConverter ExpressionConverter = new Tools.StringExpressionInfoConverter();

        /// <summary>
        /// Only one of `_commandTextEditor` and `_queryEditor` is created, depending on whether the
        /// provider supplies an editor type. Most methods branch on whether `_queryEditor` is null.
        /// </summary>
        private DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _commandTypeEditor;
        private DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _commandTextEditor;
        /// <summary>
        /// Exists only in text box mode, together with `_queryToolbar` and `_queryControlGroup`;
        /// all three stay null when the provider supplies its own editor.
        /// </summary>
        private ReportViewerWinForms.UI.Controls.TextBoxEx _queryEditor;
        private QueryToolbar _queryToolbar;
        private Design.Controls.AssociatedControlGroup _queryControlGroup;
        private DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor _timeoutEditor;
        /// <summary>
        /// Stays false until InitializeInitialValues finishes, and ValidateQueryAndGetSchema
        /// returns at once while it is false, so the initial setup never triggers a query
        /// validation.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Host built by the default query designer. Its Dialect is read after the dialog closes to
        /// synchronize report parameters.
        /// </summary>
        private QueryDesigner.Implementation.IQueryDesignerHostInternal _queryHost;

        private readonly SchemaProvider _schemaProvider;
        private readonly PageReportModel.Report _report;
        /// <summary>
        /// Pushes designer output into the visible editor on the UI thread. The delegate is chosen
        /// in InitializeComponents: in text box mode it also reloads query parameters, while in
        /// editor mode it ignores them and maps null text to empty.
        /// </summary>
        private Action<string, ICollection<PageReportModel.QueryParameter>> _setCommandText;
        private readonly IServiceProvider _serviceProvider;
        /// <summary>
        /// Last text seen by the text box. TextChanged compares against it so the validate button
        /// is enabled only for text that really changed.
        /// </summary>
        private string _oldQueryText;
        private readonly PageReportModel.DataSource _dataSource;

        private PageReportModel.DataSource DataSource
        {
            get => _dataSource;
        }

        /// <summary>
        /// Runs once per type, before any instance is created, so that the resource strings used
        /// below are available.
        /// </summary>
        static DataSetQueryPage()
        {
            ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
                typeof(Resources.CommonResources),
                typeof(Resources.Ddr.Resources));
        }

        /// <summary>
        /// dataSource is required and a null value throws. A missing SchemaProvider service is
        /// tolerated here and is reported later by validation as an unavailable data provider.
        /// </summary>
        public DataSetQueryPage(IServiceProvider serviceProvider, PageReportModel.IDataSet dataSet, PageReportModel.DataSource dataSource, PageReportModel.Report report) :
            base(serviceProvider, dataSet, "Query_Panel")
        {
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            _report = report;
            _schemaProvider = serviceProvider.GetService(typeof(SchemaProvider)) as SchemaProvider;
            _serviceProvider = serviceProvider;
            // The wait cursor covers the provider lookup and control construction. The finally
            // block restores the default cursor even if initialization throws.
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var dataProviderManager = DdrDesigner.Designers.DataSource.SmartPanel.SmartPanelDataProviderManager.Create(serviceProvider);
                // Takes the editor type from the first registered provider whose invariant name
                // matches the connection's DataProvider, ignoring case. When no provider matches,
                // or the match has no editor type, the result is null and the page uses text box
                // mode.
                var editorType = dataProviderManager.AvailableDataProviders
                    .Where(by => string.Equals(dataSource.ConnectionProperties.DataProvider, by.InvariantName, StringComparison.InvariantCultureIgnoreCase))
                    .Select(by => by.CommandTextEditorType)
                    .FirstOrDefault();
                
                InitializeComponents(editorType);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Base hook for the end of an update. It does nothing in editor mode (no toolbar) or
        /// before the handle exists and after disposal, when toolbar drawing would fail.
        /// </summary>
        protected override void OnUpdateStopped()
        {
            if (_queryToolbar == null) return;
            if (!IsHandleCreated || IsDisposed) return;
            _queryToolbar.ShowWaitImage(false);
        }

        /// <summary>
        /// Mirror of OnUpdateStopped that shows the toolbar's wait image while an update runs.
        /// </summary>
        protected override void OnUpdateStarted()
        {
            if (_queryToolbar == null) return;
            if (!IsHandleCreated || IsDisposed) return;
            _queryToolbar.ShowWaitImage(true);
        }

        /// <summary>
        /// Builds the controls for one of two modes. Text box mode is used when
        /// commandTextEditorType is null; otherwise a TypedValueEditor is bound to the CommandText
        /// property using the given editor type.
        /// </summary>
        private void InitializeComponents(Type commandTextEditorType)
        {
            _commandTypeEditor = new DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider,
                                                               DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                                                               Resources.CommonResources.LabelCommandType,
                                                               DataSet,
                                                               CommandTypePropertyName);
            // A change of command type only affects whether the design button is shown.
            _commandTypeEditor.ValueChanged += _commandTypeEditor_ValueChanged;

            if (commandTextEditorType == null)
            {
                _queryEditor = new ReportViewerWinForms.UI.Controls.TextBoxEx(ServiceProvider, null);
                _queryEditor.Multiline = true;
                _queryEditor.Height *= QueryEditorHeightFactor;
                _queryEditor.ScrollBars = ScrollBars.Vertical;
                _queryEditor.TextChanged += _queryEditor_TextChanged;
                _queryEditor.Validating += _queryEditor_Validating;
                _queryEditor.Validated += _queryEditor_Validated;
                _queryEditor.KeyDown += _queryEditor_KeyDown;
                // Marshals to the UI thread through Invoke, which requires the page handle.
                // Parameters are loaded before the text is set, and setting Text raises
                // TextChanged, which updates the validate button.
                _setCommandText = (cb, b) => Invoke((MethodInvoker)(() =>
                {
                    ParametersPage?.LoadQueryParameters(b);
                    _queryEditor.Text = cb;
                }));
            }
            else
            {
                // Wraps the data set's CommandText property with the provider's editor type, so
                // the TypedValueEditor shows that editor.
                var cDescriptor = DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(DataSet, CommandTextPropertyName, commandTextEditorType);
                _commandTextEditor = new DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider,
                    DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                    Resources.CommonResources.LabelQueryString,
                    cDescriptor);
                _commandTextEditor.Validating += _commandTextEditor_Validating;
                _commandTextEditor.Validated += _commandTextEditor_Validated;
                // Query parameters are not used in this mode; null text becomes an empty string
                // for the editor.
                _setCommandText = (cc, b) => Invoke((MethodInvoker)(() => _commandTextEditor.Value = cc ?? string.Empty));
            }

            _timeoutEditor = new DdrDesigner.Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider,
                                                                DdrDesigner.Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
                                                                Resources.CommonResources.LabelTimeout,
                                                                DataSet,
                                                                TimeoutPropertyName);

            if (commandTextEditorType == null)
            {
                // Whether the design button exists is decided from the data source alone, with no
                // schema yet.
                _queryToolbar = new QueryToolbar(ServiceProvider, DataSource.IsVqdSupported(ServiceProvider, null));
                _queryToolbar.SetDesignerTooltip(GetDesignerTooltip());
                _queryToolbar.ItemCommand += _queryToolbar_ItemCommand;
                _queryToolbar.Validated += _queryToolbar_Validated;
                // Groups the toolbar with the text box so that they are added and laid out as one
                // control.
                _queryControlGroup = new Design.Controls.AssociatedControlGroup(_queryToolbar, _queryEditor, ServiceProvider);
            }

            // Add controls in proper order
            Controls.Add(_commandTypeEditor);
            // The controls are added in this order: command type, query (the group in text box
            // mode, the editor otherwise), then timeout.
            if (_queryControlGroup != null)
            {
                Controls.Add(_queryControlGroup);
            }
            else
            {
                Controls.Add(_commandTextEditor);
            }

            Controls.Add(_timeoutEditor);

            // For a JSON provider, clicking the design button no longer raises validation of the
            // focused query text box, so the JSON designer opens without validating the current
            // text first. The provider name is compared ignoring case here.
            if (string.Equals(_dataSource.ConnectionProperties.DataProvider, "JSON", StringComparison.InvariantCultureIgnoreCase))
            {
                _queryToolbar.DesignItem.Control.CausesValidation = false;
            }

            InitializeInitialValues();
        }

        /// <summary>
        /// Upper-cases the resolved provider name to pick a tooltip, so "json" becomes "JSON" and
        /// gets the JSON tip. When no connection properties resolve, the name is empty and the
        /// generic query designer tip is returned.
        /// </summary>
        private string GetDesignerTooltip()
        {
            var driverName = _dataSource.GetConnectionProperties(ServiceProvider.GetService<ResourceLocator>())?.DataProvider.ToUpperInvariant() ?? string.Empty;
            switch (driverName)
            {
                case "JSON":
                    return Resources.CommonResources.TipEditWithJsonDesigner;
                case "XML":
                    return Resources.CommonResources.TipEditWithXmlDesigner;
                case "EXCEL":
                    return Resources.CommonResources.TipEditWithExcelDesigner;
            }

            return Resources.CommonResources.TipEditWithQueryDesigner;
        }

        /// <summary>
        /// Loads the saved state into the controls and then sets `_initialized`, so every step here
        /// runs with validation switched off.
        /// </summary>
        private void InitializeInitialValues()
        {
            if (_queryEditor != null)
            {
                // `_oldQueryText` is stored before Text is assigned, so the TextChanged this
                // raises sees identical text and leaves the validate button disabled.
                _oldQueryText = ExpressionConverter.ConvertTo(DataSet.Query.CommandText, typeof(string)) as string;
                _queryEditor.Text = _oldQueryText;
            }

            if (_queryToolbar != null)
            {
                _queryToolbar.ValidateItem.Enabled = false;
            }

            // May change the command type; the visibility check below then reflects the final
            // type.
            ResetCommandType();
            
            SetVqdDesignButtonVisibility();

            _initialized = true;
        }

        /// <summary>
        /// Detaches the handlers attached in InitializeComponents, checking each control for null
        /// because only one mode's controls exist.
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
        /// Shows the design button only for the Text command type; with StoredProcedure, for
        /// example, it is hidden. The command type is read from the property before the null check,
        /// so this also runs in editor mode.
        /// </summary>
        private void SetVqdDesignButtonVisibility()
        {
            var commandType = (PageReportModel.QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            if (_queryToolbar != null)
            {
                _queryToolbar.DesignButtonVisible = (commandType == PageReportModel.QueryCommandType.Text);
            }
        }

        /// <summary>
        /// Normalizes the command type for the provider, using case-sensitive name checks.
        /// TableDirect is kept only for "OLEDB" and is otherwise turned into Text; JSON and XML
        /// always get Text.
        /// </summary>
        private void ResetCommandType()
        {
            var currentCommandType = (PageReportModel.QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            string dataProviderName = DataSource.ConnectionProperties.DataProvider;

            if (currentCommandType == PageReportModel.QueryCommandType.TableDirect)
            {
                if (dataProviderName != "OLEDB")
                {

                    currentCommandType = PageReportModel.QueryCommandType.Text;
                    _commandTypeEditor.Value = currentCommandType;
                }
            }

            if (dataProviderName == "JSON" || dataProviderName == "XML")
            {
                currentCommandType = PageReportModel.QueryCommandType.Text;
                _commandTypeEditor.Value = currentCommandType;
            }
        }
        /// <summary>
        /// When focus leaves the toolbar, the current text is written to the data set, so edits are
        /// not lost by clicking a toolbar item.
        /// </summary>
        private void _queryToolbar_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        private void _queryToolbar_ItemCommand(Design.Controls.ToolbarEx sender, Design.Controls.ToolbarEx.ItemCommandArgs e)
        {
            // The designer runs inside an update scope on the report's ReportParameters property.
            // For the default designer, only the part before its first await runs inside this
            // scope.
            if (e.Item == _queryToolbar.DesignItem)
            {
                var reportParametersDescriptor = TypeDescriptor.GetProperties(_report)["ReportParameters"];
                using (new Tools.ComponentUpdate.ComponentUpdate(_report, reportParametersDescriptor))
                {
                    OpenQueryDesigner();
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
        /// Returns true only when object.Equals holds and, if both values are ExpressionInfo, both
        /// are expressions. Two equal constant values, such as "select 1" and "select 1", therefore
        /// compare as different, so the designer callback still applies plain text; two equal
        /// "=..." expressions compare as equal and are skipped.
        /// </summary>
        private bool ExpressionEquals(object a, object b)
        {
            bool isExEquals = true;

            Enterprise.Data.Expressions.ExpressionInfo ea = a as Enterprise.Data.Expressions.ExpressionInfo;
            if (ea != null)
            {
                Enterprise.Data.Expressions.ExpressionInfo eb = b as Enterprise.Data.Expressions.ExpressionInfo;
                if (eb != null)
                {
                    isExEquals = (ea.IsExpression) && (eb.IsExpression);
                }
            }

            return object.Equals(a, b) && isExEquals;
        }

        /// <summary>
        /// Dispatches on the resolved provider name, matching "XML", "EXCEL" and "JSON" exactly and
        /// case-sensitively; every other name goes to the default query designer. An empty name is
        /// used when no connection properties resolve.
        /// </summary>
        private void OpenQueryDesigner()
        {
            var connectionProperties = _dataSource.GetConnectionProperties(ServiceProvider.GetService<ResourceLocator>());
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

            // Dialogs and error boxes are owned by the active form, or by this page when no form
            // is active.
            var owner = (Control)Form.ActiveForm ?? this;

            try
            {
                // The designers work on a copy built from the current UI text, so the live data
                // set is not changed until the callback writes it back.
                var dataSet = GetCurrentDataSetCopy();
                // Callback given to the designers. It runs on the UI thread, parses the returned
                // text (falling back to FromString), and stops if the text equals the copy's.
                // Otherwise it updates the copy, refreshes the editor and parameters, validates
                // non-empty text, and finally writes the UI text into the live data set.
                Action<string> setCommandText = s => Invoke((MethodInvoker)(() =>
                {
                    var commandText = ExpressionConverter.ConvertFrom(s) as Enterprise.Data.Expressions.ExpressionInfo ?? Enterprise.Data.Expressions.ExpressionInfo.FromString(s);
                    if (ExpressionEquals(dataSet.Query.CommandText, commandText))
                    {
                        return;
                    }
                    dataSet.Query.CommandText = commandText;
                    _setCommandText(s, dataSet.Query.QueryParameters.Cast<PageReportModel.QueryParameter>().ToList());
                    if(!string.IsNullOrEmpty(s))
                        ValidateQueryAndGetSchema();
                    UpdateDataSetCommandTextFromUI();
                }));

                var credentials = DataSource.GetCredentials(ServiceProvider, this);
                if (dataProvider == "JSON")
                {
                    OpenJsonQueryDesigner(dataSet, credentials, setCommandText);
                }
                else
                {
                    OpenDefaultQueryDesigner(dataSet, credentials, setCommandText, owner);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, ex.Message);
            }
        }


        /// <summary>
        /// When the command text is a non-constant expression, it is evaluated first, so the
        /// designer receives the resulting JSON path rather than the expression source.
        /// </summary>
        private void OpenJsonQueryDesigner(PageReportModel.IDataSet dataSet, Credentials credentials, Action<string> setCommandText)
        {
            var query = dataSet.Query;
            if (query != null
                && !query.CommandText.IsConstant
                && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }

            // The schema loader always reads from the root path "$" with the data source
            // credentials, whatever the current query is.
            var dialog = new DdrDesigner.Designers.DataSource.SmartPanel.JsonQueryDesignerForm(() => _schemaProvider.GetSchema(
                        DataSource, new PageReportModel.Query { CommandText = "$" }, credentials),
                        true)
                        {
                            Text = Resources.Ddr.Resources.QueryDesignerTitleJson,
                            Query = (string)query.CommandText
                        };
            dialog.StartPosition = FormStartPosition.CenterParent;
            // Without an IUIService the dialog is never shown and nothing changes.
            if (!(ServiceProvider.GetService(typeof(IUIService)) is IUIService uiService))
            {
                return;
            }
            if (uiService.ShowDialog(dialog) == DialogResult.OK)
            {
                // In single-query mode, the dialog's query replaces the command text.
                if (!dialog.MultiQueriesEnabled)
                {
                    setCommandText(dialog.Query);
                    return;
                }

                // In multi-query mode, the first query goes to this data set and each later query
                // is added as a new data set with nested data sets through the report explorer,
                // using a copy of the user name and password.
                var firstQuery = dialog.Queries.FirstOrDefault();
                setCommandText(firstQuery);

                var dcs = _serviceProvider.GetService(typeof(ITreeView)) as ReportExplorer2;
                if (dialog.Queries.Any() && dcs != null)
                {
                    var autonames = dialog.Queries.Skip(1);
                    foreach (var autoname in autonames)
                    {
                        dcs.AddDataSetWithNested(DataSource, autoname, new Credentials2(credentials.UserName, credentials.Password));
                    }
                }
            }
        }

        /// <summary>
        /// Shows busy feedback and hides the design button so the designer cannot be opened again
        /// while the schema loads. TurnWaitStateOff always makes the button visible again, whatever
        /// the command type.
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
        /// async void, so the caller returns at the first await. Any later exception is caught by
        /// this method's own try/catch, not by OpenQueryDesigner.
        /// </summary>
        private async void OpenDefaultQueryDesigner(PageReportModel.IDataSet dataSet,
            Credentials credentials, Action<string> setCommandText, Control owner)
        {
            var schemaProvider = ServiceProvider.GetService<SchemaProvider>();
            var queryDesignerHostBuilder = new QueryDesignerHostBuilder(
                DataSource,
                credentials,
                ServiceProvider,
                null,
                schemaProvider);
            TurnWaitStateOn();
            try
            {
                // Schema loading runs on the thread pool so the designer UI stays responsive; this
                // async void method resumes on the UI thread after the await, and catches what it
                // throws there, as the caller's try/catch does not.
                async Task<string> ObtainSchemaInThreadPool()
                {
                    DataSchema schema;
                    // Validate returns null on success and an error message otherwise, as the
                    // check below relies on. The schema it outputs is not used here.
                    return await Task.Run(() => GetSchemaValidator.Validate(queryDesignerHostBuilder.ObtainSchema, out schema));
                }
                var validationResult = await ObtainSchemaInThreadPool();
                // The wait state is cleared before any result is shown, so the toolbar recovers on
                // both paths.
                TurnWaitStateOff();
                if (validationResult != null)
                {
                    MessageBox.Show(owner, validationResult, Resources.Ddr.Resources.InternalError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The host is built only after the schema loaded without error, and is kept so its
                // Dialect can be used after the dialog closes.
                _queryHost = (QueryDesigner.Implementation.IQueryDesignerHostInternal)queryDesignerHostBuilder.Build();
                // The dialog starts from the UI's current text, using empty when conversion gives
                // no string, and from the copy's query parameters.
                var dialog = new QueryDesigner.Implementation.QueryDesignerDialog(_queryHost)
                {
                    Query = ExpressionConverter.ConvertTo(GetCurrentCommandText(), typeof(string)) as string ?? string.Empty,
                    Parameters = dataSet.Query.QueryParameters.ConvertToParametersInfo(),
                };
                if (dialog.ShowDialog(owner, true) == DialogResult.OK)
                {
                    // Parameters from the designer are first added to the report where missing, then
                    // the query text is applied. The caller's update scope has closed at the first
                    // await, so this opens its own.
                    using (new Tools.ComponentUpdate.ComponentUpdate(_report, TypeDescriptor.GetProperties(_report)["ReportParameters"]))
                        new ReportParameterSynchronizer(_report, AddParameterToReportMethod).EnsureParameters(dialog.Parameters, dataSet, _queryHost.Dialect);
                    // The method is back on the UI thread here, so the callback's Invoke runs
                    // synchronously.
                    setCommandText(dialog.Query);
                }
            }
            catch (Exception ex)
            {
                // Clears the wait state here as well, because an exception can arrive after
                // TurnWaitStateOn with the button still hidden.
                TurnWaitStateOff();
                MessageBox.Show(owner, ex.Message);
            }
        }

        /// <summary>
        /// Returns the query unchanged when it is null or no evaluator service is registered;
        /// otherwise an adapter around the evaluator produces the evaluated query.
        /// </summary>
        private PageReportModel.Query EvaluateQuery(PageReportModel.Query query)
        {
            if (query == null)
                return query;

            if (!(_serviceProvider.GetService(typeof(IExpressionEvaluatorService)) is IExpressionEvaluatorService expressionEvaluator))
                return query;

            var expressionEvaluatorAdapter = new DataSourceService(expressionEvaluator);
            return expressionEvaluatorAdapter.EvaluateQuery(query);
        }

        /// <summary>
        /// Like the shared callback in OpenQueryDesigner, but it compares with == instead of
        /// ExpressionEquals and does not validate inside; validation runs once after the dialog
        /// closes.
        /// </summary>
        private void OpenXmlQueryDesigner()
        {
            var dataSet = GetCurrentDataSetCopy();
            Action<string> setCommandText = s => Invoke((MethodInvoker)(() =>
            {
                var commandText = ExpressionConverter.ConvertFrom(s) as Enterprise.Data.Expressions.ExpressionInfo ?? Enterprise.Data.Expressions.ExpressionInfo.FromString(s);
                if (dataSet.Query.CommandText == commandText)
                {
                    return;
                }
                dataSet.Query.CommandText = commandText;
                _setCommandText(s, dataSet.Query.QueryParameters.ToList());
                UpdateDataSetCommandTextFromUI();
            }));

            // The whole data source schema is read before the dialog opens. XML parse errors,
            // network or I/O failures and any other exception each show a message and return
            // without opening the designer.
            DataSchema schema;
            try
            {
                schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (XmlException)
            {
                Design.Controls.ArMessageBox.Show(
                      this,
                      string.Format(Resources.CommonResources.InvalidXmlAction, DataSource.Name),
                      string.Format(Resources.CommonResources.InvalidXmlReason, DataSource.Name),
                     Resources.CommonResources.QueryBuilder,
                     MessageBoxIcon.Warning);
                return;
            }
            catch (System.Net.WebException)
            {
                Design.Controls.ArMessageBox.Show(
                    this,
                    string.Format(Resources.CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(Resources.CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                     Resources.CommonResources.QueryBuilder,
                     MessageBoxIcon.Warning);
                return;
            }
            catch (System.IO.IOException)
            {
                Design.Controls.ArMessageBox.Show(
                    this,
                    string.Format(Resources.CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(Resources.CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                     Resources.CommonResources.QueryBuilder,
                     MessageBoxIcon.Warning);
                return;
            }
            catch (Exception ex)
            {
                Design.Controls.ArMessageBox.Show(
                     this,
                     ex.Message,
                     Resources.CommonResources.ErrorCaption,
                     Resources.CommonResources.ErrorCaption,
                     MessageBoxIcon.Error);
                return;
            }
            var query = dataSet.Query;
            if (query != null
                && !query.CommandText.IsConstant
                && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }

            var dialog = new DdrDesigner.Designers.DataSource.SmartPanel.XmlQueryDesignerForm(schema)
            {
                Text = Resources.Ddr.Resources.QueryDesignerTitleXml,
                Query = (string)query.CommandText,
                StartPosition = FormStartPosition.CenterParent,
            };

            // Applies the dialog's query, then validates and reloads the schema.
            if (ShowDialog(dialog) == DialogResult.OK)
            {
                setCommandText(dialog.Query);
                ValidateQueryAndGetSchema();
            }
        }

        /// <summary>
        /// Follows the same flow as the XML designer, but with no XML parse case; the result is
        /// applied inline instead of through a callback.
        /// </summary>
        private void OpenExcelQueryEditor()
        {
            var dataSet = GetCurrentDataSetCopy();
            DataSchema schema;
            try
            {
                schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (System.Net.WebException)
            {
                Design.Controls.ArMessageBox.Show(
                    this,
                    string.Format(Resources.CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(Resources.CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                     Resources.CommonResources.QueryBuilder,
                     MessageBoxIcon.Warning);
                return;
            }
            catch (System.IO.IOException)
            {
                Design.Controls.ArMessageBox.Show(
                    this,
                    string.Format(Resources.CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(Resources.CommonResources.XmlIsNotAccessibleReason, DataSource.Name),
                     Resources.CommonResources.QueryBuilder,
                     MessageBoxIcon.Warning);
                return;
            }
            catch (Exception ex)
            {
                Design.Controls.ArMessageBox.Show(
                     this,
                     ex.Message,
                     Resources.CommonResources.ErrorCaption,
                     Resources.CommonResources.ErrorCaption,
                     MessageBoxIcon.Error);
                return;
            }
            var query = dataSet.Query;
            if (query != null
                && !query.CommandText.IsConstant
                && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }

            var dialog = new Design.Controls.ExcelQueryDesignerForm(schema, _serviceProvider, (string)query.CommandText)
            {
                Text = Resources.CommonResources.QueryDesignerTextExcel,
                StartPosition = FormStartPosition.CenterParent,
            };

            if (ShowDialog(dialog) == DialogResult.OK)
            {
                // The copy is compared and updated on the UI thread, and validation follows only
                // after the dialog was accepted.
                Invoke((MethodInvoker)(() =>
                {
                    var commandText = ExpressionConverter.ConvertFrom(dialog.Query) as Enterprise.Data.Expressions.ExpressionInfo ?? Enterprise.Data.Expressions.ExpressionInfo.FromString(dialog.Query);
                    if (dataSet.Query.CommandText == commandText)
                    {
                        return;
                    }
                    dataSet.Query.CommandText = commandText;
                    _setCommandText(dialog.Query, dataSet.Query.QueryParameters.ToList());
                    UpdateDataSetCommandTextFromUI();
                }));
                ValidateQueryAndGetSchema();
            }
        }

        /// <summary>
        /// Callback for ReportParameterSynchronizer. Off the UI thread it re-posts itself with
        /// BeginInvoke, so the caller continues before the parameter is added; on the UI thread it
        /// adds the parameter inside an update scope on ReportParameters.
        /// </summary>
        private void AddParameterToReportMethod(PageReportModel.Report report, PageReportModel.ReportParameter p)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddParameterToReportMethod(report, p)));
                return;
            }
            var reportParametersDescriptor = TypeDescriptor.GetProperties(report)["ReportParameters"];
            using (new DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(report, reportParametersDescriptor))
            {
                report.ReportParameters.Add(p);
            }
        }

        /// <summary>
        /// Prefers the designer's IUIService to show dialogs, and falls back to a modal dialog
        /// owned by this page.
        /// </summary>
        private DialogResult ShowDialog(Form dialog)
        {
            var uiService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
            if (uiService == null)
            {
                return dialog.ShowDialog(this);
            }

            return uiService.ShowDialog(dialog);
        }

        /// <summary>
        /// Does nothing without an IDesignerHost. On OK it writes the expression into whichever
        /// editor exists, validates only non-empty text box content, and then stores the text in
        /// the live data set.
        /// </summary>
        private void ShowExpressionBuilderDialog()
        {
            var designerHost = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (designerHost == null)
            {
                return;
            }

            var expressionForm = new Tools.ExpressionForm(designerHost)
            {
                Expression = (string)GetCurrentCommandText()
            };

            expressionForm.StartPosition = FormStartPosition.CenterParent;

            if (ShowDialog(expressionForm) != DialogResult.OK)
            {
                return;
            }

            if (_queryEditor != null)
            {
                _queryEditor.Text = expressionForm.Expression;
            }
            else
            {
                _commandTextEditor.ValueAsExpression = expressionForm.Expression;
            }

            if (_queryEditor != null)
            {
                if (!string.IsNullOrEmpty(_queryEditor.Text))
                    ValidateQueryAndGetSchema();
            }
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Empty text skips validation, so focus can always leave an empty box. A true result from
        /// ValidateQueryAndGetSchema cancels the focus change.
        /// </summary>
        private void _queryEditor_Validating(object sender, CancelEventArgs e)
        {
            if (string.IsNullOrEmpty(_queryEditor.Text))
            {
                return;
            }
            try
            {
                var cancel = ValidateQueryAndGetSchema();
                var form = FindForm();
                var activeControl = form?.ActiveControl;

                // When focus is moving to a Cancel button, the focus change is not cancelled so
                // the dialog can close, even though validation has already run.
                if ((activeControl is Button button) && (button.DialogResult == DialogResult.Cancel))
                {
                    return;
                }

                e.Cancel = cancel;
            }
            catch (Exception ex)
            {
                // A failed validation is reported without cancelling, and the cursor is reset
                // because the exception may have come while the wait cursor was set.
                var messageBox = new Design.Controls.ArMessageBox(ex.Message, Resources.CommonResources.ErrorValidateQuery, Resources.CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
                ShowDialog(messageBox);
                Cursor = Cursors.Default;
            }
        }

        private void _queryEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Enables the validate button only for non-empty text that differs from the last text
        /// seen; typing "a" then "ab" enables it. `_oldQueryText` moves forward on every change.
        /// </summary>
        private void _queryEditor_TextChanged(object sender, EventArgs e)
        {
            _queryEditor.BackColor = ControlRendering.Colors.Content;

            if (_queryToolbar != null)
            {
                var queryText = _queryEditor.Text;
                _queryToolbar.ValidateItem.Enabled = !string.IsNullOrEmpty(queryText) && (_oldQueryText != queryText);
                _oldQueryText = queryText;
            }
        }

        /// <summary>
        /// Ctrl+A selects all text in the query box.
        /// </summary>
        private void _queryEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                if (e.KeyCode == Keys.A) _queryEditor.SelectAll();
            }
        }

        /// <summary>
        /// Editor-mode counterpart of the text box check. It validates even empty values and has no
        /// exception handling of its own.
        /// </summary>
        private void _commandTextEditor_Validating(object sender, CancelEventArgs e)
        {
            var cancel = ValidateQueryAndGetSchema();
            if (FindForm()?.ActiveControl is Button button)
            {
                if (button.DialogResult == DialogResult.Cancel)
                {
                    return;
                }
            }

            e.Cancel = cancel;
        }

        private void _commandTextEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <summary>
        /// Returns true only when the data provider is unavailable, which callers use to keep
        /// focus. It returns false when not initialized, when validation is skipped, and after a
        /// completed validation even if the query is invalid.
        /// </summary>
        private bool ValidateQueryAndGetSchema()
        {
            if (!_initialized)
            {
                return false;
            }

            var messageKind = DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.None;
            var message = string.Empty;
            // A message of kind None with empty text is also posted, which clears a message left
            // by an earlier validation.
            if (_schemaProvider == null || !DataSource.IsSupportedDataProvider(ServiceProvider))
            {
                messageKind = DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.Error;
                message = Resources.DataSetSmartPanel.DataProvider_not_available;
            }
            DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage userMessage;
            if (_queryEditor != null)
            {
                userMessage = new DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(messageKind, message, _queryEditor);
            }
            else
            {
                userMessage = new DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(messageKind, message, _commandTextEditor);
            }

            if (IsHandleCreated && !IsDisposed)
            {
                Invoke((MethodInvoker)(() => UserMessageProvider.SetMessage(userMessage)));
            }

            if (messageKind != DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.None)
            {
                return true;
            }

            // In text box mode a disabled validate button means the text has not changed since it
            // was last validated, so validation is skipped. The button is disabled in both cases,
            // so tabbing out twice without typing validates only once. Editor mode always
            // validates.
            if (_queryToolbar != null)
            {
                var validationSkipped = !_queryToolbar.ValidateItem.Enabled;
                _queryToolbar.ValidateItem.Enabled = false;
                if (validationSkipped)
                {
                    return false;
                }
            }

            Cursor = Cursors.WaitCursor;

            var credentials = DataSource.GetCredentials(ServiceProvider, this);

            // Parameters are read synchronously on the UI thread before the wait form opens, using
            // a copy that holds the unsaved text.
            var parameters = _schemaProvider.GetParameters(DataSource, GetCurrentDataSetCopy(), credentials);
            ParametersPage?.AddDataParameters(parameters);

            Cursor = Cursors.Default;

            // The wait form runs this delegate on a worker thread, so every control access is
            // marshalled with Invoke. The design item is hidden while the query is validated and
            // the schema is reloaded.
            using (DdrDesigner.Designers.DataSource.SmartPanel.WaitForm waitForm = new DdrDesigner.Designers.DataSource.SmartPanel.WaitForm(() =>
            {
                Invoke((MethodInvoker)(() =>
                {
                    Cursor = Cursors.WaitCursor;
                    if (_queryToolbar != null)
                    {
                        _queryToolbar.DesignItem.Visible = false;
                    }
                }));

                var queryValidation = _schemaProvider.ValidateQuery(DataSource, GetCurrentDataSetCopy(), credentials);
                Invoke((MethodInvoker)(() => HandleQueryValidationResults(queryValidation)));

                DataSchemaResult schema = null;
                // The schema, fields and child data sets are reloaded only when validation reports
                // Valid; otherwise schema stays null.
                if (queryValidation.Result == DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult.Valid)
                {
                    schema = PerformQueryUpdate(GetCurrentDataSetCopy(), credentials);
                }
                Invoke((MethodInvoker)(() =>
                {
                    Cursor = Cursors.Default;
                    if (_queryToolbar != null)
                    {
                        // Design button visibility is decided again using the new schema, or null
                        // when the query was not valid.
                        _queryToolbar.DesignItem.Visible = DataSource.IsVqdSupported(ServiceProvider, schema);
                    }
                }));
            }))
            {
                waitForm.SetVisibleIcon(false);
                waitForm.ShowDialog(this);
            }

            return false;
        }

        /// <summary>
        /// The nested data sets are copied to a list first, so the report's collection is not
        /// changed while it is being enumerated.
        /// </summary>
        private void RemoveNestedDataSets(PageReportModel.IDataSet dataSet)
        {
            foreach (var nestedDataSets in DataSetUtils.GetNestedDataSets(dataSet, _report?.DataSets).ToList())
            {
                _report.DataSets.Remove(nestedDataSets);
            }
        }

        private DataSchemaResult PerformQueryUpdate(PageReportModel.IDataSet dataSet, Credentials credentials)
        {
            // Old nested data sets are removed before the schema is read so that new child data
            // sets do not duplicate them. This runs on the wait form's worker thread, so report
            // and tree changes are invoked on the UI thread.
            Invoke((MethodInvoker)(() => RemoveNestedDataSets(dataSet)));
            // A null schema yields an empty field list below.
            var schema = _schemaProvider.GetSchema(DataSource, dataSet, credentials);
            var dbFields = DataSetUtils.GetFieldsFromSchema(schema?.Fields ?? Enumerable.Empty<SchemaField>());
            // Fields with no DataField, such as calculated fields, are not in the schema and are
            // carried over from the edited data set (the copy passed in has no fields) so they are
            // not lost.
            foreach (var field in DataSet.Fields.Where(by => string.IsNullOrEmpty(by.DataField)))
            {
                dbFields.Add(field);
            }
            // The fields page is optional and is loaded on the UI thread.
            if (FieldsPage != null)
            {
                Invoke(new MethodInvoker(() => FieldsPage.LoadFields(dbFields)));
            }
            // The report explorer is optional; when it is missing, the tree is not rebuilt.
            var uiPushBinding = _serviceProvider.GetService(typeof(ITreeView)) as ReportExplorer2;
            Invoke((MethodInvoker)(() =>
            {
                var reportDataSetsDescriptor = TypeDescriptor.GetProperties(_report)["DataSets"];
                using (new Tools.ComponentUpdate.ComponentUpdate(_report, reportDataSetsDescriptor))
                {
                    // Child data sets are built only when a schema was found.
                    if (schema != null)
                        DataSetUtils.CreateChildDataSets(_report.DataSets, dataSet, schema.Fields, dbFields);
                    uiPushBinding?.RebuildDataSourcesSubtree();
                }
            }));
            return schema;
        }

        /// <summary>
        /// Invalid and NotSupported results become warnings carrying the provider's message.
        /// NoDataSourceConnection, Valid and any other result post an empty message, which clears
        /// the display.
        /// </summary>
        private void HandleQueryValidationResults(QueryValidationOutcome queryValidation)
        {
            DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind messageKind = DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.None;
            string message = string.Empty;
            if (queryValidation.Result == DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult.Invalid)
            {
                messageKind = DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.Warning;
                message = queryValidation.Message;
            }
            else if (queryValidation.Result == DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult.NotSupported)
            {
                messageKind = DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.Warning;
                message = queryValidation.Message;
            }
            else if (queryValidation.Result == DdrDesigner.Services.Infrastructure.ReportData.QueryValidationResult.NoDataSourceConnection)
            {
                messageKind = DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.None;
                message = string.Empty;
            }

            DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage userMessage;
            if (_queryEditor != null)
            {
                userMessage = new DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(messageKind, message, _queryEditor);
            }
            else
            {
                userMessage = new DdrDesigner.Services.UI.DesignerActionUI.Controls.UserMessage(messageKind, message, _commandTextEditor);
            }

            // The message is posted only while this page is active. When the message provider is a
            // SmartPanelControl, its toolbar state is also updated according to whether a message
            // is shown.
            if (IsHandleCreated && !IsDisposed && IsActive)
            {
                Invoke(new MethodInvoker(() => UserMessageProvider.SetMessage(userMessage)));
                (UserMessageProvider as DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl)?.UpdateToolbarState(userMessage.Kind != DdrDesigner.Services.UI.DesignerActionUI.Controls.MessageKind.None);
            }
        }

        /// <summary>
        /// Editor mode returns the editor's expression. Text box mode converts the text and returns
        /// null when the conversion does not produce an ExpressionInfo.
        /// </summary>
        private Enterprise.Data.Expressions.ExpressionInfo GetCurrentCommandText()
        {
            if (_queryEditor == null)
            {
                return _commandTextEditor.ValueAsExpression;
            }
            return ExpressionConverter.ConvertFrom(_queryEditor.Text) as Enterprise.Data.Expressions.ExpressionInfo;
        }

        /// <summary>
        /// Writes the UI's current command text to the live data set through a ComponentProperty
        /// rather than by direct assignment.
        /// </summary>
        private void UpdateDataSetCommandTextFromUI()
        {
            var dataSetDescriptor = DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(DataSet, CommandTextPropertyName);
            dataSetDescriptor.SetValue(GetCurrentCommandText());
        }

        /// <summary>
        /// Builds a detached data set holding the unsaved UI text plus the live query's type,
        /// source name and timeout. The live parameter objects are added to the copy as the same
        /// instances, not cloned. The copy has no fields.
        /// </summary>
        private PageReportModel.IDataSet GetCurrentDataSetCopy()
        {
            var query = new PageReportModel.Query()
            {
                CommandText = GetCurrentCommandText(),
                CommandType = DataSet.Query.CommandType,
                DataSourceName = DataSet.Query.DataSourceName,
                Timeout = DataSet.Query.Timeout
            };

            foreach (var param in DataSet.Query.QueryParameters)
            {
                query.QueryParameters.Add(param);
            }

            var dataSet = new PageReportModel.DataSet()
            {
                Name = DataSet.Name,
                CaseSensitivity = DataSet.CaseSensitivity,
                Collation = DataSet.Collation,
                AccentSensitivity = DataSet.AccentSensitivity,
                KanatypeSensitivity = DataSet.KanatypeSensitivity,
                WidthSensitivity = DataSet.WidthSensitivity,
                Query = query,
            };

            return dataSet;
        }

        /// <summary>
        /// Returns an empty string when no expression evaluator service is registered.
        /// </summary>
        protected string EvaluateExpressionAsString(Enterprise.Data.Expressions.ExpressionInfo code)
        {
            var expressionEvaluatorService = _serviceProvider.GetService<IExpressionEvaluatorService>();
            return expressionEvaluatorService == null ? "" : Convert.ToString(expressionEvaluatorService.Evaluate(code));
        }

        /// <summary>
        /// Identifies this page as the data set query context of the smart panel.
        /// </summary>
        public override Guid UserContext => SmartPanelContexts.DatasetSPQueryContext;
    }
}
