/*
 * Lets the user view and edit a data source's connection string, either in a multiline text box
 * with a toolbar or, when a matching data provider supplies a ConnectStringEditorType, through a
 * TypedValueEditor bound to the ConnectString property. Changes coming from the connection builder
 * (ConnectionPropertyChanged), the CSV/JSON wizards or the expression dialog go through the
 * builder and end in UpdateReportConnectionString, which writes DataSource.ConnectionProperties
 * inside a ComponentUpdate. Validate prompts for credentials, subscribes to
 * DataSchemaProvider.ValidateDataSourceCompleted and starts asynchronous validation on a clone.
 * The completion handler unsubscribes, marshals UI work through Invoke, and ignores the result if
 * the text changed after validation started.
 */
using System;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Configuration;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider;
using JsonConnectionBuilder = GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.XmlAndJsonDataProvider.JsonConnectionBuilder;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Action=System.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  // Inside the namespace, so that GetService<T> is this one (null when missing) and not Win.Internal's.
  using GrapeCity.ActiveReports.Core.Rendering.Tools;
  internal sealed class DataSourceConnectionStringPage : DataSourcePageBase
  {
    /// <summary>
    /// Display cap for the text box: a longer string is cut to this many characters and the box is
    /// disabled, so OnConnectionStringValidated never writes the cut text back.
    /// </summary>
    internal const int MaxConnectionStringLength = 65536;
    private const string ConnectStringPropertyName = "ConnectString";
    private readonly IConnectionBuilder _connectionBuilder;
    /// <summary>
    /// Set by OnConnectionStringValidated; Validate does nothing while it is false, so a string
    /// that failed to parse cannot be validated until it parses.
    /// </summary>
    private bool _connectionStringIsValid = true;
    /// <summary>
    /// Result of the last credentials dialog; it is only updated when the data source has a
    /// non-empty Prompt. An Invalid validation result re-runs Validate when this is OK.
    /// </summary>
    private DialogResult _dialogResult;
    private ToolTip _toolTip;
    /// <summary>
    /// Keeps the disabled-box tooltip from being shown again on every mouse move; reset on
    /// MouseLeave.
    /// </summary>
    private bool _tooltipIsShown;
    /// <summary>
    /// Set on any text change and not reset in this class.
    /// </summary>
    public bool ConnectionStringIsChanged;
    private ConnectionStringToolbar _connectionStringToolbar;
    private TypedValueEditor _connectStringEditor;
    private TextBoxEx _textBoxConnectionString;
    /// <summary>
    /// Cleared when Validate starts and set by TextChanged; if it is set when the result arrives,
    /// the result is dropped.
    /// </summary>
    private bool _connectionChangesSinceValidationStarted;
    private readonly CredentialsCacheService _credentialsCacheService;
    private readonly string _designerTitle;
    private ResourceLocator _resourceLocator;

    public DataSourceConnectionStringPage(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource ds, IConnectionBuilder connectionBuilder) : base(serviceProvider, ds, "ConnectionString_Panel")
    {
      if (connectionBuilder == null)
        throw new ArgumentNullException("connectionBuilder");
      _connectionBuilder = connectionBuilder;
      _connectionBuilder.ConnectionPropertyChanged += OnConnectionBuilderPropertyChanged;
      var assemblyVersion = typeof(DataSourceConnectionStringPage).Assembly.GetName().Version;
      // The title shows only the major and minor parts of the assembly version, e.g. 17.2.
      _designerTitle = String.Format(AdvancedResources.DesignerFormTitle, assemblyVersion.Major, assemblyVersion.Minor);
      // Read with "as", so this field is null when the provider has no such service.
      _credentialsCacheService = serviceProvider.GetService(typeof(CredentialsCacheService)) as CredentialsCacheService;
      // A null type selects the text box and toolbar; otherwise the provider's editor type is
      // used.
      Type connectStringType = GetConnectStringCustomEditor(serviceProvider, ds);
      InitializeComponents(connectStringType);
      _toolTip = new ToolTip();
      MouseMove += OnDataSourceConnectionStringPageMouseMove;
      MouseLeave += OnDataSourceConnectionStringPageMouseLeave;

      _resourceLocator = serviceProvider.GetService<ResourceLocator>();
    }

    private void InitializeComponents(Type connectStringType)
    {
      if (connectStringType == null)
      {
        _textBoxConnectionString = new TextBoxEx(ServiceProvider);
        _textBoxConnectionString.MaxLength = MaxConnectionStringLength;
        _textBoxConnectionString.AccessibleName = "ConnectionStringTextBox";
      }
      else
      {
        // The property is bound to ConnectionProperties.ConnectString, and the update notification
        // makes edits through the editor raise component updates on Report and
        // DataSourcesDescriptor.
        ComponentProperty connectStringProperty = ComponentProperty.Create(this.DataSource.ConnectionProperties, ConnectStringPropertyName, connectStringType);
        connectStringProperty.AddComponentUpdateNotification(Report, DataSourcesDescriptor);
        _connectStringEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonResources.LabelConnectionString, connectStringProperty);
      }

      if (connectStringType == null)
      {
        _connectionStringToolbar = new ConnectionStringToolbar(ServiceProvider);
        // The Edit button is only added for the two builders that OnConnectionToolbarClick handles
        // in its edit branch.
        if (_connectionBuilder is CsvConnectionBuilder || _connectionBuilder is JsonConnectionBuilder)
          _connectionStringToolbar.ShowEditButton();

        _connectionStringToolbar.Dock = System.Windows.Forms.DockStyle.Top;
        _connectionStringToolbar.ItemCommand += OnConnectionToolbarClick;

        _textBoxConnectionString.Dock = System.Windows.Forms.DockStyle.Fill;
        _textBoxConnectionString.Multiline = true;
        _textBoxConnectionString.ScrollBars = System.Windows.Forms.ScrollBars.Both;

        // An empty expression shows as "". For a 70000-character string the box shows the first
        // 65536 characters and is disabled.
        string tempConnectionString = ReportDesignHelpers.IsEmptyExpression(_connectionBuilder.ConnectionString)
                                       ? string.Empty
                                       : _connectionBuilder.ConnectionString.ToString();
        if (tempConnectionString.Length > MaxConnectionStringLength)
        {
          _textBoxConnectionString.Text = tempConnectionString.Substring(0, MaxConnectionStringLength);
          _textBoxConnectionString.Enabled = false;
        }
        else
        {
          _textBoxConnectionString.Text = tempConnectionString;
          _textBoxConnectionString.Enabled = true;
        }

        // Validated pushes the text into the builder and the report; TextChanged only sets flags,
        // so typing alone does not change the report.
        _textBoxConnectionString.Validated += OnConnectionStringValidated;
        _textBoxConnectionString.TextChanged += OnConnectionStringTextChanged;

      }

      if (_textBoxConnectionString != null)
      {
        // Toolbar is added before the text box, and BringToFront below puts the Fill-docked box in
        // front, so WinForms docks the Top toolbar first and the box fills the space left.
        Controls.Add(_connectionStringToolbar);
        Controls.Add(_textBoxConnectionString);
      }
      else
      {
        Controls.Add(_connectStringEditor);
      }

      Dock = DockStyle.Fill;

      if (_textBoxConnectionString != null)
      {
        _textBoxConnectionString.BringToFront();
      }
    }

    private void OnConnectionToolbarClick(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
    {
      if (_connectionStringToolbar == null)
      {
        return;
      }

      // Dispatches on which toolbar item raised the command: expression builder, validation, or
      // the CSV/JSON edit wizard.
      if (_connectionStringToolbar.IsBuildExpressionItem(e.Item))
      {
        BuildExpression();
        return;
      }

      if (_connectionStringToolbar.IsValidateItem(e.Item))
      {
        Validate();
        return;
      }

      if (_connectionStringToolbar.IsEditItem(e.Item))
      {
        if (_connectionBuilder is CsvConnectionBuilder csvConnectionBuilder)
        {
          // The built CSV builder holds the string only: the page runs its wizard, showing the
          // evaluated text; cancelling keeps the connection string.
          var eval = ServiceProvider.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService)) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
          var csvForm = new GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.CsvConnectionStringEditorForm(eval?.Evaluate(csvConnectionBuilder.ConnectionString)?.ToString(), _resourceLocator);
          if (csvForm.ShowDialog() == DialogResult.OK)
          {
            // The wizard's text is parsed into a new expression, and UpdateConnectionString then
            // refreshes the text box and writes the report.
            csvConnectionBuilder.ConnectionString = ExpressionInfo.Parse(csvForm.ConnectionString);
            UpdateConnectionString();
          }
        }
        else if (_connectionBuilder is JsonConnectionBuilder jsonConnectionBuilder)
        {
          // When the builder returns no wizard action, the click does nothing; otherwise the
          // string is refreshed after the wizard returns, whatever the user did in it.
          Action runWizard = jsonConnectionBuilder.GetWizardAction(_resourceLocator);
          if (runWizard != null)
          {
            runWizard();
            UpdateConnectionString();
          }
        }
      }
    }

    private void OnConnectionBuilderPropertyChanged(object sender, EventArgs e)
    {
      UpdateConnectionString();
    }

    private void UpdateConnectionString()
    {
      // For advanced builders that save a non-empty password, SetPassword runs before
      // ConnectionString is read below.
      if (_connectionBuilder is IAdvancedConnectionBuilder builder)
      {
        if (builder.SavePassword && builder.GetPassword() != string.Empty)
        {
          builder.SetPassword();
        }
      }

      ExpressionInfo connectionString = _connectionBuilder.ConnectionString;
      if (_textBoxConnectionString != null)
      {
        // Same truncation rule as InitializeComponents; setting Text here also raises TextChanged
        // when the text differs, which marks ConnectionStringIsChanged.
        if (connectionString.ToString().Length > MaxConnectionStringLength)
        {
          _textBoxConnectionString.Enabled = false;
          _textBoxConnectionString.Text = connectionString.ToString().Substring(0, MaxConnectionStringLength);
        }
        else
        {
          _textBoxConnectionString.Enabled = true;
          _textBoxConnectionString.Text = (string)connectionString;
        }
      }
      else
      {
        // In editor mode the expression is handed to the editor unchanged, with no length cap.
        _connectStringEditor.ValueAsExpression = connectionString;
      }
      UpdateReportConnectionString(connectionString);
    }

    private void OnConnectionStringValidated(object sender, EventArgs e)
    {
      // A disabled box holds truncated text, so leaving it must not replace the full string.
      if (_textBoxConnectionString == null || _textBoxConnectionString.Enabled == false)
      {
        return;
      }

      try
      {
        // FromString can throw on text it cannot parse; the catch then marks the string invalid
        // and shows the parser's message, which blocks Validate until the text parses.
        var expressionFromConnectionString = ExpressionInfo.FromString(_textBoxConnectionString.Text);
        _connectionBuilder.ConnectionString = expressionFromConnectionString;
        UpdateReportConnectionString(_connectionBuilder.ConnectionString);
        _connectionStringIsValid = true;
      }
      catch(Exception ex)
      {
        _connectionStringIsValid = false;

        MessageBox.Show(this, ex.Message, "ActiveReports Report Designer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

    private void OnConnectionStringTextChanged(object sender, EventArgs e)
    {
      _connectionChangesSinceValidationStarted = true;

      if (_connectionStringToolbar != null)
      {
        // ExpressionConnectionBuilder never gets its Validate button re-enabled by typing.
        if (!(_connectionBuilder is ExpressionConnectionBuilder))
        {
          _connectionStringToolbar.EnabledValidateButton();
        }
      }

      ConnectionStringIsChanged = true;
    }

    /// <summary>
    /// Handles the asynchronous validation result and calls Invoke for each UI change. stayInvalid
    /// starts true, so only an Invalid result after an OK credentials dialog makes the finally
    /// block run Validate again, prompting once more.
    /// </summary>
    private void OnDataSourceValidationCompleted(object sender, ValidateDataSourceEventArgs e)
    {
      IDesignerActionStateControl stateControl = ServiceProvider.GetService(typeof(IDesignerActionStateControl)) as IDesignerActionStateControl;
      bool stayInvalid = true;
      try
      {
        // Unsubscribed at once so each Validate call gets at most one callback.
        DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
        // Text was edited after validation started, so the result is stale; the finally block
        // still restores the toolbar, accept button and cursor.
        if (_connectionChangesSinceValidationStarted)
        {
          return;
        }

        // Locks the accept button and shows the wait image while the result is handled.
        Invoke(new Action(() =>
        {
          stateControl.SetAcceptButtonState(false);
          _connectionStringToolbar?.DisableValidateButton();
          _connectionStringToolbar?.ShowWaitImage(true);
        }));

        DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
        if (e.ValidationResult.Result == DataSourceValidationResult.NotSupported)
        {
          var message = e.ValidationResult.Message;
          if (!IsDisposed)
          {
            Invoke(new Action(() => { ShowWarningMessage(message); return; }));
          }
          return;
        }
        // No connection produces no message; only the finally block's UI reset runs.
        if (e.ValidationResult.Result == DataSourceValidationResult.NoConnection)
        {
          return;
        }
        if (e.ValidationResult.Result == DataSourceValidationResult.Invalid)
        {
          var message = e.ValidationResult.Message;
          if (!IsDisposed)
          {
            Invoke(new Action(() => { ShowWarningMessage(message); return; }));
          }
          // Example: Invalid result after the user pressed OK in the credentials dialog gives
          // stayInvalid false, so Validate runs again.
          stayInvalid = _dialogResult == DialogResult.OK ? false : true;

          return;
        }
      }
      finally
      {
        // Re-validation and the UI reset are skipped once the page is disposed, because Invoke
        // needs a live control.
        if (!stayInvalid && !IsDisposed)
        {
          Invoke(new Action(Validate));
        }
        if (!IsDisposed)
        {
          Invoke(new Action(() =>
          {
            _connectionStringToolbar?.ShowWaitImage(false);
            _connectionStringToolbar?.EnabledValidateButton();
            stateControl.SetAcceptButtonState(true);
            SetCursor(Cursors.Default);
          }));
        }
      }
    }

    private void ShowWarningMessage(string message)
    {
      // The wait image is hidden before the modal message so it does not keep spinning behind the
      // dialog.
      _connectionStringToolbar?.ShowWaitImage(false);
      
      // No message is shown once the text box has been disposed.
      if (!_textBoxConnectionString.IsDisposed)
      {
        MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
      }
    }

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

        if (_connectionBuilder != null)
        {
          _connectionBuilder.ConnectionPropertyChanged -= OnConnectionBuilderPropertyChanged;
          // The page disposes the builder passed to its constructor, so the caller must not reuse
          // it afterwards.
          _connectionBuilder.Dispose();
        }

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

        // Detaches any pending validation handler, so a result arriving after disposal does not
        // reach this page.
        DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Uses the page's own mouse events and GetChildAtPoint to find the text box; the tooltip
    /// appears only while the box is disabled (string over 65536 characters) and once until the
    /// mouse leaves.
    /// </summary>
    private void OnDataSourceConnectionStringPageMouseMove(object sender, MouseEventArgs e)
    {
      if (_textBoxConnectionString != null)
      {
        if (GetChildAtPoint(e.Location) == _textBoxConnectionString)
        {
          if (!_textBoxConnectionString.Enabled)
          {
            if (!_tooltipIsShown)
            {
              _toolTip.Show(DataSourceSmartPanel.ConnectionString_EditDisabledMessage, _textBoxConnectionString, 50, 100);
              _tooltipIsShown = true;
            }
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
    /// Writes the expression to the data source inside a ComponentUpdate, which ends when the using
    /// block exits, also on the early return. Non-constant expressions leave IntegratedSecurity
    /// unchanged.
    /// </summary>
    private void UpdateReportConnectionString(ExpressionInfo connectionString)
    {
      using (new ComponentUpdate(Report, DataSourcesDescriptor))
      {
        DataSource.ConnectionProperties.ConnectString = connectionString;
        if (!connectionString.IsConstant)
        {
          return;
        }

        var builder = _connectionBuilder as IAdvancedConnectionBuilder;
        // Builders that are not advanced count as "False". Example: "sspi" or "TRUE" sets
        // IntegratedSecurity true; "yes" sets it false.
        string value = builder != null ? builder["Integrated Security"] : "False";
        if (String.Compare(value, "True", true, CultureInfo.InvariantCulture) == 0
            || String.Compare(value, "SSPI", true, CultureInfo.InvariantCulture) == 0)
        {
          DataSource.ConnectionProperties.IntegratedSecurity = true;
        }
        else
        {
          DataSource.ConnectionProperties.IntegratedSecurity = false;
        }
      }
    }

    private void BuildExpression()
    {
      IDesignerHost designerHost = ServiceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost;
      // Without a designer host or UI service the button silently does nothing.
      if (designerHost == null)
      {
        return;
      }

      System.Windows.Forms.Design.IUIService uiService = ServiceProvider.GetService(typeof(System.Windows.Forms.Design.IUIService)) as System.Windows.Forms.Design.IUIService;
      if (uiService == null)
      {
        return;
      }

      ExpressionForm expressionForm = new ExpressionForm(designerHost);
      if (_textBoxConnectionString != null)
      {
        expressionForm.Expression = _textBoxConnectionString.Text;
      }
      else
      {
        expressionForm.Expression = (string)_connectStringEditor.ValueAsExpression;
      }

      if (uiService.ShowDialog(expressionForm) == DialogResult.OK)
      {
        StringExpressionInfoConverter valueConverter = new StringExpressionInfoConverter();
        // The converter turns the dialog's expression into its string form; the text box gets that
        // string, and the report gets it parsed as a String-typed expression.
        string connectionString = valueConverter.ConvertToString(expressionForm.Expression);
        if (_textBoxConnectionString != null)
        {
          _textBoxConnectionString.Text = connectionString;
        }
        else
        {
          _connectStringEditor.ValueAsExpression = (ExpressionInfo)expressionForm.Expression;
        }
        UpdateReportConnectionString(ExpressionInfo.Parse(connectionString, ExpressionResultType.String));
      }
    }

    private void PromptCredentials(GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
    {
      // Only data sources with a Prompt are asked. Cached credentials are cleared first, so
      // cancelling leaves none and Validate falls back to empty user name and password.
      if (!String.IsNullOrEmpty(dataSource.ConnectionProperties.Prompt))
      {
        _credentialsCacheService.ClearCredentials(dataSource);
        using (CredentialsDialog credentialsDialog = new CredentialsDialog(dataSource.Name, dataSource.ConnectionProperties.Prompt))
        {
          DialogResult dialogResult = credentialsDialog.ShowDialog();
          _dialogResult = dialogResult;
          if (dialogResult == DialogResult.OK)
          {
            Credentials dsCredentials = new Credentials(credentialsDialog.UserName, credentialsDialog.Password);
            _credentialsCacheService.SetCredentials(dataSource, dsCredentials);
          }
        }
      }
    }

    private void Validate()
    {
      if (_connectionStringIsValid)
      {
        SetCursor(Cursors.AppStarting);

        PromptCredentials(this.DataSource);
        Credentials? credentials = _credentialsCacheService.GetCredentials(this.DataSource);
        if (credentials == null)
        {
          credentials = new Credentials(string.Empty, string.Empty);
        }

        // The flag is cleared and the handler attached before the async call starts, so edits
        // typed after this point are detected and a completion raised early is not missed.
        _connectionChangesSinceValidationStarted = false;
        DataSchemaProvider.ValidateDataSourceCompleted += OnDataSourceValidationCompleted;
        // A clone from GetDataSourceClone is validated, not the live data source.
        DataSchemaProvider.ValidateDataSourceAsync(GetDataSourceClone(), credentials.Value, this);
      }
    }

    private void SetCursor(Cursor cursor)
    {
      // Sets the cursor on the grandparent container when there is one, and always on the editing
      // control.
      if (this.Parent != null && this.Parent.Parent != null)
      {
        SetCursorSafely(this.Parent.Parent, cursor);
      }
      SetCursorSafely(_textBoxConnectionString ?? _connectStringEditor.TopControl, cursor);
    }

    private delegate void SetCursorDelegate(Control control, Cursor cursor);

    private static void SetCursorSafely(Control control, Cursor cursor)
    {
      // When called off the UI thread, re-enters itself through Invoke on the control's thread,
      // where the cursor is then set.
      if (control.InvokeRequired)
      {
        SetCursorDelegate delegateSetCursor = SetCursorSafely;
        control.Invoke(delegateSetCursor, control, cursor);
      }
      else
      {
        control.Cursor = cursor;
      }
    }

    private static Type GetConnectStringCustomEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource)
    {
      var dataProviderManager = SmartPanelDataProviderManager.Create(serviceProvider);
      foreach (DataProviderInfo dataProvider in dataProviderManager.AvailableDataProviders)
      {
        // Matches DataProvider against each InvariantName ignoring case and returns the first
        // match's editor type, which may itself be null; no match also gives null, which selects
        // the text box.
        if (String.Compare(dataSource.ConnectionProperties.DataProvider, dataProvider.InvariantName, true) == 0)
        {
          return dataProvider.ConnectStringEditorType;
        }
      }
      return null;
    }

    public override Guid UserContext
    {
      get
      {
        return SmartPanelContexts.ReportDataSourceSPGeneralConnectionStringContext;
      }
    }

    /// <summary>
    /// The wait image follows schema updates; in editor mode there is no toolbar to update.
    /// </summary>
    protected override void SchemaUpdateStarted()
    {
      base.SchemaUpdateStarted();
      if (_connectionStringToolbar != null)
      {
        _connectionStringToolbar.ShowWaitImage(true);
      }
    }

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
