/*
 * Drives the query page of a data set's smart panel. It picks a command text editor by matching
 * the data source's provider name, copies the editor's text into the data set's command text, and
 * validates the query with the schema provider. Editor and toolbar events lead to
 * ValidateQueryAndGetSchema, which reports provider problems and loads query parameters. It then
 * runs validation and the schema refresh inside a WaitForm, sending UI changes back through
 * Invoke. Query designers are chosen per provider (XML, Excel, JSON or a general one), each
 * working on a detached copy of the data set and returning text through a callback that updates
 * the editor and the data set; InitializeInitialValues must run first, since _initialized gates
 * validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.QueryDesigner.Implementation;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.SmartPanel
{
    internal sealed partial class DataSetQueryPage : DataSetBasePageWithSchemaUpdate
    {
        /// <summary>
        /// Sets up the converter that every instance shares to turn command text expressions into
        /// editor strings and back, and passes the page's two resource types to the embedded
        /// resource manager.
        /// </summary>
        static DataSetQueryPage()
        {
            ExpressionConverter = new StringExpressionInfoConverter();
            GrapeCity.ActiveReports.Tools.EmbeddedResourceManager.InjectTo(
                new[] { typeof(CommonResources), typeof(Resources.Ddr.Resources) });
        }

        public DataSetQueryPage(IServiceProvider serviceProvider, IDataSet dataSet, PageReportModel.DataSource dataSource, Report report)
            : base(serviceProvider, dataSet, "Query_Panel")
        {
            // A null dataSource throws at once, while report is stored as given.
            _dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
            _report = report;
            // The schema provider may be absent, in which case ValidateQueryAndGetSchema reports
            // the data provider as unavailable.
            _schemaProvider = serviceProvider.GetService(typeof(IDataSourceSchemaProvider)) as IDataSourceSchemaProvider;
            _serviceProvider = serviceProvider;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                var dataProviders = SmartPanelDataProviderManager.Create(serviceProvider).AvailableDataProviders;
                // The provider is matched on invariant name without regard to case, and the first
                // match's editor type is used. With no match, null goes to InitializeComponents.
                var dataProviderInfo = dataProviders.Where(e => string.Equals(dataSource.ConnectionProperties.DataProvider, e.InvariantName, StringComparison.InvariantCultureIgnoreCase));
                var editorType = dataProviderInfo.Select(f => f.CommandTextEditorType).FirstOrDefault();
                InitializeComponents(editorType);
            }
            finally
            {
                // The wait cursor is restored in finally even when setup throws.
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Gets the <see cref="DataSource"/> of the <see cref="DataSetBasePageWithSchemaUpdate.DataSet"/>
        /// </summary>
        private PageReportModel.DataSource DataSource => _dataSource;

        /// <inheritdoc />
        protected override void OnUpdateStopped()
        {
            // Both update handlers skip work when the toolbar was never built or the control has
            // no live handle, so the wait image is only toggled on a live control.
            if (_queryToolbar == null || !IsHandleCreated || IsDisposed)
                return;

            _queryToolbar.ShowWaitImage(false);
        }

        /// <inheritdoc />
        protected override void OnUpdateStarted()
        {
            if (_queryToolbar == null || !IsHandleCreated || IsDisposed)
                return;

            _queryToolbar.ShowWaitImage(true);
        }

        /// <summary>
        /// Gets tooltip for the designer button
        /// </summary>
        /// <returns>Tooltip</returns>
        private string GetDesignerTooltip()
        {
            var resourceLocator = ServiceProvider.GetService<ResourceLocator>();

            // The provider name is upper-cased so the match ignores case. A null connection gives
            // an empty string, which falls to the general query designer tip. Example: "json"
            // becomes "JSON" and picks the JSON tip.
            var dataProvider = _dataSource.GetConnectionProperties(resourceLocator)?.DataProvider.ToUpperInvariant() ?? string.Empty;

            switch (dataProvider)
            {
                case "EXCEL":
                    return CommonResources.TipEditWithExcelDesigner;
                case "JSON":
                    return CommonResources.TipEditWithJsonDesigner;
                case "XML":
                    return CommonResources.TipEditWithXmlDesigner;
                default:
                    return CommonResources.TipEditWithQueryDesigner;
            }
        }

        /// <summary>
        /// Loads the stored command text into the editor and records it as _oldQueryText first, so
        /// the resulting TextChanged does not enable Validate. It then normalizes the command type
        /// and sets _initialized last, which ValidateQueryAndGetSchema requires before it does
        /// anything.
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

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Detaches the editor and toolbar handlers before base disposal, so those controls no
            // longer call back into this page.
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

        private void SetVqdDesignButtonVisibility()
        {
            // The Design button is shown only for the Text command type, and any other type hides
            // it.
            var type = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            if (_queryToolbar != null)
                _queryToolbar.DesignButtonVisible = type == QueryCommandType.Text;
        }
        private void ResetCommandType()
        {
            // TableDirect is kept only for the OLEDB provider, and JSON and XML are always forced
            // to Text. Example: provider "SQL" with TableDirect is reset to Text, while "OLEDB"
            // with TableDirect stays. These comparisons are case-sensitive, unlike the tooltip
            // lookup.
            var type = (QueryCommandType)_commandTypeEditor.ComponentProperty.GetValue();
            var provider = DataSource.ConnectionProperties.DataProvider;
            if (type == QueryCommandType.TableDirect)
            {
                if (provider != "OLEDB")
                {
                    type = QueryCommandType.Text;
                    _commandTypeEditor.Value = type;
                }
            }

            if (provider == "JSON" || provider == "XML")
            {
                type = QueryCommandType.Text;
                _commandTypeEditor.Value = type;
            }

        }
        /// <summary>
        /// Leaving the toolbar commits the editor's current text to the data set, as leaving either
        /// editor does.
        /// </summary>
        private void _queryToolbar_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        private void _queryToolbar_ItemCommand(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
        {
            if (e.Item == _queryToolbar.DesignItem)
            {
                // The general designer path can add report parameters, so ReportParameters is
                // wrapped in a ComponentUpdate around the designer call.
                var reportParamsDesc = TypeDescriptor.GetProperties(_report)["ReportParameters"];
                using (new ComponentUpdate(_report, reportParamsDesc))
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
        /// Returns true only when Equals holds and, if both values are ExpressionInfo, both have
        /// IsExpression set. Example: two equal ExpressionInfo values with IsExpression false give
        /// false, so the designer callback applies the text anyway, while two equal expressions
        /// compare equal and the update is skipped. Values that are not both ExpressionInfo use
        /// plain Equals.
        /// </summary>
        private bool ExpressionEquals(object left, object right)
        {
            bool bothExpressions = true;
            if (left is ExpressionInfo expr1)
            {
                if (right is ExpressionInfo expr2)
                {
                    bothExpressions = expr1.IsExpression && expr2.IsExpression;
                }
            }

            return Equals(left, right) && bothExpressions;
        }

        private void OpenQueryDesigner()
        {
            // XML and Excel have their own designers, which read the schema themselves and return
            // early. A null connection gives an empty provider name, which takes the general
            // designer.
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

            // Dialogs and error boxes are parented to the active form, or to this page when no
            // form is active.
            var owner = (Control)Form.ActiveForm ?? this;
            try
            {
                var dataSetCopy = GetCurrentDataSetCopy();

                // The callback body runs through Invoke, so it may be called from any thread. It
                // converts the designer's text, skips unchanged text via ExpressionEquals, and
                // stores the text on the copy. It then passes the text and the copy's parameters
                // to the editor through _setCommandText, validates only non-empty text, and writes
                // the result back to the data set.
                Action<string> setCommandText = expressionText => Invoke(new MethodInvoker(() =>
                {
                    var newExpression = ExpressionConverter.ConvertFrom(expressionText) as ExpressionInfo ?? ExpressionInfo.FromString(expressionText);
                    if (ExpressionEquals(dataSetCopy.Query.CommandText, newExpression))
                        return;
                    dataSetCopy.Query.CommandText = newExpression;
                    _setCommandText(expressionText, dataSetCopy.Query.QueryParameters.Cast<PageReportModel.QueryParameter>().ToList());
                    if (!string.IsNullOrEmpty(expressionText))
                        ValidateQueryAndGetSchema();
                    UpdateDataSetCommandTextFromUI();
                }));

                // Credentials are read once and shared by the designer and its schema reads.
                var credentials = DataSource.GetCredentials(ServiceProvider, this);
                switch (dataProvider)
                {
                    case "JSON":
                        OpenJsonQueryDesigner(dataSetCopy, credentials, setCommandText);
                        break;
                    default:
                        OpenDefaultQueryDesigner(dataSetCopy, credentials, setCommandText, owner);
                        break;
                }

            }
            catch (Exception exception)
            {
                // A failure while opening the designer is shown as a plain message box instead of
                // propagating.
                MessageBox.Show(owner, exception.Message);
            }
        }

        private void OpenJsonQueryDesigner(IDataSet dataSet, CredentialsResult credentials, Action<string> setCommandText)
        {
            var query = dataSet.Query;
            // Expression command text is evaluated first so the designer receives concrete text,
            // and constant text is passed as is.
            if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }
            // The form loads the schema through this delegate, querying the root path "$" rather
            // than the current query.
            var jsonQueryDesignerForm = new JsonQueryDesignerForm(
                () => _schemaProvider.GetSchema(DataSource, new Query() { CommandText = (ExpressionInfo)"$" }, credentials), true)
                { Text = Resources.Ddr.Resources.QueryDesignerTitleJson, Query = (string)query.CommandText };

            jsonQueryDesignerForm.StartPosition = FormStartPosition.CenterParent;

            var dialogService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
            // Without an IUIService the designer is not shown and nothing changes.
            if (dialogService == null) return;

            if (dialogService.ShowDialog(jsonQueryDesignerForm) == DialogResult.OK)
            {
                // In multi-query mode the first query becomes this data set's text, and each
                // further query is added as a new data set through the data wizard. Without that
                // service the extra queries are not added.
                if (!jsonQueryDesignerForm.MultiQueriesEnabled)
                {
                    setCommandText(jsonQueryDesignerForm.Query);
                }
                else
                {
                    var firstQuery = jsonQueryDesignerForm.Queries.FirstOrDefault();
                    setCommandText(firstQuery);

                    // get the data wizard service
                    var dataWizard = _serviceProvider.GetService(typeof(DataWizardService)) as DataWizardRunner;
                    // 多个查询时，添加剩余的数据集到报表
                    if (jsonQueryDesignerForm.Queries.Any() && dataWizard != null)
                    {
                        foreach (var q in jsonQueryDesignerForm.Queries.Skip(1))
                            dataWizard.AddDataSetWithNested(DataSource, q, credentials);
                    }
                }
            }
        }

        /// <summary>
        /// 设置鼠标状态为WaitCursor，点击Design后的等待状态的执行动画
        /// </summary>
        private void TurnWaitStateOn()
        {
            // Paired with TurnWaitStateOff around the schema check. Hiding the Design button keeps
            // it from being pressed again while the check runs.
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

        private async void OpenDefaultQueryDesigner(IDataSet dataSet, CredentialsResult credentials, Action<string> setCommandText, Control owner)
        {
            // Because the method is async void, the caller returns at the first await. The schema
            // check runs on the thread pool, and the rest of the method continues on the UI
            // thread.
            var schemaProvider = ServiceProvider.GetService<IDataSourceSchemaProvider>();
            //用来构建QueryDesigner界面的辅助
            QueryDesignerHostBuilder queryDesignerHostBuilder = new QueryDesignerHostBuilder(DataSource, credentials, ServiceProvider, null, schemaProvider);
            TurnWaitStateOn();
            //点击Design后的等待状态的执行动画
            var error = await Task.Run(() => GetSchemaValidator.Validate(queryDesignerHostBuilder.ObtainSchema, out DataSchema _));
            TurnWaitStateOff();
            if (error != null)
            {
                MessageBox.Show(owner, error, Resources.Ddr.Resources.InternalError, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // The built host is kept in _queryHost, and its Dialect is used after the dialog
            // closes.
            _queryHost = (IQueryDesignerHostInternal)queryDesignerHostBuilder.Build();
            // The dialog starts from the editor's current text rather than the stored command
            // text, plus the copy's parameters converted for the designer. A null conversion
            // becomes an empty string.
            var queryDesignerDialog = new QueryDesignerDialog(_queryHost)
            { Query = ExpressionConverter.ConvertTo(GetCurrentCommandText(), typeof(string)) as string ?? string.Empty, Parameters = dataSet.Query.QueryParameters.ConvertToParametersInfo() };
            // On any result but OK the data set is left untouched.
            if (queryDesignerDialog.ShowDialog(owner, true) != DialogResult.OK)
                return;
            // Report parameters for the designer's parameters are ensured through
            // AddParameterToReportMethod before the new text is set.
            new ReportParametersEnsurer(_report,
                AddParameterToReportMethod).EnsureParameters(queryDesignerDialog.Parameters, dataSet, _queryHost.Dialect);
            setCommandText(queryDesignerDialog.Query);
        }

        /// <summary>
        /// Returns the query unchanged when it is null or no evaluator service is registered;
        /// otherwise returns the evaluator's result.
        /// </summary>
        private Query EvaluateQuery(Query query)
        {
            if (query == null)
                return query;
            var expressionEvaluationService = _serviceProvider.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService)) as IExpressionEvaluatorService;
            if (expressionEvaluationService == null)
                return query;
            var evaluator = new QueryExpressionEvaluator(expressionEvaluationService);
            return evaluator.EvaluateQuery(query);
        }

        private void OpenXmlQueryDesigner()
        {
            // Unlike the general path, this callback compares with == and does not validate;
            // validation runs after the dialog returns OK.
            var dataSetCopy = GetCurrentDataSetCopy();
            Action<string> setCommandText = expressionText => Invoke(new MethodInvoker(() =>
              {
                  var newExpression = ExpressionConverter.ConvertFrom(expressionText) as ExpressionInfo ?? ExpressionInfo.FromString(expressionText);
                  if (dataSetCopy.Query.CommandText == newExpression)
                      return;
                  dataSetCopy.Query.CommandText = newExpression;
                  _setCommandText(expressionText, dataSetCopy.Query.QueryParameters.ToList());
                  UpdateDataSetCommandTextFromUI();
              }));

            DataSchema schema;
            try
            {
                // The schema is read before the designer opens, and any failure here shows a
                // message and returns without opening it.
                schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (XmlException)
            {
                // Malformed XML gets its own warning naming the data source, while network and IO
                // failures below share the not-accessible wording.
                ArMessageBox.Show(this, string.Format(CommonResources.InvalidXmlAction, DataSource.Name),
                    string.Format(CommonResources.InvalidXmlReason, DataSource.Name), CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (System.Net.WebException)
            {
                ArMessageBox.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (System.IO.IOException)
            {
                ArMessageBox.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (Exception exception)
            {
                // Any other error shows its own message with the error caption.
                ArMessageBox.Show(this, exception.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption,
                    MessageBoxIcon.Error);
                return;
            }

            var query = dataSetCopy.Query;
            // Expression command text is evaluated so the designer shows concrete text.
            if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }
            var xmlQueryDesignerForm = new XmlQueryDesignerForm(schema)
            {
                Text = Resources.Ddr.Resources.QueryDesignerTitleXml,
                Query = (string)query.CommandText,
                StartPosition = FormStartPosition.CenterParent
            };

            if (ShowDialog(xmlQueryDesignerForm) == DialogResult.OK)
            {
                setCommandText(xmlQueryDesignerForm.Query);
                ValidateQueryAndGetSchema();
            }

        }

        /// <summary>
        /// Follows the same flow as the XML designer, minus the XML parse handler. Network and IO
        /// failures reuse the XML not-accessible messages, and other errors show their message.
        /// </summary>
        private void OpenExcelQueryEditor()
        {
            var dataSetCopy = GetCurrentDataSetCopy();
            Action<string> setCommandText = expressionText => Invoke(new MethodInvoker(() =>
            {
                var newExpression = ExpressionConverter.ConvertFrom(expressionText) as ExpressionInfo ?? ExpressionInfo.FromString(expressionText);
                if (dataSetCopy.Query.CommandText == newExpression)
                    return;
                dataSetCopy.Query.CommandText = newExpression;
                _setCommandText(expressionText, dataSetCopy.Query.QueryParameters.ToList());
                UpdateDataSetCommandTextFromUI();
            }));

            GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema schema;
            try
            {
                schema = _schemaProvider.GetSchema(DataSource, DataSource.GetCredentials(ServiceProvider, this));
            }
            catch (System.Net.WebException)
            {
                ArMessageBox.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (System.IO.IOException)
            {
                ArMessageBox.Show(this, string.Format(CommonResources.XmlIsNotAccissibleAction, DataSource.Name),
                    string.Format(CommonResources.XmlIsNotAccessibleReason, DataSource.Name), CommonResources.QueryBuilder,
                    MessageBoxIcon.Warning);
                return;
            }
            catch (Exception exception)
            {
                ArMessageBox.Show(this, exception.Message, CommonResources.ErrorCaption, CommonResources.ErrorCaption,
                    MessageBoxIcon.Error);
                return;
            }

            var query = dataSetCopy.Query;
            if (query != null && !query.CommandText.IsConstant && query.CommandText.IsExpression)
            {
                query = EvaluateQuery(query);
            }
            // The form gets the schema, the service provider and the current, evaluated command
            // text.
            var excelQueryDesignerForm = new GrapeCity.ActiveReports.Design.Controls.ExcelQueryDesignerForm(schema, _serviceProvider, (string)query.CommandText)
            {
                Text = CommonResources.QueryDesignerTextExcel,
                StartPosition = FormStartPosition.CenterParent
            };
            if (ShowDialog(excelQueryDesignerForm) == DialogResult.OK)
            {
                setCommandText(excelQueryDesignerForm.Query);
                ValidateQueryAndGetSchema();
            }

        }

        /// <summary>
        /// ReportParameters property value should be updated using ComponentUpdate class because of multithreading
        /// </summary>
        private void AddParameterToReportMethod(Report report, ReportParameter param)
        {
            // When called off the UI thread, the method reposts itself with BeginInvoke and
            // returns at once, so the add happens later on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => AddParameterToReportMethod(report, param)));
                return;
            }

            var paramsDesc = TypeDescriptor.GetProperties(report)["ReportParameters"];
            using (new ComponentUpdate(report, paramsDesc))
            {
                report.ReportParameters.Add(param);
            }
        }

        /// <summary>
        /// Uses the host's IUIService when one is registered, and otherwise shows a modal dialog
        /// owned by this page.
        /// </summary>
        private DialogResult ShowDialog(Form dialog)
        {
            var service = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
            if (service == null)
                return dialog.ShowDialog(this);
            return service.ShowDialog(dialog);
        }

        private void ShowExpressionBuilderDialog()
        {
            // Without an IDesignerHost the expression builder is not shown and the command text is
            // left alone.
            var host = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
            if (host == null) return;

            var dialog = new ExpressionForm(host)
            {
                Expression = (string)GetCurrentCommandText(),
                StartPosition = FormStartPosition.CenterParent
            };

            if (ShowDialog(dialog) != DialogResult.OK)
                return;
            // The result goes to whichever editor this page built: the text editor if present,
            // otherwise the expression-valued command text editor.
            if (_queryEditor != null)
            {
                _queryEditor.Text = dialog.Expression;
            }
            else
            {
                _commandTextEditor.ValueAsExpression = (ExpressionInfo)dialog.Expression;
            }
            // Validation runs only on the text-editor path and only for non-empty text, while the
            // data set is updated in both cases.
            if (_queryEditor != null && !string.IsNullOrEmpty(_queryEditor.Text))
                ValidateQueryAndGetSchema();
            UpdateDataSetCommandTextFromUI();
        }

        private void _queryEditor_Validating(object sender, CancelEventArgs e)
        {
            // Empty text is not validated and never cancels the focus change.
            if (string.IsNullOrEmpty(_queryEditor.Text))
                return;
            try
            {
                var validationResult = ValidateQueryAndGetSchema();
                var owner = this.FindForm();

                var activeControl = owner?.ActiveControl;
                // When focus is moving to a Cancel button the result is ignored, so the user can
                // still leave the page.
                if (activeControl is Button activeButton && activeButton.DialogResult == DialogResult.Cancel)
                    return;

                // Cancel is true only when the data provider is unavailable, keeping focus in the
                // editor; query warnings don't block.
                e.Cancel = validationResult;
            }
            catch (Exception exc)
            {
                // A validation exception is shown in a message box without cancelling focus. The
                // cursor is reset because validation may have left the wait cursor set.
                var messageBox = new ArMessageBox(exc.Message, CommonResources.ErrorValidateQuery,
                    CommonResources.ValidateQueryErrorTitle, MessageBoxIcon.Error);
                ShowDialog(messageBox);
                Cursor = Cursors.Default;
            }
        }

        private void _queryEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        private void _queryEditor_TextChanged(object sender, EventArgs e)
        {
            // Each edit resets the background to the normal content color.
            _queryEditor.BackColor = ControlRendering.Colors.Content;

            if (_queryToolbar != null)
            {
                var text = _queryEditor.Text;
                // Validate is enabled when the text is non-empty and differs from the previous
                // text, and _oldQueryText then tracks the latest text. Example: "SELECT a" to
                // "SELECT ab" enables it, and clearing the text disables it.
                // ValidateQueryAndGetSchema relies on this flag to skip repeated work.
                _queryToolbar.ValidateItem.Enabled = !string.IsNullOrEmpty(text) && (_oldQueryText != text);
                _oldQueryText = text;
            }
        }

        private void _queryEditor_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control)
            {
                // Ctrl+A selects the whole query text.
                if (e.KeyCode == Keys.A)
                {
                    _queryEditor.SelectAll();
                }
            }
        }

        private void _commandTextEditor_Validating(object sender, CancelEventArgs e)
        {
            // Unlike the text editor path, empty text is still validated here.
            var validationResult = ValidateQueryAndGetSchema();
            var owner = this.FindForm();

            var activeControl = owner?.ActiveControl;
            if (activeControl is Button activeButton && activeButton.DialogResult == DialogResult.Cancel)
                return;

            e.Cancel = validationResult;
        }

        private void _commandTextEditor_Validated(object sender, EventArgs e)
        {
            UpdateDataSetCommandTextFromUI();
        }

        /// <returns>true if the data provider is not available, otherwise false.</returns>
        private bool ValidateQueryAndGetSchema()
        {
            // Before InitializeInitialValues runs, nothing is validated and focus is never
            // blocked.
            if (!_initialized)
                return false;

            var kind = MessageKind.None;
            var message = string.Empty;
            // A missing schema provider or an unsupported data provider sets an error. The message
            // is posted either way, so a None message clears an earlier one.
            if (_schemaProvider == null || !DataSource.IsSupportedDataProvider(ServiceProvider))
            {
                kind = MessageKind.Error;
                message = GrapeCity.ActiveReports.Design.Resources.DataSetSmartPanel.DataProvider_not_available;
            }

            UserMessage userMessage;
            if (_queryEditor != null)
            {
                userMessage = new UserMessage(kind, message, _queryEditor);
            }
            else
            {
                userMessage = new UserMessage(kind, message, _commandTextEditor);
            }
            // The message is posted only on a live control.
            if (IsHandleCreated && !IsDisposed)
                Invoke(new MethodInvoker(() => UserMessageProvider.SetMessage(userMessage)));

            // This is the only path that returns true, which the Validating handlers turn into a
            // cancelled focus change.
            if (kind != MessageKind.None)
                return true;

            if (_queryToolbar != null)
            {
                // The Validate item doubles as a dirty flag. If it was already off, the text
                // counts as already validated and the work is skipped; otherwise it is turned off
                // now, so the same text isn't validated twice.
                var wasItemDisabled = !_queryToolbar.ValidateItem.Enabled;
                _queryToolbar.ValidateItem.Enabled = false;
                if (wasItemDisabled)
                    return false;
            }

            // Query parameters are read on the calling thread, before the wait form, and handed to
            // the parameters page if there is one.
            Cursor = Cursors.WaitCursor;
            var credentials = DataSource.GetCredentials(ServiceProvider, this);
            var dataParameters = _schemaProvider.GetParameters(DataSource, GetCurrentDataSetCopy(), credentials);
            if (ParametersPage != null)
                ParametersPage.AddDataParameters(dataParameters);
            Cursor = Cursors.Default;

            // UI changes inside the action go through Invoke, matching the note below that
            // validation runs off the UI thread. The Design item is hidden while validating and
            // afterwards shown per IsVqdSupported. When the query isn't valid, schema stays null
            // and is passed as null.
            Action validationAction = () =>
              {
                  Invoke(new MethodInvoker(() =>
                  {
                      Cursor = Cursors.WaitCursor;
                      if (_queryToolbar != null)
                          _queryToolbar.DesignItem.Visible = false;
                  }));

                  // Validate in a separate thread to evade UI hang
                  var queryValidation = _schemaProvider.ValidateQuery(DataSource, GetCurrentDataSetCopy(), credentials);

                  Invoke(new MethodInvoker(() => HandleQueryValidationResults(queryValidation)));

                  DataSetSchema schema = null;

                  // Schema and fields are refreshed only for a Valid query, so invalid or
                  // unsupported queries leave fields as they were.
                  if (queryValidation.Result == QueryValidationResult.Valid)
                  {
                      var dataSetCopy = GetCurrentDataSetCopy();
                      schema = PerformQueryUpdate(dataSetCopy, credentials);
                  }

                  Invoke(new MethodInvoker(() =>
                  {
                      Cursor = Cursors.Default;
                      if (_queryToolbar != null)
                          _queryToolbar.DesignItem.Visible = DataSource.IsVqdSupported(ServiceProvider, schema);
                  }));
              };


            // The wait form runs the action and is disposed after it closes.
            using (var waitForm = new WaitForm(validationAction))
            {
                waitForm.SetVisibleIcon(false);
                waitForm.ShowDialog(this);
            }

            // Returns false whenever validation ran, even if the query was reported invalid, so
            // query warnings never block focus.
            return false;
        }

        private void RemoveNestedDataSets(IDataSet dataSet)
        {
            // ToList takes a snapshot of the nested sets, so the report's collection isn't changed
            // while it is being enumerated.
            foreach (var nested in dataSet.GetNestedDataSets(_report?.DataSets).ToList())
            {
                _report.DataSets.Remove(nested);
            }
        }

        private DataSetSchema PerformQueryUpdate(IDataSet dataSet, CredentialsResult credentials)
        {
            // This data set's nested data sets are removed before the new schema is read. New
            // child sets are created below only if a schema comes back.
            RemoveNestedDataSets(dataSet);

            var schema = _schemaProvider.GetSchema(DataSource, dataSet, credentials);
            // A null schema yields no database fields, leaving only unbound ones.
            var fields = schema?.Fields ?? Enumerable.Empty<GrapeCity.ActiveReports.Design.Win.Internal.DataField>();

            List<GrapeCity.ActiveReports.PageReportModel.Field> dbFields = fields.GetFieldsFromSchema();
            // Fields with no DataField are kept from the live data set and appended after the
            // schema fields. Example: schema fields Id and Name plus an unbound Total give Id,
            // Name, Total.
            var unbounds = DataSet.Fields.Where(f => string.IsNullOrEmpty(f.DataField));
            foreach (var field in unbounds)
            {
                dbFields.Add(field);
            }
            if (FieldsPage != null)
            {
                // This runs inside the validation action, so the fields page is loaded through
                // Invoke.
                Invoke(new MethodInvoker(() => FieldsPage.LoadFields(dbFields)));
            }

            var dataWizard = _serviceProvider.GetService(typeof(DataWizardService)) as DataWizardRunner;

            // Data set changes are grouped in one ComponentUpdate on the report's DataSets
            // property, and the data wizard's tree is rebuilt inside it whether or not a schema
            // was found.
            using (new ComponentUpdate(_report, TypeDescriptor.GetProperties(_report)["DataSets"]))
            {
                // Child data sets are built only when GetSchema returned a schema.
                if (schema != null)
                    _report.DataSets.CreateChildDataSets(dataSet, schema.Fields, dbFields);
                dataWizard?.RebuildDataSourcesSubtree();
            }

            return schema;
        }

        private void HandleQueryValidationResults(QueryValidationReport queryValidation)
        {
            // Invalid and NotSupported both become warnings with the validator's text.
            // NoDataSourceConnection and any other result keep kind None with empty text, which
            // clears the message.
            var kind = MessageKind.None;
            var message = string.Empty;
            if (queryValidation.Result == QueryValidationResult.Invalid)
            {
                kind = MessageKind.Warning;
                message = queryValidation.Message;
            }
            else if (queryValidation.Result == QueryValidationResult.NotSupported)
            {
                kind = MessageKind.Warning;
                message = queryValidation.Message;
            }
            else if (queryValidation.Result == QueryValidationResult.NoDataSourceConnection)
            {
                kind = MessageKind.None;
                message = string.Empty;
            }


            UserMessage userMessage;
            if (_queryEditor != null)
            {
                userMessage = new UserMessage(kind, message, _queryEditor);
            }
            else
            {
                userMessage = new UserMessage(kind, message, _commandTextEditor);
            }
            // The message is shown only while the page is live and active, and the smart panel
            // toolbar is told whether a message is showing.
            if (IsHandleCreated && !IsDisposed && IsActive)
            {
                    Invoke(new MethodInvoker(() => UserMessageProvider.SetMessage(userMessage)));
                    if (UserMessageProvider is SmartPanelControl control)
                        control.UpdateToolbarState(userMessage.Kind != MessageKind.None);
            }
        }

        private ExpressionInfo GetCurrentCommandText()
        {
            // The command text editor path returns its expression as is. The text editor path
            // converts its string with the shared converter and gives null when the result is not
            // an ExpressionInfo.
            if (_queryEditor == null)
                return _commandTextEditor.ValueAsExpression;

            return ExpressionConverter.ConvertFrom(_queryEditor.Text) as ExpressionInfo;
        }

        private void UpdateDataSetCommandTextFromUI()
        {
            // Writes the editor's current command text onto the live data set through a
            // ComponentProperty for CommandTextPropertyName.
            ComponentProperty.Create(DataSet, CommandTextPropertyName).SetValue(GetCurrentCommandText());
        }

        private IDataSet GetCurrentDataSetCopy()
        {
            // Builds a detached data set with the editor's unsaved text, the live query's type,
            // source name, timeout and parameters, and the sensitivity and collation settings;
            // fields are not carried over. Schema, parameter and validation calls use this copy,
            // so they see the typed text without changing the data set.
            var query = new Query()
            {
                CommandText = GetCurrentCommandText(),
                CommandType = DataSet.Query.CommandType,
                DataSourceName = DataSet.Query.DataSourceName,
                Timeout = DataSet.Query.Timeout
            };

            // The live query's parameter objects are added one by one into the new query's
            // collection.
            foreach (var param in DataSet.Query.QueryParameters)
            {
                query.QueryParameters.Add(param);
            }

            return new GrapeCity.ActiveReports.PageReportModel.DataSet()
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

        protected string EvaluateExpressionAsString(ExpressionInfo expr)
        {
            // Returns an empty string when no evaluator service is registered. Otherwise it
            // returns the evaluated value through Convert.ToString, which gives an empty string
            // for null.
            var service = _serviceProvider.GetService<IExpressionEvaluatorService>();
            if (service == null)
            {
                return "";
            }
            return Convert.ToString(service.Evaluate(expr));
        }

        public override Guid UserContext => SmartPanelContexts.DatasetSPQueryContext;

        /// <summary>
        /// Matches the text-and-parameters signature that _setCommandText is called with.
        /// Parameters are loaded into the parameters page before the text is set, all on the UI
        /// thread.
        /// </summary>
        private void SetQueryEditorText(string text, ICollection<PageReportModel.QueryParameter> queryParameters)
        {
            Invoke(new MethodInvoker(() =>
            {
                if (ParametersPage != null)
                    ParametersPage.LoadQueryParameters(queryParameters);
                _queryEditor.Text = text;
            }));
        }

        private void SetCommandTextEditorText(string text, ICollection<PageReportModel.QueryParameter> queryParameters)
        {
            // Ignores the parameters, and null text becomes an empty string.
            Invoke(new MethodInvoker(() =>
            {
                _commandTextEditor.Value = text ?? string.Empty;
            }));
        }
    }
}
