/*
 * Edits a data source's connection string in one of two modes. If the data provider registers a
 * custom connect-string editor type, a TypedValueEditor is bound to the ConnectString property.
 * Otherwise a multiline text box and a ConnectionStringToolbar are used, and text changes are
 * synced both ways with the view model. Validation prompts for credentials and starts asynchronous
 * validation through DataSchemaProvider; the completion handler marshals its UI work back with
 * Invoke. A flag makes results that arrive after further edits be ignored.
 */
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	using Action = System.Action;
	using System;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using Controls;
	using Design.Controls;
	using Design.Win.Internal;
	using Design.Resources;
	using Designers;
	using Enterprise.Data.Expressions;
	using PageReportModel;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;
	using GrapeCity.Viewer.Common.Model;
	using ReportViewerWinForms.UI;
	using ReportViewerWinForms.UI.Controls;
	using Tools;

	internal sealed class DataSourceConnectionStringPage : DataSourcePageBase
	{
		/// <summary>
		/// Set whenever the text box text changes or a new view-model value is written into it;
		/// this class never resets it.
		/// </summary>
		public bool ConnectionStringIsChanged;
		private ConnectionStringToolbar _connectionStringToolbar;
		private TextBoxEx _textBoxConnectionString;
		private const string ConnectStringPropertyName = "ConnectString";
		private Services.UI.DesignerActionUI.Controls.TypedValueEditor _connectStringEditor;
		private readonly IConnectionViewModel _viewModel;
		/// <summary>
		/// Set to false when SaveConnectionString throws, and Validate does nothing until a later
		/// save succeeds.
		/// </summary>
		private bool _connectionStringIsValid = true;
		/// <summary>
		/// Every text edit sets this and Validate clears it; if it is true when validation
		/// finishes, that result is out of date and is dropped.
		/// </summary>
		private bool _connectionChangesSinceValidationStarted;
		private readonly CredentialsCache2 _credentialsCacheService;
		/// <summary>
		/// Holds the result of the last credentials dialog. After an Invalid validation result,
		/// Validate runs again only if that result was OK, which prompts for credentials once more.
		/// </summary>
		private DialogResult _dialogResult;
		private ToolTip _toolTip;
		/// <summary>
		/// Stops the tooltip from being shown again on every mouse move until the mouse leaves the
		/// page.
		/// </summary>
		private bool _tooltipIsShown;
		private string _designerTitle;
		private ResourceLocator _resourceLocator;
		private readonly IDisposable _listener;

		/// <summary>
		/// A longer string is shown cut short and read-only. For example, a 5000-character string
		/// shows its first 4096 characters, and OnConnectionStringValidated never saves that
		/// cut-short text back.
		/// </summary>
		internal const int MaxConnectionStringLength = 4096;
		/// <summary>
		/// True while OnConnectionStringTextChanged writes to the view model, so
		/// UpdateConnectionString does not write the same value back into the text box.
		/// </summary>
		private bool suppressTextChangedEvent = false;

		public DataSourceConnectionStringPage(IServiceProvider serviceProvider, IConnectionViewModel connectionViewModel)
			: base(serviceProvider, connectionViewModel?.DataSource, nameof(Design.Resources.DataSourceSmartPanel.ConnectionString_Panel))
		{
			_viewModel = connectionViewModel ?? throw new ArgumentNullException(nameof(connectionViewModel));
			_listener = _viewModel.Listen(x=> x.ConnectionString, f =>
			{
				UpdateConnectionString();
			});
			_viewModel.Listen(x => x.ValidateButtonEnabled, f =>
			{
				// This callback can fire in custom-editor mode, where no toolbar exists.
				if (_connectionStringToolbar == null)
					return;
				UpdateValidationButtonState();
			});

			// The message-box title uses the assembly's major and minor version numbers; version
			// 17.2, for example, passes 17 and 2 to the format string.
			var reportViewerVersion =
				typeof(DataSourceConnectionStringPage).Assembly.GetName().Version;
			_designerTitle =
				string.Format(Resources.AdvancedResources.DesignerFormTitle, reportViewerVersion.Major,
					reportViewerVersion.Minor);

			var designer = serviceProvider.GetService(typeof(Design.ArDesigner.IARDesignerService)) as Designer;
			_credentialsCacheService = designer.GetCredentialsCacheService();

			// A null result selects text-box mode; a type selects custom-editor mode.
			var customConnectStringEditor = GetConnectStringCustomEditor(serviceProvider, connectionViewModel.DataSource);

			InitializeComponents(customConnectStringEditor);
			_toolTip = new ToolTip();
			MouseMove += OnDataSourceConnectionStringPageMouseMove;
			MouseLeave += OnDataSourceConnectionStringPageMouseLeave;
			_resourceLocator = serviceProvider.GetService<ResourceLocator>();
			// The initial validate-button state is applied only in text-box mode, because only
			// that mode has a toolbar.
			if (_connectionStringToolbar != null)
				UpdateValidationButtonState();
		}

		private void UpdateValidationButtonState()
		{
			if (_viewModel.ValidateButtonEnabled)
				_connectionStringToolbar.EnabledValidateButton();
			else
				_connectionStringToolbar.DisableValidateButton();
		}

		private void InitializeComponents(Type connectStringCustomEditor)
		{
			if (connectStringCustomEditor == null)
			{
				_textBoxConnectionString = new TextBoxEx(ServiceProvider, null);
				_textBoxConnectionString.MaxLength = MaxConnectionStringLength;
				_textBoxConnectionString.AccessibleName = "ConnectionStringTextBox";
			}
			else
			{
				// Binds the editor to the ConnectString property of the data source's
				// ConnectionProperties and registers the report for update notifications.
				var connectStringProperty = Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(DataSource.ConnectionProperties, ConnectStringPropertyName,
					connectStringCustomEditor);
				connectStringProperty.AddComponentUpdateNotification(Report, DataSourcesDescriptor);
				_connectStringEditor = new Services.UI.DesignerActionUI.Controls.TypedValueEditor(ServiceProvider,
					Services.UI.DesignerActionUI.Controls.LayoutStyle.LabelAbove,
					CommonResources.LabelConnectionString,
					connectStringProperty);
			}

			if (connectStringCustomEditor == null)
			{
				_connectionStringToolbar = new ConnectionStringToolbar(ServiceProvider);
				// The edit button appears only for wizard-capable view models that ask for it.
				if (_viewModel is IConnectionWithWizardViewModel cw && cw.EditButtonVisible)
				{
					_connectionStringToolbar.ShowEditButton();
				}

				_connectionStringToolbar.Dock = DockStyle.Top;
				_connectionStringToolbar.ItemCommand += OnConnectionToolbarClick;
				_textBoxConnectionString.Dock = DockStyle.Fill;
				_textBoxConnectionString.Multiline = true;
				_textBoxConnectionString.ScrollBars = ScrollBars.Both;
				var connectionString = _viewModel.ConnectionString;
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
				_textBoxConnectionString.Validated += OnConnectionStringValidated;
				_textBoxConnectionString.TextChanged += OnConnectionStringTextChanged;
			}

			// The text box is brought to the front so that docking places the toolbar at the top
			// first and the text box then fills the space that is left.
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
			if (_textBoxConnectionString != null)
				_textBoxConnectionString.BringToFront();
		}

		/// <summary>
		/// The toolbar raises one command event, so the clicked item is told apart by identity.
		/// </summary>
		private void OnConnectionToolbarClick(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
			if (_connectionStringToolbar == null)
				return;
			if (_connectionStringToolbar.IsBuildExpressionItem(e.Item))
				BuildExpression();
			else if (_connectionStringToolbar.IsValidateItem(e.Item))
				Validate();
			else if (_connectionStringToolbar.IsEditItem(e.Item))
			{
				if (_viewModel is IConnectionWithWizardViewModel cw)
					cw.RunWizard(_resourceLocator);
			}
		}

		private void UpdateConnectionString()
		{
			if (suppressTextChangedEvent || _viewModel.ConnectionString == null)
				return;
			// TextChanged is detached so that setting Text here does not echo back into the view
			// model or count as a user edit since validation started.
			if (_textBoxConnectionString != null)
				_textBoxConnectionString.TextChanged -= OnConnectionStringTextChanged;
			var connectionString = _viewModel.ConnectionString;
			if (_textBoxConnectionString != null)
			{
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
				ConnectionStringIsChanged = true;
			}
			else
			{
				// In custom-editor mode the value goes straight to the editor.
				_connectStringEditor.ValueAsExpression = connectionString;
			}
			if (_textBoxConnectionString != null)
				_textBoxConnectionString.TextChanged += OnConnectionStringTextChanged;
		}

		/// <summary>
		/// Runs when focus leaves the text box. Disabled or read-only (cut-short) text is never
		/// saved. A failed save shows the exception message and blocks validation.
		/// </summary>
		private void OnConnectionStringValidated(object sender, EventArgs e)
		{
			if (_textBoxConnectionString == null || !_textBoxConnectionString.Enabled || _textBoxConnectionString.ReadOnly)
				return;

			try
			{
				_viewModel.SaveConnectionString(_textBoxConnectionString.Text);
				_connectionStringIsValid = true;
			}
			catch (Exception ex)
			{
				_connectionStringIsValid = false;
				MessageBox.Show(
					this,
					ex.Message,
					"ActiveReports Report Designer",
					MessageBoxButtons.OK,
					MessageBoxIcon.Warning);
			}
		}

		private void OnConnectionStringTextChanged(object sender, EventArgs e)
		{
			// The flag brackets the view-model write so its ConnectionString listener skips the
			// round trip.
			suppressTextChangedEvent = true;
			_viewModel.ConnectionString = _textBoxConnectionString.Text;
			suppressTextChangedEvent = false;
			_connectionChangesSinceValidationStarted = true;
			ConnectionStringIsChanged = true;
		}

		/// <summary>
		/// Runs when an asynchronous validation finishes and unsubscribes first so it handles only
		/// that run. NotSupported and Invalid results show a warning; NoConnection is silent. The
		/// finally block re-enables the toolbar and the accept button and resets the cursor on
		/// every path, including the early return for stale results.
		/// </summary>
		private void OnDataSourceValidationCompleted(object sender, ValidateDataSourceEventArgs e)
		{
			Services.UI.DesignerActionUI.IDesignerActionStateControl stateControl =
				ServiceProvider.GetService(typeof(Services.UI.DesignerActionUI.IDesignerActionStateControl)) as
					Services.UI.DesignerActionUI.IDesignerActionStateControl;
			bool shouldBeValidated = false;
			try
			{
				DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
				if (_connectionChangesSinceValidationStarted)
				{
					return;
				}

				// Invoke moves the UI updates onto the page's thread, because the completion event
				// may arrive on another thread.
				Invoke(new Action(() =>
				{
					stateControl.SetAcceptButtonState(false);
					_connectionStringToolbar?.DisableValidateButton();
					_connectionStringToolbar?.ShowWaitImage(true);
				}));
				DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;

				if (e.ValidationResult.Result == Services.Infrastructure.ReportData.DataSourceValidationResult.NotSupported)
				{
					var message = e.ValidationResult.Message;
					// The page may have been closed while validation was running, and Invoke on a
					// disposed control must be avoided.
					if (!IsDisposed)
					{
						Invoke(new Action(() =>
						{
							ShowWarningMessage(message);
						}));
					}
				}
				else if (e.ValidationResult.Result == Services.Infrastructure.ReportData.DataSourceValidationResult.NoConnection)
				{
					return;
				}
				else if (e.ValidationResult.Result == Services.Infrastructure.ReportData.DataSourceValidationResult.Invalid)
				{
					var message = e.ValidationResult.Message;
					if (!IsDisposed)
					{
						Invoke(new Action(() =>
						{
							ShowWarningMessage(message);
						}));
					}
					shouldBeValidated = (_dialogResult == DialogResult.OK);
				}
			}
			finally
			{
				// Validate runs again before the UI is restored, so a new credentials prompt can
				// appear right after an Invalid result.
				if (shouldBeValidated)
					Validate();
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
			// The wait image is hidden before the modal warning so it does not keep animating
			// behind the dialog.
			if (_connectionStringToolbar != null)
				_connectionStringToolbar.ShowWaitImage(false);
			if (!_textBoxConnectionString.IsDisposed)
			{
				MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribes from every event before the controls are torn down, including a
				// pending validation completion.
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
					// Text is cleared only after TextChanged is detached, so the view model keeps
					// its value.
					_textBoxConnectionString.Text = null;
				}

				DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
			}
			base.Dispose(disposing);
		}

		private void OnDataSourceConnectionStringPageMouseMove(object sender, MouseEventArgs e)
		{
			if (_textBoxConnectionString == null)
			{
				return;
			}
			// The tooltip explaining why editing is disabled appears only over a text box that is
			// disabled or read-only.
			if (GetChildAtPoint(e.Location) == _textBoxConnectionString)
			{
				if (!_textBoxConnectionString.Enabled || _textBoxConnectionString.ReadOnly)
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
				return;
			_toolTip.Hide(_textBoxConnectionString);
			_tooltipIsShown = false;
		}

		/// <summary>
		/// Does nothing if the designer host or UI service is missing. In text-box mode the
		/// converted expression text is written to the box, which goes through TextChanged, and the
		/// parsed expression is then set on the view model. In custom-editor mode the form's
		/// expression is written to the editor directly.
		/// </summary>
		private void BuildExpression()
		{
			if (!(ServiceProvider.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost))
			{
				return;
			}

			IUIService uiService = ServiceProvider.GetService(typeof(IUIService)) as IUIService;
			if (uiService == null)
			{
				return;
			}

			ExpressionForm expressionForm = new ExpressionForm(designerHost);
			if (_textBoxConnectionString != null)
				expressionForm.Expression = _textBoxConnectionString.Text;
			else
				expressionForm.Expression = (string)_connectStringEditor.ValueAsExpression;
			if (uiService.ShowDialog(expressionForm) == DialogResult.OK)
			{
				var stringExpressionInfoConverter = new StringExpressionInfoConverter();
				var expressionText = stringExpressionInfoConverter.ConvertToString(expressionForm.Expression);
				if (_textBoxConnectionString != null)
					_textBoxConnectionString.Text = expressionText;
				else
					_connectStringEditor.ValueAsExpression = expressionForm.Expression;
				_viewModel.ConnectionString = ExpressionInfo.Parse(expressionText, ExpressionResultType.String);
			}
		}

		/// <summary>
		/// Prompts only when the data source defines a prompt text. The cache is cleared first, so
		/// cancelling leaves no credentials; _dialogResult changes only when the dialog is shown.
		/// </summary>
		private void PromptCredentials(DataSource ds)
		{
			if (!string.IsNullOrEmpty(ds.ConnectionProperties.Prompt))
			{
				_credentialsCacheService.ClearCredentials(ds);
				using (var dialog =
					new Services.UI.CredentialsDialog(ds.Name, ds.ConnectionProperties.Prompt))
				{
					var result = dialog.ShowDialog();
					_dialogResult = result;
					if (result == DialogResult.OK)
					{
						var c = new Credentials2(dialog.UserName, dialog.Password);
						_credentialsCacheService.SetCredentials(ds, c);
					}
				}
			}
		}

		/// <summary>
		/// Falls back to empty credentials when none are cached and validates a clone of the data
		/// source. The stale-edit flag is cleared just before subscribing.
		/// </summary>
		private void Validate()
		{
			if (_connectionStringIsValid)
			{
				SetCursor(Cursors.AppStarting);
				var prompt = DataSource.ConnectionProperties.Prompt;
				PromptCredentials(DataSource);
				var cred = _credentialsCacheService.GetCredentials(DataSource);
				if (cred == null)
					cred = new Credentials2(string.Empty, string.Empty);

				_connectionChangesSinceValidationStarted = false;
				DataSchemaProvider.ValidateDataSourceCompleted += OnDataSourceValidationCompleted;
				DataSchemaProvider.ValidateDataSourceAsync(GetDataSourceClone(), cred.Value, this, true);
			}
		}

		/// <summary>
		/// Sets the cursor on the page's grandparent, when there is one, and on the active editing
		/// control.
		/// </summary>
		private void SetCursor(Cursor cursor)
		{
			if (Parent != null && Parent.Parent != null)
			{
				SetCursorSafely(Parent.Parent, cursor);
			}
			SetCursorSafely(_textBoxConnectionString ?? _connectStringEditor.TopControl, cursor);
		}

		private delegate void SetCursorDelegate(Control control, Cursor cursor);

		/// <summary>
		/// When called from another thread it re-invokes itself on the control's UI thread and then
		/// sets the cursor there.
		/// </summary>
		private static void SetCursorSafely(Control control, Cursor cursor)
		{
			if (control.InvokeRequired)
			{
				SetCursorDelegate del = SetCursorSafely;
				control.Invoke(del, control, cursor);
			}
			else
			{
				control.Cursor = cursor;
			}
		}

		/// <summary>
		/// Compares invariant names without regard to case and returns the editor type of the first
		/// matching provider, or null when none matches.
		/// </summary>
		private static Type GetConnectStringCustomEditor(IServiceProvider serviceProvider, DataSource dataSource)
		{
			DataProviderManager dataProviderManager = SmartPanelDataProviderManager.Create(serviceProvider);
			foreach (Configuration.DataProviderInfo providerInfo in dataProviderManager.AvailableDataProviders)
			{
				if (string.Compare(dataSource.ConnectionProperties.DataProvider, providerInfo.InvariantName, true) == 0)
				{
					return providerInfo.ConnectStringEditorType;
				}
			}
			return null;
		}

		public override Guid UserContext => ChartUserContexts.ReportDataSourceSPGeneralConnectionStringContext;

		/// <summary>
		/// Update UI state according to ViewModel data state
		/// </summary>
		protected override void SchemaUpdateStarted()
		{
			// Only text-box mode has a wait image to show.
			base.SchemaUpdateStarted();
			if(_connectionStringToolbar != null)
				_connectionStringToolbar.ShowWaitImage(true);
		}

		/// <summary>
		/// Update UI state according to ViewModel data state
		/// </summary>
		protected override void SchemaUpdateStopped()
		{
			base.SchemaUpdateStopped();
			if (_connectionStringToolbar != null) 
				_connectionStringToolbar.ShowWaitImage(false);
		}
	}
}
