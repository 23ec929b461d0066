/*
 * Lets the user pick how a report data source authenticates: integrated security, a user name and
 * password, a prompt text, or no credentials. When a radio button is checked, SetEnabledState
 * enables the matching inputs and UpdateLogonInfo writes the choice to the active connection
 * builder and to the data source's Prompt property. Validating a text box writes only that one
 * value. Changes raised by the connection builder come back through UpdateUi, which picks a radio
 * button from the stored values; _suppressUiUpdate keeps the page's own writes from echoing back
 * there. Layout stacks the controls vertically and caches the resulting size until the next
 * OnLayout.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// A page containing user credential controls
	/// </summary>
	internal sealed class DataSourceCredentialsPage : DataSourcePageBase, ILayoutElement
	{
		#region Member Fields
		private RadioButtonEx _radioButtonIntegratedSecurity;
		private RadioButtonEx _radioButtonUserNameAndPassword;
		private RadioButtonEx _radioButtonPrompt;
		private RadioButtonEx _radioButtonNoCredentials;
		private TextBoxEx _textBoxUserName;
		private Label _labelUserName;
		private TextBoxEx _textBoxPassword;
		private Label _labelPassword;
		private TextBoxEx _textBoxPrompt;
		private LabelEx _labelPrompt;
		private AssociatedControlGroup _promptControlGroup;
		/// <summary>
		/// Stays false until every control has been created and added, so DoLayout positions
		/// nothing before then.
		/// </summary>
		private bool _isInitialized;
		/// <summary>
		/// Set while the page itself writes to the builder or data source, so UpdateUi ignores
		/// change events those writes raise instead of reloading the controls mid-edit.
		/// </summary>
		private bool _suppressUiUpdate;
		/// <summary>
		/// Makes a second Dispose call return before touching events or calling base.Dispose again.
		/// </summary>
		private bool _disposed;
		private const string HelpTopic = "Credentials_Panel";
		private readonly DataSourceSmartPanelMode _smartPanelMode;
		/// <summary>
		/// Created lazily by SetActiveConnectionBuilder; it stays null when the manager's builder
		/// is not an ICredentialsConnectionBuilder, and the ConnectionBuilder property then tries
		/// again on each access.
		/// </summary>
		private ICredentialsConnectionBuilder _activeConnectionBuilder;
		/// <summary>
		/// Size.Empty marks the cached layout as stale; DoLayout recomputes positions only in that
		/// state.
		/// </summary>
		private Size _cachedLayoutSize = Size.Empty;
		/// <summary>
		/// Only the no-credentials button sets this to true and only the user-name-and-password
		/// button sets it to false. Because it starts true, a new page with an empty user name and
		/// password shows No credentials.
		/// </summary>
		private bool _useNoCredentials = true; // used to determine whether to use none or blank credentials radio button when user name and password or both are empty. The credential option is not stored in the report defination so this will work for the most part.
		#endregion

		#region Constructors
		/// <summary>
		/// Controls must exist before the builder events are attached, because those handlers write
		/// into the text boxes. The controls are refreshed here only for a constant connection
		/// string, the same rule OnConnectionStringChanged uses. Otherwise the defaults from
		/// InitializeComponents stay, with user name and password selected.
		/// </summary>
		public DataSourceCredentialsPage(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode)
			: base(serviceProvider, dataSource, HelpTopic)
		{
			_smartPanelMode = smartPanelMode;
			InitializeComponents();
			AttachConnectionBuilderEvents();
			// Removed again in Dispose, together with the builder's events.
			ConnectionBuilderManager.ConnectionBuilderChanged += OnConnectionBuilderChanged;
			var connectionBuilder = ConnectionBuilder as IConnectionBuilder;
			if (connectionBuilder != null && connectionBuilder.ConnectionString .IsConstant)
			{
				UpdateUi();
			}
		}

		#endregion

		/// <inheritdoc />
		protected override void Dispose(bool disposing)
		{
			if (_disposed) return;
			try
			{
				if (disposing)
				{
					// When we dispose this class make sure we dispose any event handler subscriptions. Failing
					// to do this was causing adverse effects on the GC when opening the Report Data Source dialog
					ConnectionBuilderManager.ConnectionBuilderChanged -= OnConnectionBuilderChanged;
					DetachConnectionBuilderEvents();
					_disposed = true;
				}
			}
			finally
			{
				// Runs even if removing a handler throws.
				base.Dispose(disposing);
			}
		}

		#region Member Methods
		/// <summary>
		/// Creates the controls, wires their handlers and adds them in visual order; their
		/// positions are assigned later in DoLayout.
		/// </summary>
		private void InitializeComponents()
		{
			_isInitialized = false;

			_radioButtonIntegratedSecurity = new RadioButtonEx(ServiceProvider);
			_radioButtonUserNameAndPassword = new RadioButtonEx(ServiceProvider);
			_radioButtonPrompt = new RadioButtonEx(ServiceProvider);
			_radioButtonNoCredentials = new RadioButtonEx(ServiceProvider);
			_textBoxUserName = new TextBoxEx(ServiceProvider, null);
			_labelUserName = new LabelEx(ServiceProvider, null);
			_textBoxPassword = new TextBoxEx(ServiceProvider, null);
			_labelPassword = new LabelEx(ServiceProvider, null);
			_textBoxPrompt = new TextBoxEx(ServiceProvider, null);
			_labelPrompt = new LabelEx(ServiceProvider, null);

			SuspendLayout();

			_radioButtonIntegratedSecurity.Text = Resources.SmartPanels.DataSource.UseWindowsAuthentication;
			_radioButtonIntegratedSecurity.CheckedChanged += OnRadioButtonCheckedChanged;

			_radioButtonUserNameAndPassword.Text = Resources.SmartPanels.DataSource.UseUserNameAndPassword;
			// Checked before the handler is attached, so this default selection writes nothing to
			// the builder or the data source.
			_radioButtonUserNameAndPassword.Checked = true;
			_radioButtonUserNameAndPassword.CheckedChanged += OnRadioButtonCheckedChanged;

			_labelUserName.Text = Resources.SmartPanels.DataSource.UserName;
			_labelUserName.AutoSize = true;
			_textBoxUserName.Validated += OnControlValidated;

			_labelPassword.Text = Resources.SmartPanels.DataSource.Password;
			_labelPassword.AutoSize = true;
			_textBoxPassword.Validated += OnControlValidated;
			_textBoxPassword.PasswordChar = '*';

			_radioButtonPrompt.Text = Resources.SmartPanels.DataSource.PromptForCredentials;
			_radioButtonPrompt.CheckedChanged += OnRadioButtonCheckedChanged;

			_labelPrompt.Text = Resources.SmartPanels.DataSource.CredentialsPromptLabel;
			_labelPrompt.AutoSize = true;
			// Six text lines tall; for example, a font height of 13 gives 78 pixels.
			_textBoxPrompt.Height = _textBoxPrompt.Font.Height * 6;
			_textBoxPrompt.Multiline = true;
			_textBoxPrompt.ScrollBars = ScrollBars.Both;
			// Starts disabled; SetEnabledState enables it only for the Prompt option.
			_textBoxPrompt.Enabled = false;
			_textBoxPrompt.Validated += OnControlValidated;

			_promptControlGroup = new AssociatedControlGroup(_labelPrompt, _textBoxPrompt, ServiceProvider);
			_promptControlGroup.Indentions = 1;

			_radioButtonNoCredentials.Text = Resources.SmartPanels.DataSource.NoCredentials;
			_radioButtonNoCredentials.CheckedChanged += OnRadioButtonCheckedChanged;

			Controls.Add(_radioButtonIntegratedSecurity);
			Controls.Add(_radioButtonUserNameAndPassword);
			Controls.Add(_labelUserName);
			Controls.Add(_textBoxUserName);
			Controls.Add(_labelPassword);
			Controls.Add(_textBoxPassword);
			Controls.Add(_radioButtonPrompt);
			Controls.Add(_promptControlGroup);
			Controls.Add(_radioButtonNoCredentials);
			ResumeLayout(false);
			_isInitialized = true;

		}

		/// <summary>
		/// CheckedChanged fires on both the button being unchecked and the one being checked; only
		/// the newly checked sender acts, so one selection causes one update. Programmatic checks
		/// made by UpdateUi also pass through here.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			if (sender.Equals(_radioButtonUserNameAndPassword) && _radioButtonUserNameAndPassword.Checked)
			{
				// After the user picks this option, a later refresh with an empty user name and
				// password keeps it selected instead of switching to No credentials.
				_useNoCredentials = false;
				SetEnabledState(CredentialOption.UserNameAndPassword);
				UpdateLogonInfo(CredentialOption.UserNameAndPassword);
				return;
			}

			if (sender.Equals(_radioButtonIntegratedSecurity) && _radioButtonIntegratedSecurity.Checked)
			{
				SetEnabledState(CredentialOption.IntegratedSecurity);
				UpdateLogonInfo(CredentialOption.IntegratedSecurity);
				return;
			}

			if (sender.Equals(_radioButtonPrompt) && _radioButtonPrompt.Checked)
			{
				SetEnabledState(CredentialOption.Prompt);
				UpdateLogonInfo(CredentialOption.Prompt);
				return;
			}

			if (sender.Equals(_radioButtonNoCredentials) && _radioButtonNoCredentials.Checked)
			{
				_useNoCredentials = true;
				SetEnabledState(CredentialOption.NoConredentials);
				UpdateLogonInfo(CredentialOption.NoConredentials);
				return;
			}
		}

		/// <summary>
		/// Runs when focus leaves a text box after validation, and stores just that box's value.
		/// The flag stops the builder's change events from reloading the controls while the value
		/// is written.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			try
			{
				_suppressUiUpdate = true;

				if (sender.Equals(_textBoxPrompt))
				{
					// The comparison ignores case under the invariant culture, so changing only
					// the letter case of the prompt, such as "Enter" to "enter", is not stored.
					if (string.Compare(_textBoxPrompt.Text, DataSource.ConnectionProperties.Prompt, true, CultureInfo.InvariantCulture) == 0 )
					{
					  return;                         
					}
					// The prompt write is wrapped in a ComponentUpdate for the report and the data
					// sources descriptor. The user name and password go through the builder
					// instead.
					using (new ComponentUpdate(Report, DataSourcesDescriptor))
					{
						DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
					}
					return;
				}

				if (sender.Equals(_textBoxUserName))
				{
					ConnectionBuilder.UserId = _textBoxUserName.Text;
					return;
				}

				if (sender.Equals(_textBoxPassword))
				{
					ConnectionBuilder.Password = _textBoxPassword.Text;
				}
			}
			finally
			{
				_suppressUiUpdate = false;
			}
		}

		/// <summary>
		/// An expression (non-constant) connection string leaves the controls as they are.
		/// </summary>
		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			var connectionBuilder = ConnectionBuilder as IConnectionBuilder;
			if (connectionBuilder != null)
			{
				if (connectionBuilder.ConnectionString.IsConstant)
				{
					UpdateUi();
				}
			}
		}

		private void OnConnectionPropertyChanged(object sender, EventArgs e)
		{
			UpdateUi();
		}

		/// <summary>
		/// Creates the builder on first use, so handlers can read it before
		/// AttachConnectionBuilderEvents has run.
		/// </summary>
		private ICredentialsConnectionBuilder ConnectionBuilder
		{
			get
			{
				if (_activeConnectionBuilder == null)
				{
					SetActiveConnectionBuilder();
				}
				return _activeConnectionBuilder;
			}
		}

		private void SetActiveConnectionBuilder()
		{
			// Builds a fresh manager from the current connect string and data provider each time,
			// so the builder reflects the data source as it is now.
			var manager = ConnectionBuilderManager.Create(ServiceProvider, DataSource.ConnectionProperties.ConnectString, DataSource.ConnectionProperties.DataProvider);
			_activeConnectionBuilder = manager.ConnectionBuilder as ICredentialsConnectionBuilder;
		}

		private void DetachConnectionBuilderEvents()
		{
			// Reads the field, not the property, so detaching never creates a builder.
			var connectionBuilder = _activeConnectionBuilder as IConnectionBuilder;
			if (connectionBuilder != null)
			{
				connectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
				connectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
			}
		}

		private void AttachConnectionBuilderEvents()
		{
			if (_activeConnectionBuilder == null)
			{
				SetActiveConnectionBuilder();
			}

			// The change events are declared on IConnectionBuilder, hence this cast rather than
			// the credentials interface.
			var connectionBuilder = _activeConnectionBuilder as IConnectionBuilder;
			if (connectionBuilder != null)
			{
				connectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
				connectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
			}
		}


		/// <summary>
		/// Handle the connection builder changed event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnConnectionBuilderChanged(object sender, EventArgs e)
		{
			// Detaching first keeps the old builder's events from reaching this page once it is
			// replaced.
			DetachConnectionBuilderEvents();
			SetActiveConnectionBuilder();
			AttachConnectionBuilderEvents();
		}

		/// <summary>
		/// Precedence: a non-empty stored prompt selects Prompt. Next, integrated security selects
		/// that option when both the builder and the data source report it. Next, an empty user
		/// name and password with _useNoCredentials selects No credentials. Anything else selects
		/// user name and password. When the builder reports integrated security but the data source
		/// does not, no radio button is changed.
		/// </summary>
		private void UpdateUi()
		{
			if (_suppressUiUpdate)
			{
				return;
			}

			// With no stored prompt the box shows the default text, so switching to Prompt later
			// stores that default through UpdateLogonInfo.
			string prompt = String.IsNullOrEmpty(DataSource.ConnectionProperties.Prompt) ? Resources.SmartPanels.Common.DefaultCredentialsPrompt : DataSource.ConnectionProperties.Prompt;
			_textBoxPrompt.Text = prompt;

			string password = ConnectionBuilder.Password;
			string userId = ConnectionBuilder.UserId;

			_textBoxPassword.Text = password;
			_textBoxUserName.Text = userId;

			// Tests the stored prompt, not the defaulted text box value.
			if (DataSource.ConnectionProperties.Prompt.Length > 0)
			{
				// Prompt will get cleared when user preference is not Prompt.
				_radioButtonPrompt.Checked = true;
				return;
			}

			var integratedSecurity = ConnectionBuilder.IntegratedSecurity;
			var oleDbConnectinBuilder = ConnectionBuilder as OleDbConnectionBuilder;
			if (oleDbConnectinBuilder != null)
			{
				// Only OLE DB builders can disable the integrated option; other builders leave its
				// enabled state unchanged.
				_radioButtonIntegratedSecurity.Enabled = oleDbConnectinBuilder.AllowIntegratedSecurity;
			}

			if (integratedSecurity && DataSource.ConnectionProperties.IntegratedSecurity)
			{
				_radioButtonIntegratedSecurity.Checked = true;
				return;
			}

			if (!integratedSecurity)
			{
				if (_useNoCredentials && string.IsNullOrEmpty(userId) && string.IsNullOrEmpty(password))
				{
					// Checks only when the button is not already selected, avoiding a repeat
					// CheckedChanged; when it is already selected nothing happens.
					if (!_radioButtonNoCredentials.Checked)
					{
						_radioButtonNoCredentials.Checked = true;
						// Do not update the Logon Info. We just want to make sure the blank credential option is visually consistent
						return;
					}
				}
				else
				{
					if (!_radioButtonUserNameAndPassword.Checked)
					{
						_radioButtonUserNameAndPassword.Checked = true;
					}
				}
			}
		}

		/// <summary>
		/// Member names are used as they stand by the handlers below.
		/// </summary>
		private enum CredentialOption
		{
			IntegratedSecurity = 1,
			UserNameAndPassword = 2,
			Prompt = 3,
			NoConredentials = 4
		}

		/// <summary>
		/// Changes the UI only, enabling the single input area the option uses: the user name and
		/// password boxes, the prompt box, or none.
		/// </summary>
		private void SetEnabledState(CredentialOption credentialOption)
		{
			switch (credentialOption)
			{
				case CredentialOption.IntegratedSecurity:
				case CredentialOption.NoConredentials:
					_textBoxPassword.Enabled = false;
					_textBoxPrompt.Enabled = false;
					_textBoxUserName.Enabled = false;
					break;
				case CredentialOption.UserNameAndPassword:
					_textBoxPassword.Enabled = true;
					_textBoxPrompt.Enabled = false;
					_textBoxUserName.Enabled = true;
					break;
				case CredentialOption.Prompt:
					_textBoxPassword.Enabled = false;
					_textBoxPrompt.Enabled = true;
					_textBoxUserName.Enabled = false;
					break;
			}

		}
		/// <summary>
		/// Updates the report with the user's options.
		/// </summary>
		/// <param name="credentialOption"></param>
		private void UpdateLogonInfo(CredentialOption credentialOption)
		{
			// Each option clears the values the other options set. For example, Prompt stores the
			// prompt text, nulls the user name and password, and turns integrated security off.
			// The flag keeps the builder events raised by these writes from re-entering UpdateUi.
			_suppressUiUpdate = true;
			try
			{
				switch (credentialOption)
				{
					case CredentialOption.Prompt:
						DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
						ConnectionBuilder.Password = null;
						ConnectionBuilder.UserId = null;
						ConnectionBuilder.IntegratedSecurity = false;
						break;
					case CredentialOption.NoConredentials:
						DataSource.ConnectionProperties.Prompt = string.Empty;
						ConnectionBuilder.Password = null;
						ConnectionBuilder.UserId = null;
						ConnectionBuilder.IntegratedSecurity = false;
						break;
					case CredentialOption.IntegratedSecurity:
						ConnectionBuilder.IntegratedSecurity = true;
						DataSource.ConnectionProperties.Prompt = string.Empty;
						ConnectionBuilder.Password = null;
						ConnectionBuilder.UserId = null;
						break;
					case CredentialOption.UserNameAndPassword:
						DataSource.ConnectionProperties.Prompt = string.Empty;
						ConnectionBuilder.IntegratedSecurity = false;
						ConnectionBuilder.Password = _textBoxPassword.Text;
						ConnectionBuilder.UserId = _textBoxUserName.Text;
						break;
				}
			}
			finally
			{
				_suppressUiUpdate = false;
			}
		}

		#endregion

		#region ILayoutElement Members
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clearing the cache forces DoLayout to recompute with the current client width.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Each row starts at the previous control's Bottom plus a gap from LayoutUtils, and
		/// stretches from its indentation to the client width. BoundsSpecified leaves out Height,
		/// so every control keeps its own height.
		/// </summary>
		private Size DoLayout()
		{
			SuspendLayout();

			if (_isInitialized && _cachedLayoutSize.IsEmpty)
			{
				int y = 0;
				int x = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
				int width = ClientSize.Width;
				_radioButtonIntegratedSecurity.SetBounds(x, y, width - x, 0, BoundsSpecified.Location | BoundsSpecified.Width);

				int gap = LayoutUtils.GetGap(ControlRendering, _radioButtonIntegratedSecurity, _radioButtonUserNameAndPassword);
				y = _radioButtonIntegratedSecurity.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
				_radioButtonUserNameAndPassword.SetBounds(x, y, width - x, 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonUserNameAndPassword, _labelUserName);
				y = _radioButtonUserNameAndPassword.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				int gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);

				// The label gets a quarter of the width minus a quarter of the gutter; for
				// example, width 400, x 0 and gutter 8 give 100 - 2 = 98.
				int w = (ClientSize.Width - x) / 4 - gutter / 4;
				// Offsetting the label by the height difference aligns its bottom edge with the
				// text box's bottom edge. For example, a 20-pixel box and a 15-pixel label put the
				// label 5 pixels lower.
				int by = (_textBoxUserName.Height - _labelUserName.Height);
				_labelUserName.SetBounds(x, y + by, w, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				_textBoxUserName.SetBounds(_labelUserName.Right + gutter, y, width - (_labelUserName.Right + gutter), 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
				y = _textBoxUserName.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);

				w = (ClientSize.Width - x) / 4 - gutter / 4;
				by = (_textBoxPassword.Height - _labelPassword.Height);
				_labelPassword.SetBounds(x, y + by, w, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				// Measured from the user name label, so both text boxes start at the same x.
				_textBoxPassword.SetBounds(_labelUserName.Right + gutter, y, width - (_labelUserName.Right + gutter), 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _radioButtonPrompt);
				y = _textBoxPassword.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _radioButtonPrompt);
				_radioButtonPrompt.SetBounds(x, y, width - x, 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonPrompt, _promptControlGroup);
				y = _radioButtonPrompt.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _promptControlGroup);
				_promptControlGroup.SetBounds(x, y, width - x, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				
				gap = LayoutUtils.GetGap(ControlRendering, _promptControlGroup, _radioButtonNoCredentials);
				y = _promptControlGroup.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _radioButtonNoCredentials);
				_radioButtonNoCredentials.SetBounds(x, y, width - x, _radioButtonNoCredentials.Height, BoundsSpecified.Location | BoundsSpecified.Width);
				// The last gap is added below the final button, so the reported height includes
				// that space.
				y = _radioButtonNoCredentials.Bottom + gap;

				// This size is returned until the next OnLayout empties it.
				_cachedLayoutSize = new Size(Width, y);
			}
			ResumeLayout(false);

			return _cachedLayoutSize;
		}

		/// <summary>
		/// Maps the panel mode to its credentials context; any other mode gets new Guid(), which is
		/// Guid.Empty.
		/// </summary>
		public override Guid UserContext
		{
			get
			{
				switch (_smartPanelMode)
				{
					case DataSourceSmartPanelMode.DataSource:
						return SmartPanelContexts.ReportDataSourceSPCredentialsContext;
					case DataSourceSmartPanelMode.SharedDataSource:
						return SmartPanelContexts.SharedDataSourcesSPCredentialsContext;
					default:
						return new Guid();
				}
		 }
		}

		/// <summary>
		/// Ignores availableSize and returns the cached size, laying out first if the cache is
		/// empty; before initialization it returns Size.Empty.
		/// </summary>
		Size ILayoutElement.GetDesiredSize(Size availableSize)
		{

			return DoLayout();
		}
		#endregion
	}
}
