/*
 * Keeps a connection builder, an on-page connection-string editor and the report's DataSource
 * connection properties in step. Builder changes, the CSV/JSON wizards and the expression dialog
 * all push a new string through UpdateConnectionString or UpdateReportConnectionString into the
 * report. Text typed into the box flows back into the builder on Validated. Validate prompts for
 * credentials, subscribes to DataSchemaProvider.ValidateDataSourceCompleted and starts an
 * asynchronous check. The completion handler unsubscribes, drops the result if the text changed
 * since the check started, and uses Invoke for UI work. The code treats a null text box as meaning
 * the custom editor is in use instead.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Core;
using GrapeCity.ActiveReports.Design.DdrDesigner.Core.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.UIContext;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class DataSourceConnectionStringPage : DataSourcePageBase
	{
		public DataSourceConnectionStringPage(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, IConnectionBuilder connectionBuilder)
			: base(serviceProvider, dataSource, "ConnectionString_Panel")
		{
			// Starts true so Validate can run before the user has typed anything; only a failed
			// Validated edit sets it false.
			_connectionStringIsValid = true;
			if (connectionBuilder is null)
			{
				throw new ArgumentNullException(nameof(connectionBuilder));
			}
			_connectionBuilder = connectionBuilder;
			// Dispose removes this handler, so the builder does not keep calling into a disposed
			// page.
			_connectionBuilder.ConnectionPropertyChanged += OnConnectionBuilderPropertyChanged;
			Version version = typeof(DataSourceConnectionStringPage).Assembly.GetName().Version;
			_designerTitle = string.Format(AdvancedResources.DesignerFormTitle, version.Major, version.Minor);
			_credentialsCacheService = serviceProvider.GetService(typeof(CredentialsCacheService)) as CredentialsCacheService;
			// Null when no registered provider matches the data source's provider name.
			Type connectStringCustomEditor = GetConnectStringCustomEditor(serviceProvider, dataSource);
			InitializeComponents(connectStringCustomEditor);
			_toolTip = new ToolTip();
			MouseMove += OnDataSourceConnectionStringPageMouseMove;
			MouseLeave += OnDataSourceConnectionStringPageMouseLeave;
			_resourceLocator = serviceProvider.GetService<ResourceLocator>();
		}

		private void OnConnectionToolbarClick(ToolbarEx sender, ToolbarEx.ItemCommandArgs e)
		{
			if (_connectionStringToolbar is null)
			{
				return;
			}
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
				// Only the CSV and JSON builders offer a wizard; after it runs,
				// UpdateConnectionString pulls the builder's new string into the page and the
				// report.
				if (_connectionBuilder is CsvConnectionBuilder)
				{
					CsvConnectionBuilder csvBuilder = (CsvConnectionBuilder)_connectionBuilder;
					Action? startAction = csvBuilder.GetWizardAction();
					if (startAction is not null)
					{
						startAction();
						UpdateConnectionString();
					}
				}
				else if (_connectionBuilder is XmlAndJsonDataProvider.JsonConnectionBuilder)
				{
					XmlAndJsonDataProvider.JsonConnectionBuilder jsonBuilder = (XmlAndJsonDataProvider.JsonConnectionBuilder)_connectionBuilder;
					Action? startAction = jsonBuilder.GetWizardAction(_resourceLocator);
					if (startAction is not null)
					{
						startAction();
						UpdateConnectionString();
					}
				}
			}
		}

		private void OnConnectionBuilderPropertyChanged(object? sender, EventArgs e)
		{
			UpdateConnectionString();
		}

		private void UpdateConnectionString()
		{
			// When the builder keeps the password and one has been entered, SetPassword is called
			// before ConnectionString is read below.
			if (_connectionBuilder is IAdvancedConnectionBuilder builder && builder.SavePassword)
			{
				if (builder.GetPassword() != string.Empty)
				{
					builder.SetPassword();
				}
			}
			ExpressionInfo ci = _connectionBuilder.ConnectionString;
			if (_textBoxConnectionString != null)
			{
				// An over-long string is shown cut to MaxConnectionStringLength characters and the
				// box is disabled, so the Validated handler cannot write the cut text back into
				// the builder.
				if (ci.ToString().Length > MaxConnectionStringLength)
				{
					_textBoxConnectionString.Enabled = false;
					_textBoxConnectionString.Text = ci.ToString().Substring(0, MaxConnectionStringLength);
				}
				else
				{
					_textBoxConnectionString.Enabled = true;
					_textBoxConnectionString.Text = (string)ci;
				}
			}
			else
			{
				_connectStringEditor!.ValueAsExpression = ci;
			}
			// The report is updated with the full builder string, not the possibly shortened text.
			UpdateReportConnectionString(ci);
		}

		private void OnConnectionStringValidated(object? sender, EventArgs e)
		{
			// A disabled box holds shortened text, so nothing is parsed from it.
			if (_textBoxConnectionString == null || !_textBoxConnectionString.Enabled)
			{
				return;
			}
			try
			{
				_connectionBuilder.SetConnectionString(ExpressionInfo.FromString(_textBoxConnectionString.Text));
				UpdateReportConnectionString(_connectionBuilder.ConnectionString);
				_connectionStringIsValid = true;
			}
			catch (Exception ex)
			{
				// While this stays false, Validate does nothing until a later edit parses
				// successfully.
				_connectionStringIsValid = false;
				MessageBox.Show(this, ex.Message, "ActiveReports Report Designer", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		private void OnConnectionStringTextChanged(object? sender, EventArgs e)
		{
			// Tells a validation already running that its result is out of date, so
			// OnDataSourceValidationCompleted discards it.
			_connectionChangesSinceValidationStarted = true;
			if (_connectionStringToolbar != null)
			{
				if (_connectionBuilder is not ExpressionConnectionBuilder)
				{
					_connectionStringToolbar!.EnabledValidateButton();
				}
			}
			ConnectionStringIsChanged = true;
		}

		/// <summary>
		/// Invoke marshals UI work onto the page's thread. Every early return still runs the
		/// finally block, which hides the wait image, re-enables the Validate and Accept buttons
		/// and resets the cursor.
		/// </summary>
		private void OnDataSourceValidationCompleted(object? sender, DataSourceValidationCompletedEventArgs e)
		{
			DesignerActionUI.IDesignerActionStateControl? stateControl = ServiceProvider.GetService(typeof(DesignerActionUI.IDesignerActionStateControl)) as DesignerActionUI.IDesignerActionStateControl;
			bool validate = false;
			try
			{
				DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
				// The connection text changed after Validate started, so this result no longer
				// describes it.
				if (_connectionChangesSinceValidationStarted)
				{
					return;
				}

				Invoke(() =>
				{
					stateControl!.SetAcceptButtonState(false);
					_connectionStringToolbar?.DisableValidateButton();
					_connectionStringToolbar?.ShowWaitImage(true);
				});
				DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;

				if (e.ValidationResult.Result == DataSourceValidationResult.NotSupported)
				{
					string message = e.ValidationResult.Message!;
					if (!IsDisposed)
					{
						Invoke(() => ShowWarningMessage(message));
					}
					return;
				}

				if (e.ValidationResult.Result == DataSourceValidationResult.NoConnection)
				{
					return;
				}

				if (e.ValidationResult.Result == DataSourceValidationResult.Invalid)
				{
					string message = e.ValidationResult.Message!;
					if (!IsDisposed)
					{
						Invoke(() => ShowWarningMessage(message));
					}
					// An Invalid result triggers another Validate only if the last credentials
					// dialog closed with OK, which prompts for credentials again.
					validate = _dialogResult == DialogResult.OK;
				}
			}
			finally
			{
				if (validate)
				{
					Validate();
				}
				if (!IsDisposed)
				{
					Invoke(() =>
					   {
						   _connectionStringToolbar?.ShowWaitImage(false);
						   _connectionStringToolbar?.EnabledValidateButton();
						   stateControl!.SetAcceptButtonState(true);
						   SetCursor(Cursors.Default);
					   });
				}
			}
		}

		private void ShowWarningMessage(string message)
		{
			_connectionStringToolbar?.ShowWaitImage(false);
			if (_textBoxConnectionString is null || !_textBoxConnectionString.IsDisposed)
			{
				MessageBox.Show(this, message, _designerTitle, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Every handler attached to the toolbar, builder, text box and schema provider is
				// detached, so none of them calls into the page after disposal.
				MouseMove -= OnDataSourceConnectionStringPageMouseMove;
				MouseLeave -= OnDataSourceConnectionStringPageMouseLeave;
				SetCursor(Cursors.Default);
				if (_connectionStringToolbar is not null)
				{
					_connectionStringToolbar.ItemCommand -= OnConnectionToolbarClick;
					_connectionStringToolbar.Dispose();
					_connectionStringToolbar = null;
				}
				if (_connectionBuilder != null)
				{
					_connectionBuilder.ConnectionPropertyChanged -= OnConnectionBuilderPropertyChanged;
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
				DataSchemaProvider.ValidateDataSourceCompleted -= OnDataSourceValidationCompleted;
			}
			base.Dispose(disposing);
		}

		private void OnDataSourceConnectionStringPageMouseMove(object? sender, MouseEventArgs e)
		{
			if (_textBoxConnectionString != null)
			{
				// A disabled child raises no mouse events of its own, so the page finds it by
				// hit-testing to show the tooltip over the disabled box.
				Control control = GetChildAtPoint(e.Location);
				if (control == _textBoxConnectionString)
				{
					if (!_textBoxConnectionString.Enabled)
					{
						// The flag keeps the tooltip from being shown again on every mouse move;
						// MouseLeave clears it.
						if (!_tooltipIsShown)
						{
							_toolTip.Show(DataSourceSmartPanel.ConnectionString_EditDisabledMessage, _textBoxConnectionString, 50, 100);
							_tooltipIsShown = true;
						}
					}
				}
			}
		}

		private void OnDataSourceConnectionStringPageMouseLeave(object? sender, EventArgs e)
		{
			if (_textBoxConnectionString is null)
			{
				return;
			}
			_toolTip.Hide(_textBoxConnectionString);
			_tooltipIsShown = false;
		}

		private void UpdateReportConnectionString(ExpressionInfo connectionString)
		{
			using (new ComponentUpdate(Report!, DataSourcesDescriptor))
			{
				// ConnectString is always stored, but IntegratedSecurity is only recomputed for
				// constant strings, because an expression cannot be inspected here.
				DataSource.ConnectionProperties.ConnectString = connectionString;
				if (!connectionString.IsConstant)
				{
					return;
				}

				// Builders without keyed properties count as "False". The comparison ignores case,
				// so "sspi" or "TRUE" sets IntegratedSecurity to true.
				string integratedSecurity = _connectionBuilder is IAdvancedConnectionBuilder advancedConnectionBuilder ? advancedConnectionBuilder["Integrated Security"] : "False";
				if ((string.Compare(integratedSecurity, "True", true, CultureInfo.InvariantCulture) == 0) || (string.Compare(integratedSecurity, "SSPI", true, CultureInfo.InvariantCulture) == 0))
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
			var designSurface = (IDesignerHost?)ServiceProvider.GetService(typeof(IDesignerHost));
			if (designSurface is null)
			{
				return;
			}

			var service = (IUIService?)ServiceProvider.GetService(typeof(IUIService));
			if (service is null)
			{
				return;
			}

			var form = new ExpressionForm(designSurface);
			if (_textBoxConnectionString != null)
			{
				form.Expression = _textBoxConnectionString.Text;
			}
			else
			{
				form.Expression = (string)_connectStringEditor.ValueAsExpression;
			}

			if (service.ShowDialog(form) == DialogResult.OK)
			{
				var converter = new StringExpressionInfoConverter();
				// The converter turns the dialog's expression into its string form for the text
				// box, and the report receives that string parsed as a constant.
				string expression = converter.ConvertToString(form.Expression)!;

				if (_textBoxConnectionString != null)
				{
					_textBoxConnectionString.Text = expression;
				}
				else
				{
					_connectStringEditor.ValueAsExpression = (ExpressionInfo)form.Expression;
				}
				UpdateReportConnectionString(ExpressionInfo.Parse(expression, ExpressionResultType.Constant));
			}
		}

		/// <summary>
		/// Runs only when the data source defines a Prompt. The cached credentials are cleared
		/// first, so the cache ends up holding only what was entered now. With an empty Prompt,
		/// _dialogResult keeps its previous value.
		/// </summary>
		private void PromptCredentials(PageReportModel.DataSource dataSource)
		{
			if (!string.IsNullOrEmpty(dataSource.ConnectionProperties.Prompt))
			{
				_credentialsCacheService!.ClearCredentials(dataSource);
				using (var credentialsDialog = new CredentialsDialog(dataSource.Name!, dataSource.ConnectionProperties.Prompt))
				{
					_dialogResult = credentialsDialog.ShowDialog();
					if (_dialogResult == DialogResult.OK)
					{
						CredentialsResult credentials = new CredentialsResult(credentialsDialog.UserName, credentialsDialog.Password);
						_credentialsCacheService.SetCredentials(dataSource, credentials);
					}
				}
			}
		}

		private void Validate()
		{
			if (_connectionStringIsValid)
			{
				SetCursor(Cursors.AppStarting);
				string prompt = DataSource.ConnectionProperties.Prompt!;
				PromptCredentials(this.DataSource);
				CredentialsResult? credentials = _credentialsCacheService!.GetCredentials(this.DataSource);
				if (!credentials.HasValue)
				{
					// Without cached credentials, validation gets an empty user name and password.
					credentials = new CredentialsResult(string.Empty, string.Empty);
				}
				// The flag is reset before subscribing, so only edits made after this point mark
				// the result as out of date.
				_connectionChangesSinceValidationStarted = false;
				DataSchemaProvider.ValidateDataSourceCompleted += OnDataSourceValidationCompleted;
				// A clone of the data source is validated.
				DataSchemaProvider.ValidateDataSourceAsync(GetDataSourceClone()!, credentials.Value, this);
			}
		}

		private void SetCursor(Cursor cursor)
		{
			if (Parent != null && Parent.Parent != null)
			{
				// The cursor is set on the grandparent container and on whichever editing control
				// is in use.
				SetCursorSafely(Parent.Parent, cursor);
			}
			Control target = _textBoxConnectionString ?? (Control)_connectStringEditor.TopControl;
			SetCursorSafely(target, cursor);
		}

		private static void SetCursorSafely(Control control, Cursor cursor)
		{
			if (control.InvokeRequired)
			{
				// Called off the UI thread, the method re-runs itself through Invoke on the
				// control's thread.
				control.Invoke(new SetCursorDelegate(SetCursorSafely), control, cursor);
				return;
			}
			control.Cursor = cursor;
		}

		private static Type? GetConnectStringCustomEditor(IServiceProvider services, PageReportModel.DataSource dataSource)
		{
			SmartPanelDataProviderManager dataProviderManager = SmartPanelDataProviderManager.Create(services);
			foreach (var item in dataProviderManager.AvailableDataProviders)
			{
				// Provider names match case-insensitively, and the first match wins.
				if (string.Compare(dataSource.ConnectionProperties.DataProvider, item.InvariantName, true) == 0)
				{
					return item.ConnectStringEditorType;
				}
			}
			return null;
		}

		public override Guid UserContext
		{
			get { return SmartPanelContexts.ReportDataSourceSPGeneralConnectionStringContext; }
		}

		protected override void SchemaUpdateStarted()
		{
			base.SchemaUpdateStarted();

			// The toolbar's wait image is shown for as long as the base class reports that a
			// schema update is running.
			_connectionStringToolbar?.ShowWaitImage(true);
		}

		protected override void SchemaUpdateStopped()
		{
			base.SchemaUpdateStopped();

			_connectionStringToolbar?.ShowWaitImage(false);
		}
	}
}
