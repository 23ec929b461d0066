/*
 * Handles the connection-string page's interaction: toolbar commands (build expression, validate,
 * run wizard), text edits pushed into the view model, asynchronous data source validation with
 * credential prompting, cursor and tooltip feedback, and teardown. Validation runs as a loop.
 * Validate prompts for credentials, subscribes to DataSchemaProvider.ValidateDataSourceCompleted
 * and starts validation on a clone of the data source. The completion handler unsubscribes, drops
 * stale results, shows warnings through Invoke and may start Validate again. Three fields carry
 * state between these steps: _connectionStringIsValid (set when the text is committed),
 * _connectionChangesSinceValidationStarted (set by edits) and _dialogResult (set by the
 * credentials dialog).
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.DataSourceNormalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Win.Internal.ReportExplorer;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed partial class DataSourceConnectionStringPage : DataSourcePageBase
    {
        /// <summary>
        /// Copies the view model's ValidateButtonEnabled flag onto the toolbar. The toolbar must be
        /// non-null here, which is why OnDataSourceMustUpdateValidationButtonState checks for null
        /// before calling this.
        /// </summary>
        private void UpdateValidationButtonState()
        {
            if (_viewModel.ValidateButtonEnabled)
            {
                _connectionStringToolbar.EnabledValidateButton();
            }
            else
            {
                _connectionStringToolbar.DisableValidateButton();
            }
        }

        /// <summary>
        /// Sends each toolbar item to its action. The edit item does something only when the view
        /// model also implements IConnectionWithWizardViewModel; otherwise the click is ignored.
        /// </summary>
        private void OnConnectionToolbarClick(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
        {
            // Dispose sets the toolbar to null, so clicks that arrive after teardown return here.
            if (_connectionStringToolbar == null)
            {
                return;
            }
            if (_connectionStringToolbar.IsBuildExpressionItem(e.Item))
            {
                BuildExpression();
            }
            else if (_connectionStringToolbar.IsValidateItem(e.Item))
            {
                Validate();
            }
            else if (_connectionStringToolbar.IsEditItem(e.Item))
            {
                if (_viewModel is IConnectionWithWizardViewModel viewModelWithWizard)
                    viewModelWithWizard.RunWizard(_resourceLocator);
            }
        }

        /// <summary>
        /// Commits the text to the view model when the text box finishes validating. The result
        /// sets _connectionStringIsValid, which gates Validate. If SaveConnectionString throws, the
        /// message is shown and every later Validate call does nothing until a save succeeds.
        /// </summary>
        private void OnConnectionStringValidated(object sender, EventArgs e)
        {
            // A missing, disabled or read-only text box skips the save, and
            // _connectionStringIsValid keeps its previous value.
            if (_textBoxConnectionString == null || !_textBoxConnectionString.Enabled || _textBoxConnectionString.ReadOnly)
            {
                return;
            }
            try
            {
                _viewModel.SaveConnectionString(_textBoxConnectionString.Text);
                _connectionStringIsValid = true;
            }
            catch (Exception ex)
            {
                _connectionStringIsValid = false;
                MessageBox.Show(this, ex.Message, "ActiveReports Report Designer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void OnConnectionStringTextChanged(object sender, EventArgs e)
        {
            suppressTextChangedEvent = true;
            _viewModel.ConnectionString = _textBoxConnectionString.Text;
            suppressTextChangedEvent = false;
            // Any edit made after Validate started marks the pending validation result as stale,
            // and OnDataSourceValidationCompleted discards it.
            _connectionChangesSinceValidationStarted = true;
            ConnectionStringIsChanged = true;
        }

        /// <summary>
        /// Handles the result of the validation started in Validate. Every control access goes
        /// through Invoke. closeSmartPanel starts as true and turns false only for an Invalid
        /// result when the last credentials dialog returned OK; in that case finally calls Validate
        /// again. Example: the user types a wrong password and clicks OK, the result is Invalid, a
        /// warning appears, and Validate runs again and prompts for credentials again.
        /// </summary>
        private void OnDataSourceValidationCompleted(object sender, DataSourceValidatoinCompletedEventArgs e)
        {
            bool closeSmartPanel = true;
            IDesignerActionStateControl? stateControl = ServiceProvider.GetService(typeof(IDesignerActionStateControl)) as IDesignerActionStateControl;
            try
            {
                // Unsubscribing first pairs each Validate subscription with exactly one completion
                // call.
                DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
                // The result is stale once the text has changed. Returning here still runs
                // finally, which restores the toolbar, the accept button and the cursor.
                if (_connectionChangesSinceValidationStarted)
                {
                    return;
                }

                // Blocks accepting the panel and starting another validation while the result is
                // handled; the finally block reverses this.
                _ = Invoke(new Action(() =>
                {
                    stateControl!.SetAcceptButtonState(false);
                    _connectionStringToolbar?.DisableValidateButton();
                    _connectionStringToolbar?.ShowWaitImage(true);
                }));

                DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
                if (e.ValidationResult.Result == DataSourceValidationResult.NotSupported)
                {
                    var message = e.ValidationResult.Message;
                    if (!IsDisposed)
                    {
                        _ = Invoke(new Action(() =>
                        {
                            ShowWarningMessage(message);
                        }));
                    }
                }
                else
                {
                    // NoConnection ends without a message, and a successful result also falls
                    // through without one; the finally block still resets the UI in both cases.
                    if (e.ValidationResult.Result == DataSourceValidationResult.NoConnection)
                    {
                        return;
                    }
                    else if (e.ValidationResult.Result == DataSourceValidationResult.Invalid)
                    {
                        var message = e.ValidationResult.Message;
                        if (!IsDisposed)
                        {
                            _ = Invoke(new Action(() =>
                            {
                                ShowWarningMessage(message);
                            }));
                        }

                        // _dialogResult comes from the last PromptCredentials call. If no prompt
                        // was shown during this validation, it keeps its earlier value.
                        closeSmartPanel = _dialogResult != DialogResult.OK;
                    }
                }
            }
            finally
            {
                if (!closeSmartPanel && !IsDisposed)
                {
                    // Invoke is synchronous, so the retry subscribes and starts before the reset
                    // block below enables the buttons again.
                    _ = Invoke(new Action(Validate));
                }
                if (!IsDisposed)
                {
                    _ = Invoke(new Action(() =>
                    {
                        _connectionStringToolbar?.ShowWaitImage(false);
                        if (_connectionStringToolbar != null)
                        {
                            _connectionStringToolbar.EnabledValidateButton();
                        }
                        stateControl!.SetAcceptButtonState(true);
                        SetCursor(Cursors.Default);
                    }));
                }
            }
        }

        /// <summary>
        /// Hides the wait image before the modal box appears. The message is shown when there is no
        /// text box or when the text box has not been disposed.
        /// </summary>
        private void ShowWarningMessage(string message)
        {
            _connectionStringToolbar?.ShowWaitImage(false);
            if (_textBoxConnectionString == null || !_textBoxConnectionString.IsDisposed)
            {
                _ = MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Detaches every handler the page attached (mouse, toolbar, text box and validation
        /// completion), so a validation still in progress cannot call back into a disposed page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MouseMove -= OnDataSourceConnectionStringPageMouseMove;
                MouseLeave -= OnDataSourceConnectionStringPageMouseLeave;
                SetCursor(Cursors.Default);
                if (_connectionStringToolbar != null)
                {
                    _connectionStringToolbar.ItemCommand -= OnConnectionToolbarClick;
                    _connectionStringToolbar.Dispose();
                    _connectionStringToolbar = null;
                }
                _listener?.Dispose();
                if (_connectStringEditor != null)
                {
                    _connectStringEditor.ValueAsExpression = null;
                }
                if (_textBoxConnectionString != null)
                {
                    _textBoxConnectionString.Validated -= OnConnectionStringValidated;
                    _textBoxConnectionString.TextChanged -= OnConnectionStringTextChanged;
                    _textBoxConnectionString.Text = null;
                }
                DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
            }
            base.Dispose(disposing);
        }

        private void OnDataSourceConnectionStringPageMouseMove(object sender, MouseEventArgs e)
        {
            if (_textBoxConnectionString == null)
                return;
            // The tooltip appears only when the pointer is over a disabled or read-only text box.
            // _tooltipIsShown stops it from being shown again on every mouse move until MouseLeave
            // clears the flag.
            var child = GetChildAtPoint(e.Location);
            if (child == _textBoxConnectionString)
            {
                var textBox = (TextBoxEx)child;
                var editDisabled = !textBox.Enabled || textBox.ReadOnly;
                if (editDisabled)
                {
                    if (!_tooltipIsShown)
                    {
                        _toolTip.Show(DataSourceSmartPanel.ConnectionString_EditDisabledMessage, _textBoxConnectionString, 50, 100);
                        _tooltipIsShown = true;
                    }
                }
            }
        }

        private void OnDataSourceConnectionStringPageMouseLeave(object sender, EventArgs e)
        {
            if (_textBoxConnectionString == null)
            {
                return;
            }

            _toolTip.Hide(_textBoxConnectionString);
            _tooltipIsShown = false;
        }

        /// <summary>
        /// Opens the expression dialog, seeded from the text box or, when there is no text box,
        /// from the editor's expression. On OK the expression is converted to a string, written
        /// back to whichever control exists, and parsed into the view model. The method returns
        /// silently if the designer host or UI service is unavailable.
        /// </summary>
        private void BuildExpression()
        {
            if (ServiceProvider.GetService(typeof(IDesignerHost)) is not IDesignerHost designerHost
                || ServiceProvider.GetService(typeof(IUIService)) is not IUIService uiService)
            {
                return;
            }
            using var expressionForm = new ExpressionForm(designerHost);
            if (_textBoxConnectionString != null)
                expressionForm.Expression = _textBoxConnectionString.Text;
            else
                expressionForm.Expression = (string)_connectStringEditor.ValueAsExpression;

            if (uiService.ShowDialog(expressionForm) == DialogResult.OK)
            {
                var converter = new StringExpressionInfoConverter();
                string connectionString = converter.ConvertToString(expressionForm.Expression);
                if (_textBoxConnectionString != null)
                    _textBoxConnectionString.Text = connectionString;
                else
                    _connectStringEditor.ValueAsExpression = (ExpressionInfo)expressionForm.Expression;
                _viewModel.ConnectionString = (string)ExpressionInfo.Parse(connectionString);
            }
        }

        /// <summary>
        /// Prompts only when the data source defines a Prompt. Cached credentials are cleared
        /// first, so cancelling the dialog leaves none cached. The dialog result is stored in
        /// _dialogResult for the completion handler to read.
        /// </summary>
        private void PromptCredentials(PageReportModel.DataSource reportDataSource)
        {
            if (!string.IsNullOrEmpty(reportDataSource.ConnectionProperties.Prompt))
            {
                _credentialsCacheService.ClearCredentials(reportDataSource);
                using var promptForm = new CredentialsDialog(reportDataSource.Name, reportDataSource.ConnectionProperties.Prompt!);
                if ((_dialogResult = promptForm.ShowDialog()) == DialogResult.OK)
                {
                    var credentials = new Credentials(promptForm.UserName, promptForm.Password);
                    _credentialsCacheService.SetCredentials(reportDataSource, credentials);
                }
            }
        }

        /// <summary>
        /// Does nothing until a commit has succeeded. When no credentials are cached (no prompt, or
        /// the dialog was cancelled), empty user and password are used. The stale flag is reset
        /// before subscribing, so only edits made from this point on discard the result.
        /// </summary>
        private void Validate()
        {
            if (_connectionStringIsValid)
            {
                SetCursor(Cursors.AppStarting);
                PromptCredentials(DataSource);

                var credentials = _credentialsCacheService.GetCredentials(DataSource) ?? new Credentials(string.Empty, string.Empty);
                _connectionChangesSinceValidationStarted = false;
                DataSchemaProvider.ValidateDataSourceCompleted += OnDataSourceValidationCompleted;
                DataSchemaProvider.ValidateDataSourceAsync(GetDataSourceClone(), credentials, this, checkConnection: true);
            }
        }

        /// <summary>
        /// Sets the cursor on the grandparent control, if there is one, and on the text box or,
        /// when there is no text box, on the editor's top control.
        /// </summary>
        private void SetCursor(Cursor value)
        {
            if (Parent?.Parent != null)
            {
                SetCursorSafely(Parent.Parent, value);
            }
            var hostControl = _textBoxConnectionString ?? (Control)_connectStringEditor.TopControl;
            SetCursorSafely(hostControl, value);
        }

        /// <summary>
        /// When the call comes from another thread, it calls itself again through the control's
        /// Invoke so the cursor is set on the control's own thread.
        /// </summary>
        private static void SetCursorSafely(Control control, Cursor value)
        {
            if (control.InvokeRequired)
                control.Invoke(new SetCursorDelegate(SetCursorSafely), control, value);
            else
                control.Cursor = value;
        }

        /// <summary>
        /// Compares the data source's DataProvider with each provider's InvariantName, ignoring
        /// case, and returns the first match's editor type, or null when nothing matches. Example:
        /// MYPROVIDER matches InvariantName MyProvider.
        /// </summary>
        private static Type? GetConnectStringCustomEditor(IServiceProvider serviceProvider, PageReportModel.DataSource reportDataSource)
        {
            // get default connection string editor from provider info
            var items = SmartPanelDataProviderManager.Create(serviceProvider).AvailableDataProviders;
            foreach (var item in items)
            {
                if (string.Compare(reportDataSource.ConnectionProperties.DataProvider, item.InvariantName, ignoreCase: true) == 0)
                {
                    return item.ConnectStringEditorType;
                }
            }
            return null;
        }

        public override Guid UserContext => Win.Internal.SmartPanelContexts.ReportDataSourceSPGeneralConnectionStringContext;

        /// <summary>
        /// Shows the wait image while the base class reports a schema update. The toolbar is null
        /// after disposal, hence the check.
        /// </summary>
        protected override void SchemaUpdateStarted()
        {
            base.SchemaUpdateStarted();
            if (_connectionStringToolbar != null)
                _connectionStringToolbar.ShowWaitImage(true);
        }

        protected override void SchemaUpdateStopped()
        {
            base.SchemaUpdateStopped();
            if (_connectionStringToolbar != null)
                _connectionStringToolbar.ShowWaitImage(false);
        }

        private void OnDataSourceMustUpdateConnectionString(IConnectionViewModel sender)
        {
            UpdateConnectionString();
        }

        private void OnDataSourceMustUpdateValidationButtonState(IConnectionViewModel sender)
        {
            if (_connectionStringToolbar == null)
            {
                return;
            }

            UpdateValidationButtonState();
        }
    }
}
