/*
 * Provides the smart-panel page where a report data source's connection string is edited and
 * test-validated. The constructor looks up a custom connect-string editor type for the data
 * source's provider. If it finds one, the page shows a TypedValueEditor bound to the ConnectString
 * property. Otherwise it shows a multiline text box under a toolbar with expression-builder,
 * validate and optional wizard commands. Text edits are pushed into the view model, and view-model
 * changes flow back into the control through a listener, with a flag that stops the change from
 * echoing. Validation prompts for credentials, starts an asynchronous check through
 * DataSchemaProvider, and handles the completion event by marshalling UI work with Invoke.
 */
using System;
using System.ComponentModel.Design;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Core.DataProviders;
using GrapeCity.ActiveReports.Core.DataProviders.Common;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Dialogs;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class DataSourceConnectionStringPage : DataSourcePageBase
    {
        /// <summary>
        /// Set to true whenever the text box text changes from either side, whether typed by the
        /// user or written from the view model; nothing in this page resets it.
        /// </summary>
        public bool ConnectionStringIsChanged;
        private ConnectionStringToolbar _connectionStringToolbar;
        private TextBoxEx _textBoxConnectionString;
        private const string ConnectStringPropertyName = "ConnectString";
        private TypedValueEditor _connectStringEditor;
        /// <summary>
        /// Starts true and becomes false when SaveConnectionString throws on focus loss; while it
        /// is false, Validate does nothing until a later save succeeds.
        /// </summary>
        private bool _connectionStringIsValid = true;
        private readonly IConnectionViewModel _viewModel;
        /// <summary>
        /// Cleared when a validation starts and set by every text edit, so a completion that
        /// arrives after an edit is treated as outdated and ignored.
        /// </summary>
        private bool _connectionChangesSinceValidationStarted;
        private readonly CredentialsCacheService _credentialsCacheService;
        /// <summary>
        /// Holds the result of the most recent credentials dialog, or DialogResult.None if none has
        /// been shown; an Invalid validation result re-runs validation only when this is OK.
        /// </summary>
        private DialogResult _dialogResult;
        private ToolTip _toolTip;
        /// <summary>
        /// Keeps the read-only tooltip from being shown again on every mouse move until the pointer
        /// leaves the page.
        /// </summary>
        private bool _tooltipIsShown;
        private string _designerTitle;
        private ResourceLocator _resourceLocator;
        /// <summary>
        /// Subscription to ConnectionString changes, disposed in Dispose.
        /// </summary>
        private readonly IDisposable _listener;

        /// <summary>
        /// Longer strings are truncated for display and the box becomes read-only; for example, a
        /// 5000-character string shows its first 4096 characters and cannot be edited or saved
        /// back.
        /// </summary>
        internal const int MaxConnectionStringLength = 4096;

        public DataSourceConnectionStringPage(IServiceProvider serviceProvider, IConnectionViewModel connectionViewModel)
            : base(serviceProvider, connectionViewModel?.DataSource, "ConnectionString_Panel")
        {
            // The base constructor has already run by this point, receiving the data source
            // through a null-conditional access.
            _viewModel = connectionViewModel ?? throw new ArgumentNullException(nameof(connectionViewModel));

            // Keeps the editing control in step with view-model changes made elsewhere, such as by
            // the wizard or the expression builder.
            _listener = _viewModel.Listen(x => x.ConnectionString, _ => UpdateConnectionString());
            _viewModel.Listen(x => x.ValidateButtonEnabled, _ =>
            {
                // The toolbar exists only in the text-box layout, so with a custom editor there is
                // no button to update.
                if (_connectionStringToolbar == null)
                {
                    return;
                }

                UpdateValidationButtonState();
            });

            // The title, built from the assembly's major and minor version, is used as the caption
            // of the validation warning boxes.
            var assemblyVersion = GetType().Assembly.GetName().Version;
            _designerTitle = string.Format(DesignerResources.DesignerFormTitle, assemblyVersion.Major, assemblyVersion.Minor);
            var designer = serviceProvider.GetService(typeof(IARDesignerService)) as Designer;
            // The credentials cache is shared with the designer; PromptCredentials fills it and
            // Validate reads from it.
            _credentialsCacheService = designer.GetCredentialsCacheService();

            // A non-null editor type selects the custom-editor layout, and null selects the
            // text-box and toolbar layout.
            Type connectStringCustomEditor = GetConnectStringCustomEditor(serviceProvider, connectionViewModel.DataSource);
            InitializeComponents(connectStringCustomEditor);

            _toolTip = new ToolTip();
            MouseMove += OnDataSourceConnectionStringPageMouseMove;
            MouseLeave += OnDataSourceConnectionStringPageMouseLeave;
            _resourceLocator = serviceProvider.GetService<ResourceLocator>();

            // Brings the validate button into line with the view model's initial state, because
            // the listener only fires on later changes.
            UpdateValidationButtonState();
        }

        /// <summary>
        /// Mirrors the view model's ValidateButtonEnabled onto the toolbar; it does nothing in the
        /// custom-editor layout.
        /// </summary>
        private void UpdateValidationButtonState()
        {
            if (_connectionStringToolbar == null)
            {
                return;
            }

            if (_viewModel.ValidateButtonEnabled)
            {
                _connectionStringToolbar.EnabledValidateButton();
            }
            else
            {
                _connectionStringToolbar.DisableValidateButton();
            }
        }

        private void InitializeComponents(Type connectStringCustomEditor)
        {
            if (connectStringCustomEditor == null)
            {
                _textBoxConnectionString = new TextBoxEx(ServiceProvider);
                _textBoxConnectionString.MaxLength = MaxConnectionStringLength;
                _textBoxConnectionString.AccessibleName = "ConnectionStringTextBox";
            }
            else
            {
                // Wraps ConnectionProperties.ConnectString as an editable property using the
                // provider's editor type, and registers it so that edits notify the report's data
                // sources.
                var connectString = ComponentProperty.Create(DataSource.ConnectionProperties, ConnectStringPropertyName, connectStringCustomEditor);
                connectString.AddComponentUpdateNotification(Report, DataSourcesDescriptor);
                _connectStringEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonResources.LabelConnectionString, connectString);
            }

            if (connectStringCustomEditor == null)
            {
                _connectionStringToolbar = new ConnectionStringToolbar(ServiceProvider);
                // The Edit button appears only for view models that support a wizard and ask for
                // the button.
                if (_viewModel is IConnectionWithWizardViewModel viewModel && viewModel.EditButtonVisible)
                {
                    _connectionStringToolbar.ShowEditButton();
                }

                _connectionStringToolbar.Dock = DockStyle.Top;
                _connectionStringToolbar.ItemCommand += OnConnectionToolbarClick;

                _textBoxConnectionString.Dock = DockStyle.Fill;
                _textBoxConnectionString.Multiline = true;
                _textBoxConnectionString.ScrollBars = ScrollBars.Both;
                // A null connection string is shown as empty. An over-long one is truncated and
                // locked, and OnConnectionStringValidated then skips saving, so the stored value
                // is not replaced by the truncated text.
                string connectionString = _viewModel.ConnectionString ?? string.Empty;
                if (connectionString.Length > MaxConnectionStringLength)
                {
                    _textBoxConnectionString.Text = connectionString.Substring(0, MaxConnectionStringLength);
                    _textBoxConnectionString.ReadOnly = true;
                }
                else
                {
                    _textBoxConnectionString.Text = connectionString;
                    _textBoxConnectionString.ReadOnly = false;
                }

                // TextChanged only pushes text into the view model, while Validated commits it
                // through SaveConnectionString when the box loses focus.
                _textBoxConnectionString.Validated += OnConnectionStringValidated;
                _textBoxConnectionString.TextChanged += OnConnectionStringTextChanged;
            }

            if (_textBoxConnectionString != null)
            {
                Controls.Add(_connectionStringToolbar);
                Controls.Add(_textBoxConnectionString);
            }
            else
            {
                Controls.Add(_connectStringEditor);
            }

            Dock = DockStyle.Fill;
            // Bringing the fill-docked box to the front makes it dock last, so it takes the space
            // left below the top-docked toolbar instead of sitting under it.
            _textBoxConnectionString?.BringToFront();
        }

        /// <summary>
        /// Dispatches toolbar commands to the expression builder, validation or the wizard.
        /// </summary>
        private void OnConnectionToolbarClick(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
        {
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
                if (_viewModel is IConnectionWithWizardViewModel viewModel)
                {
                    viewModel.RunWizard(_resourceLocator);
                }
            }
        }

        /// <summary>
        /// Set while OnConnectionStringTextChanged writes into the view model, so that the listener
        /// callback does not write the same text back into the box.
        /// </summary>
        bool suppressTextChangedEvent;
        private void UpdateConnectionString()
        {
            // A null value from the view model leaves the control unchanged.
            if (suppressTextChangedEvent || _viewModel.ConnectionString == null)
            {
                return;
            }

            string connectionString = _viewModel.ConnectionString;
            if (_textBoxConnectionString != null)
            {
                // Detached while Text is set programmatically, so the change is not pushed back
                // into the view model and does not mark a running validation as outdated.
                _textBoxConnectionString.TextChanged -= OnConnectionStringTextChanged;

                if (connectionString.Length > MaxConnectionStringLength)
                {
                    _textBoxConnectionString.ReadOnly = true;
                    _textBoxConnectionString.Text = connectionString.Substring(0, MaxConnectionStringLength);
                }
                else
                {
                    _textBoxConnectionString.ReadOnly = false;
                    _textBoxConnectionString.Text = connectionString;
                }
                this.ConnectionStringIsChanged = true;

                _textBoxConnectionString.TextChanged += OnConnectionStringTextChanged;
            }
            else
            {
                // In the custom-editor layout the value is shown through the editor's expression
                // value instead.
                _connectStringEditor.ValueAsExpression = connectionString;
            }
        }

        /// <summary>
        /// Runs when the box loses focus and commits the text. An exception from the save marks the
        /// string invalid and shows its message, which blocks Validate until a later save succeeds.
        /// </summary>
        private void OnConnectionStringValidated(object sender, EventArgs e)
        {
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
                //Need to show message box if validation of connection string fails
                MessageBox.Show(this, ex.Message, "ActiveReports Report Designer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void OnConnectionStringTextChanged(object sender, EventArgs e)
        {
            suppressTextChangedEvent = true;
            _viewModel.ConnectionString = _textBoxConnectionString.Text;
            suppressTextChangedEvent = false;
            // Marks any validation already in flight as outdated, so its result is ignored when it
            // completes.
            _connectionChangesSinceValidationStarted = true;
            this.ConnectionStringIsChanged = true;
        }

        /// <summary>
        /// Completion handler for DataSchemaProvider.ValidateDataSourceAsync. It may run off the UI
        /// thread, so all control work goes through Invoke, and each step checks IsDisposed first.
        /// </summary>
        private void OnDataSourceValidationCompleted(object sender, DataSourceValidatedEventArgs args)
        {
            var stateControl = ServiceProvider.GetService(typeof(IDesignerActionStateControl)) as IDesignerActionStateControl;

            // Restores the toolbar, accept button and cursor; it is invoked from finally, so it
            // also runs after the early return for outdated results.
            Action hideWaitImage = () =>
            {

                _connectionStringToolbar?.ShowWaitImage(false);

                _connectionStringToolbar?.EnabledValidateButton();

                stateControl.SetAcceptButtonState(true);
                SetCursor(Cursors.Default);
            };

            var isAccepted = true;

            try
            {
                // Unsubscribing first means each Validate call's subscription handles only one
                // completion.
                DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
                if (_connectionChangesSinceValidationStarted)
                {
                    // connection changed since validation has started and new validation started:
                    // we ignore outdated result of previous validation
                    // - won't show connection invalid message for outdated validation
                    // - won't stop validation for outdated validation
                    return;
                }

                // Warnings are skipped once the page is disposed, because Invoke on a disposed
                // control cannot be used.
                void ShowWarning(string message)
                {

                    if (!IsDisposed)
                    {
                        Invoke(() => { ShowWarningMessage(message); });
                    }
                }

                // Locks the accept button and validate button, and shows the wait image while the
                // result is handled.
                Invoke(() =>
                {
                    stateControl.SetAcceptButtonState(false);
                    _connectionStringToolbar?.DisableValidateButton();
                    _connectionStringToolbar?.ShowWaitImage(true);
                });

                DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
                // NotSupported shows the provider's message, NoConnection is passed over silently,
                // and Invalid shows the message and may trigger another validation.
                if (args.ValidationResult.Result == DataSourceValidationResult.NotSupported)
                {
                    ShowWarning(args.ValidationResult.Message);
                }
                else if (args.ValidationResult.Result == DataSourceValidationResult.NoConnection)
                {
                }
                else if (args.ValidationResult.Result == DataSourceValidationResult.Invalid)
                {
                    ShowWarning(args.ValidationResult.Message);
                    // If the last credentials dialog ended with OK, isAccepted becomes false and
                    // finally calls Validate again. That call prompts again when the data source
                    // defines a prompt, so cancelling the dialog ends the cycle.
                    isAccepted = _dialogResult != DialogResult.OK;
                }
            }
            finally
            {
                // The re-validation starts before hideWaitImage runs, so the page's UI state is
                // restored after the new request has been issued.
                if (!isAccepted)
                {
                    Validate();
                }
                if (!IsDisposed)
                {
                    Invoke(hideWaitImage);
                }
            }
        }

        /// <summary>
        /// Hides the wait image and shows the warning at most once, and only while the text box is
        /// not disposed.
        /// </summary>
        private void ShowWarningMessage(string message)
        {
            _connectionStringToolbar?.ShowWaitImage(false);
            while (!_textBoxConnectionString.IsDisposed)
            {
                MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
        }

        /// <summary>
        /// Unhooks every handler, the listener and the validation-completion subscription, so a
        /// pending asynchronous validation does not call back into the disposed page.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                MouseMove -= OnDataSourceConnectionStringPageMouseMove;
                MouseLeave -= OnDataSourceConnectionStringPageMouseLeave;
                this.SetCursor(Cursors.Default);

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

        /// <summary>
        /// Shows a hint, once per hover, when the pointer is over a disabled or read-only
        /// connection-string box.
        /// </summary>
        private void OnDataSourceConnectionStringPageMouseMove(object sender, MouseEventArgs e)
        {
            if (_textBoxConnectionString != null)
            {
                var childAtPoint = this.GetChildAtPoint(e.Location);

                if (childAtPoint != _textBoxConnectionString)
                {
                    return;
                }

                if (!_textBoxConnectionString.Enabled || _textBoxConnectionString.ReadOnly)
                {
                    if (!_tooltipIsShown)
                    {
                        // The tooltip is placed 50 pixels right and 100 pixels down from the text
                        // box's origin.
                        _toolTip.Show(Resources.SmartPanels.DataSource.ConnectionString_EditDisabledMessage, _textBoxConnectionString, 50, 100);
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
            // Hiding the tooltip and resetting the flag lets the hint show again on the next
            // hover.
            _toolTip.Hide(_textBoxConnectionString);
            _tooltipIsShown = false;
        }

        /// <summary>
        /// Needs both IDesignerHost and IUIService, and does nothing without either. It seeds the
        /// expression dialog with the current value, and on OK writes the result to the editing
        /// control and to the view model.
        /// </summary>
        private void BuildExpression()
        {
            if (!(ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost host))
            {
                return;
            }

            if (!(ServiceProvider.GetService(typeof(IUIService)) is IUIService uiService))
            {
                return;
            }

            var expressionForm = new ExpressionForm(host);
            if (_textBoxConnectionString != null)
            {
                expressionForm.Expression = _textBoxConnectionString.Text;
            }
            else
            {
                expressionForm.Expression = _connectStringEditor.ValueAsExpression;
            }

            if (uiService.ShowDialog(expressionForm) == DialogResult.OK)
            {
                // Converts the edited expression to the string form stored in the text box and the
                // view model.
                var infoConverter = new StringExpressionInfoConverter();
                var newConnectionString = infoConverter.ConvertToString(expressionForm.Expression);
                if (_textBoxConnectionString != null)
                {
                    _textBoxConnectionString.Text = newConnectionString;
                }
                else
                {
                    _connectStringEditor.ValueAsExpression = expressionForm.Expression;
                }

                // In the text-box layout, setting Text above has already pushed the string into
                // the view model through TextChanged; this line assigns it again as a text
                // expression.
                _viewModel.ConnectionString = ExpressionInfo.FromString(newConnectionString, ExpressionResultType.Text);
            }
        }

        /// <summary>
        /// Prompts only when the data source defines a prompt. Cached credentials are cleared
        /// first, so cancelling leaves none cached, and the new user name and password are cached
        /// only when the dialog returns OK.
        /// </summary>
        private void PromptCredentials(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            if (!string.IsNullOrEmpty(dataSource.ConnectionProperties.Prompt))
            {
                _credentialsCacheService.ClearCredentials(dataSource);

                using (var dlg = new CredentialsDialog(dataSource.Name, dataSource.ConnectionProperties.Prompt))
                {

                    var dialogResult = dlg.ShowDialog(this);
                    _dialogResult = dialogResult;
                    if (dialogResult == DialogResult.OK)
                    {
                        var credential = new DataSourceCredentials(dlg.UserName, dlg.Password);
                        _credentialsCacheService.SetCredentials(dataSource, credential);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing after a failed save. Otherwise it shows a busy cursor, gathers credentials
        /// and starts asynchronous validation of a copy of the data source. The outdated-result
        /// flag is cleared before the request starts, so any edit made afterwards marks its result
        /// as outdated.
        /// </summary>
        private void Validate()
        {
            if (_connectionStringIsValid)
            {
                SetCursor(Cursors.AppStarting);

                PromptCredentials(DataSource);
                var credentials = _credentialsCacheService.GetCredentials(DataSource);
                if (credentials == null)
                {
                    // With no cached credentials, validation runs with an empty user name and
                    // password.
                    credentials = new DataSourceCredentials(string.Empty, string.Empty);
                }

                _connectionChangesSinceValidationStarted = false;
                DataSchemaProvider.ValidateDataSourceCompleted += OnDataSourceValidationCompleted;
                DataSchemaProvider.ValidateDataSourceAsync(GetDataSourceClone(), credentials.Value, this, true);
            }
        }

        /// <summary>
        /// Sets the cursor on the page's grandparent, when there is one, and on the editing
        /// control: the text box, or otherwise the custom editor's top control.
        /// </summary>
        private void SetCursor(Cursor cursor)
        {
            if (Parent != null && Parent.Parent != null)
            {
                SetCursorSafely(Parent.Parent, cursor);
            }
            SetCursorSafely(_textBoxConnectionString ?? (Control) _connectStringEditor.TopControl, cursor);
        }

        /// <summary>
        /// When called off the UI thread, as from the validation completion handler, it re-invokes
        /// itself on the control's thread through the delegate.
        /// </summary>
        private static void SetCursorSafely(Control control, Cursor cursor)
        {
            if (control.InvokeRequired)
            {
                SetCursorDelegate @delegate = SetCursorSafely;
                control.Invoke(@delegate, control, cursor);
            }
            else
            {
                control.Cursor = cursor;
            }
        }

        /// <summary>
        /// Compares the data source's provider name to each available provider's InvariantName,
        /// ignoring case. It returns the first match's editor type, which may be null, or null if
        /// no provider matches.
        /// </summary>
        private static Type GetConnectStringCustomEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
        {
            var component = SmartPanelDataProviderManager.Create(serviceProvider);
            foreach (var dataProvider in component.AvailableDataProviders)
            {
                if (string.Compare(dataSource.ConnectionProperties.DataProvider, dataProvider.InvariantName, true) == 0)
                {
                    return dataProvider.ConnectStringEditorType;
                }
            }
            return null;
        }

        public override Guid UserContext
        {
            get => SmartPanelContexts.ReportDataSourceSPGeneralConnectionStringContext;
        }

        private delegate void SetCursorDelegate(Control control, Cursor cursor);

        /// <summary>
        /// Shows the toolbar's wait image while a schema update runs; it does nothing in the
        /// custom-editor layout.
        /// </summary>
        protected override void SchemaUpdateStarted()
        {
            base.SchemaUpdateStarted();
            if (_connectionStringToolbar != null)
            {
                _connectionStringToolbar.ShowWaitImage(true);
            }
        }

        /// <summary>
        /// Hides the wait image again when the schema update stops.
        /// </summary>
        protected override void SchemaUpdateStopped()
        {
            base.SchemaUpdateStopped();
            if (_connectionStringToolbar != null)
            {
                _connectionStringToolbar.ShowWaitImage(false);
            }
        }
    }
}
