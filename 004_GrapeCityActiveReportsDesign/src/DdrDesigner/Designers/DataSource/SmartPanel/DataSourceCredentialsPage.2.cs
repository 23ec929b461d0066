/*
 * Presents a credentials page on which four radio buttons choose integrated security, a user name
 * and password, a stored prompt, or no credentials. The choice is written to the data source's
 * connection properties and to the active credentials connection builder. Edits to the text boxes
 * are also written there as each box is validated. Going the other way, change events from the
 * connection builder run UpdateUi, which reads the stored values back and selects the matching
 * radio button. The shared _suppressUiUpdate flag stops those change events from overwriting the
 * controls while this page is itself writing values. DoLayout stacks the controls vertically and
 * caches the resulting size for ILayoutElement callers.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using GrapeCity.ActiveReports;
	using GrapeCity.ActiveReports.Design;
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Design.Win.Internal;

	/// <summary>
	/// Represents the Credentials page.
	/// </summary>
	internal sealed partial class DataSourceCredentialsPage : DataSourcePageBase, ILayoutElement
	{

		/// <summary>
		/// Initializes a new instance of the <see cref="DataSourceCredentialsPage"/> class.
		/// </summary>
		/// <param name="serviceProvider">An object implementing <see cref="IServiceProvider" />.</param>
		/// <param name="dataSource">The data source that owns the page.</param>
		/// <param name="smartPanelMode">Chooses the send and save UserContext.</param>
		public DataSourceCredentialsPage(global::System.IServiceProvider serviceProvider, global::GrapeCity.ActiveReports.PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode) : base(serviceProvider, dataSource, "Credentials_Panel")
		{
			// An empty cached size tells DoLayout to recompute. _useNoCredentials starts true so
			// that, with no user name or password stored, UpdateUi selects No credentials instead
			// of user name and password.
			_cachedLayoutSize = Size.Empty;
			_useNoCredentials = true;
			_smartPanelMode = smartPanelMode;
			// Controls are created before any builder events are attached, because those handlers
			// call UpdateUi, which writes to the text boxes.
			InitializeComponents();
			AttachConnectionBuilderEvents();
			// Lets the page move its handlers to a replacement builder; it is removed again in
			// Dispose.
			ConnectionBuilderManager.ConnectionBuilderChanged += OnConnectionBuilderChanged;

			// The initial refresh runs only for a constant connection string on a builder that
			// also implements IConnectionBuilder; otherwise the controls keep their construction
			// defaults.
			if (ConnectionBuilder is IConnectionBuilder connectionBuilder && connectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUi();
			}
		}

		protected  override void Dispose(bool disposing)
		{
			// Once the disposing path has run, later calls return here and do not unsubscribe
			// again.
			if (_disposed)
			{
				return;
			}

			try
			{
				if (disposing)
				{
					// Unsubscribing lets the manager and the builder drop their references to this
					// page, so a disposed page no longer reacts to their events.
					ConnectionBuilderManager.ConnectionBuilderChanged -= OnConnectionBuilderChanged;
					DetachConnectionBuilderEvents();
					_disposed = true;
				}
			}
			finally
			{
				// Runs in finally so the base cleanup happens even if unsubscribing throws.
				base.Dispose(disposing);
			}
		}

		#region Methods/UI initialization

		/// <summary>
		/// Initializes controls.
		/// </summary>
		private void InitializeComponents()
		{
			// While this is false, DoLayout skips positioning, so controls are not laid out half
			// built.
			_isInitialized = false;

			_radioButtonIntegratedSecurity = new RadioButtonEx(this.ServiceProvider);
			_radioButtonUserNameAndPassword = new RadioButtonEx(this.ServiceProvider);
			_radioButtonPrompt = new RadioButtonEx(this.ServiceProvider);
			_radioButtonNoCredentials = new RadioButtonEx(this.ServiceProvider);
			_textBoxUserName = new TextBoxEx(this.ServiceProvider, null);
			_labelUserName = new LabelEx(this.ServiceProvider, null);
			_textBoxPassword = new TextBoxEx(this.ServiceProvider, null);
			_labelPassword = new LabelEx(this.ServiceProvider, null);
			_textBoxPrompt = new TextBoxEx(this.ServiceProvider, null);
			_labelPrompt = new LabelEx(this.ServiceProvider, null);

			this.SuspendLayout();

			_radioButtonIntegratedSecurity.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.UseWindowsAuthentication;
			_radioButtonIntegratedSecurity.CheckedChanged += OnRadioButtonCheckedChanged;

			_radioButtonUserNameAndPassword.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.UseUserNameAndPassword;
			// Checked is set before the handler is attached, so this default selection writes
			// nothing to the data source or builder.
			_radioButtonUserNameAndPassword.Checked = true;
			_radioButtonUserNameAndPassword.CheckedChanged += OnRadioButtonCheckedChanged;

			_labelUserName.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.UserName;
			_labelUserName.AutoSize = true;

			_textBoxUserName.Validated += OnControlValidated;

			_labelPassword.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.Password;
			_labelPassword.AutoSize = true;

			_textBoxPassword.Validated += OnControlValidated;
			_textBoxPassword.PasswordChar = '*';

			_radioButtonPrompt.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.PromptForCredentials;
			_radioButtonPrompt.CheckedChanged += OnRadioButtonCheckedChanged;

			_labelPrompt.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.CredentialsPromptLabel;
			_labelPrompt.AutoSize = true;

			// Six font heights give room for a multi-line prompt; the box stays disabled until
			// Prompt is chosen.
			_textBoxPrompt.Height = _textBoxPrompt.Font.Height * 6;
			_textBoxPrompt.Multiline = true;
			_textBoxPrompt.ScrollBars = ScrollBars.Both;
			_textBoxPrompt.Enabled = false;
			_textBoxPrompt.Validated += OnControlValidated;

			// Groups the label and box so they are laid out as one unit, indented one level below
			// the Prompt radio button.
			_promptControlGroup = new AssociatedControlGroup(_labelPrompt, _textBoxPrompt, ServiceProvider);
			_promptControlGroup.Indentions = 1;

			_radioButtonNoCredentials.Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.NoCredentials;
			_radioButtonNoCredentials.CheckedChanged += OnRadioButtonCheckedChanged;

			this.Controls.Add(_radioButtonIntegratedSecurity);
			this.Controls.Add(_radioButtonUserNameAndPassword);
			this.Controls.Add(_labelUserName);
			this.Controls.Add(_textBoxUserName);
			this.Controls.Add(_labelPassword);
			this.Controls.Add(_textBoxPassword);
			this.Controls.Add(_radioButtonPrompt);
			this.Controls.Add(_promptControlGroup);
			this.Controls.Add(_radioButtonNoCredentials);

			this.ResumeLayout(false);
			// Set after ResumeLayout(false), so the first real layout happens on the next layout
			// pass.
			_isInitialized = true;
		}


		#endregion Methods/UI initialization

		#region Methods/Implementation

		/// <summary>
		/// Responds to RadioButtonCheckedChanged event on any of the radio buttons.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">Event arguments.</param>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs eventArgs)
		{
			// The Checked test ignores the notification from a button that was just cleared, so
			// only the newly selected option is applied.
			if (sender.Equals(_radioButtonUserNameAndPassword) && _radioButtonUserNameAndPassword.Checked)
			{
				// Clearing the flag keeps UpdateUi on user name and password even when both boxes
				// are empty.
				this._useNoCredentials = false;
				SetEnabledState(CredentialOption.UserNameAndPassword);
				UpdateLogonInfo(CredentialOption.UserNameAndPassword);
			}
			else if (sender.Equals(_radioButtonIntegratedSecurity) && _radioButtonIntegratedSecurity.Checked)
			{
				// Integrated security and prompt leave _useNoCredentials as it was.
				SetEnabledState(CredentialOption.IntegratedSecurity);
				UpdateLogonInfo(CredentialOption.IntegratedSecurity);
			}
			else if (sender.Equals(_radioButtonPrompt) && _radioButtonPrompt.Checked)
			{
				SetEnabledState(CredentialOption.Prompt);
				UpdateLogonInfo(CredentialOption.Prompt);
			}
			else if (sender.Equals(_radioButtonNoCredentials) && _radioButtonNoCredentials.Checked)
			{
				this._useNoCredentials = true;
				SetEnabledState(CredentialOption.NoConredentials);
				UpdateLogonInfo(CredentialOption.NoConredentials);
			}
		}

		private void OnControlValidated(object sender, EventArgs eventArgs)
		{
			try
			{
				// Setting UserId or Password can raise builder events; the flag stops UpdateUi
				// from overwriting text the user is editing. It is reset in finally, including
				// after the early returns.
				this._suppressUiUpdate = true;

				if (sender.Equals(_textBoxPrompt))
				{
					// The comparison ignores case: with stored "Enter login" and typed "enter
					// LOGIN", nothing is written.
					if (string.Compare(_textBoxPrompt.Text, this.DataSource.ConnectionProperties.Prompt, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						return;
					}
					// The prompt is assigned inside a ComponentUpdate scope over the report and
					// data sources descriptor, and that scope closes when the using block ends.
					using (var comp = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate.ComponentUpdate(this.Report, this.DataSourcesDescriptor))
					{
						this.DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
					}
				}
				// The prompt branch falls through to here, but with the prompt box as sender
				// neither of the remaining tests matches.
				if (sender.Equals(_textBoxUserName))
				{
					this.ConnectionBuilder.UserId = _textBoxUserName.Text;
					return;
				}
				if (sender.Equals(_textBoxPassword))
				{
					this.ConnectionBuilder.Password = _textBoxPassword.Text;
				}
			}
			finally
			{
				this._suppressUiUpdate = false;
			}
		}

		/// <summary>
		/// Responds to ConnectionStringChanged event on DataSourceDataPage.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">Event arguments.</param>
		private void OnConnectionStringChanged(object sender, EventArgs eventArgs)
		{
			if (ConnectionBuilder is IConnectionBuilder connectionBuilder)
			{
				// Only a constant connection string refreshes the controls; other kinds leave them
				// unchanged.
				if (connectionBuilder.ConnectionString.IsConstant)
				{
					UpdateUi();
				}
			}
		}

		/// <summary>
		/// Responds to ConnectionPropertyChanged event of the connection builder.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">Event arguments.</param>
		private void OnConnectionPropertyChanged(object sender, EventArgs eventArgs)
		{
			// Every builder property change refreshes the controls unless this page is currently
			// writing.
			UpdateUi();
		}

		#endregion Methods/Implementation

		#region Methods/Helper

		/// <summary>
		/// Stays null when the created builder does not implement ICredentialsConnectionBuilder, so
		/// each access to the getter calls Create again.
		/// </summary>
		private ICredentialsConnectionBuilder? _activeConnectionBuilder;
		private ICredentialsConnectionBuilder ConnectionBuilder
		{
			get
			{
				if (_activeConnectionBuilder == null)
				{
					SetActiveConnectionBuilder();
				}

				// May still be null after the retry when the cast fails.
				return _activeConnectionBuilder;
			}
		}

		private void SetActiveConnectionBuilder()
		{
			// Built from the current connect string and data provider, so the builder type follows
			// a change of provider.
			var builderManager = ConnectionBuilderManager.Create(ServiceProvider, DataSource.ConnectionProperties.ConnectString, DataSource.ConnectionProperties.DataProvider);
			_activeConnectionBuilder = builderManager.ConnectionBuilder as ICredentialsConnectionBuilder;
		}

		private void DetachConnectionBuilderEvents()
		{
			// Only an IConnectionBuilder exposes the change events; any other credentials builder
			// gets no subscriptions.
			if (_activeConnectionBuilder is IConnectionBuilder cb)
			{
				cb.ConnectionStringChanged -= OnConnectionStringChanged;
				cb.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
			}
		}

		private void AttachConnectionBuilderEvents()
		{
			if (_activeConnectionBuilder == null)
			{
				SetActiveConnectionBuilder();
			}

			if (_activeConnectionBuilder is IConnectionBuilder connectionBuilder)
			{
				connectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
				connectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
			}
		}

		private void OnConnectionBuilderChanged(object? sender, EventArgs args)
		{
			// Detaching must come before the field is replaced, or the old builder's handlers
			// could no longer be removed.
			DetachConnectionBuilderEvents();
			SetActiveConnectionBuilder();
			AttachConnectionBuilderEvents();
		}

		/// <summary>
		/// Update UI to reflect the current statement.
		/// </summary>
		private void UpdateUi()
		{
			// Returns while this page is writing values itself, so its own writes are not echoed
			// back into the controls.
			if (_suppressUiUpdate)
			{
				return;
			}

			// An empty stored prompt shows the default text. Because the check below reads the
			// stored value and not the box, that default text alone does not select Prompt.
			var prompt = string.IsNullOrEmpty(DataSource.ConnectionProperties.Prompt)
				? global::GrapeCity.ActiveReports.Design.Resources.CommonSmartPanel.DefaultCredentialsPrompt
				: DataSource.ConnectionProperties.Prompt;
			_textBoxPrompt.Text = prompt;
			var password = this.ConnectionBuilder.Password;
			var userName = this.ConnectionBuilder.UserId;
			_textBoxPassword.Text = password;
			_textBoxUserName.Text = userName;

			// A non-empty stored prompt takes priority: Prompt is selected and the integrated
			// security and credential checks are skipped.
			if (DataSource.ConnectionProperties.Prompt.Length > 0)
			{
				_radioButtonPrompt.Checked = true;
				return;
			}
			var allowesIntegratedSecurity = this.ConnectionBuilder.IntegratedSecurity;
			// Only an OLE DB builder changes whether the integrated security button is enabled;
			// other builders leave it as it is.
			if (this.ConnectionBuilder is OleDbConnectionBuilder oleDbConnectionBuilder)
			{
				_radioButtonIntegratedSecurity.Enabled = oleDbConnectionBuilder.AllowIntegratedSecurity;
			}
			// Integrated security is selected only when both the builder and the data source flags
			// are set. If the builder allows it but the data source flag is false, neither branch
			// runs and the current selection stays.
			if (allowesIntegratedSecurity && DataSource.ConnectionProperties.IntegratedSecurity)
			{
				_radioButtonIntegratedSecurity.Checked = true;
			}
			else if (!allowesIntegratedSecurity)
			{
				// Example: user "sa" with an empty password selects user name and password; both
				// empty with _useNoCredentials true selects No credentials.
				if (this._useNoCredentials && string.IsNullOrEmpty(userName) && string.IsNullOrEmpty(password))
				{
					// Checking first avoids raising CheckedChanged again, which would rewrite the
					// logon info.
					if (!this._radioButtonNoCredentials.Checked)
					{
						this._radioButtonNoCredentials.Checked = true;
					}
				}
				else
				{
					// The same guard as above: the button is set only when it is not already
					// checked, so logon info is not rewritten needlessly.
					if (!this._radioButtonUserNameAndPassword.Checked)
					{
						this._radioButtonUserNameAndPassword.Checked = true;
					}
				}
			}
		}

		/// <summary>
		/// Sets the enabled state of the text boxes so only those of the selected option are enabled.
		/// </summary>
		/// <param name="credentialOption">The <see cref="CredentialOption"/>.</param>
		private void SetEnabledState(CredentialOption credentialOption)
		{
			switch (credentialOption)
			{
				// Integrated security and NoConredentials both disable all three text boxes; the
				// prompt label stays as it is.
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
					_textBoxUserName.Enabled = false;
					_textBoxPrompt.Enabled = true;
					break;
			}
		}

		/// <summary>
		/// Updates the data source and the connection builder to contain up-to-date settings representing the selected option.
		/// </summary>
		/// <param name="credentialOption">The <see cref="CredentialOption"/>.</param>
		private void UpdateLogonInfo(CredentialOption credentialOption)
		{
			// The UI is not refreshed while the properties below are set.
			this._suppressUiUpdate = true;

			try
			{
				// Each case also clears the values that belong to the other options, so only one
				// credential style is stored at a time.
				switch (credentialOption)
				{
					case CredentialOption.Prompt:
						// Copies the box as shown. If UpdateUi filled it with the default prompt,
						// that default text is now stored as the prompt.
						this.DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
						ConnectionBuilder.Password = null;
						ConnectionBuilder.UserId = null;
						ConnectionBuilder.IntegratedSecurity = false;
						break;
					case CredentialOption.NoConredentials:
						this.DataSource.ConnectionProperties.Prompt = string.Empty;
						ConnectionBuilder.Password = null;
						ConnectionBuilder.UserId = null;
						ConnectionBuilder.IntegratedSecurity = false;
						break;
					case CredentialOption.IntegratedSecurity:
						ConnectionBuilder.IntegratedSecurity = true;
						this.DataSource.ConnectionProperties.Prompt = string.Empty;
						ConnectionBuilder.Password = null;
						ConnectionBuilder.UserId = null;
						break;
					case CredentialOption.UserNameAndPassword:
						this.DataSource.ConnectionProperties.Prompt = string.Empty;
						ConnectionBuilder.IntegratedSecurity = false;
						// Copies the current box contents, which may still hold values that
						// UpdateUi loaded from the builder.
						ConnectionBuilder.Password = _textBoxPassword.Text;
						ConnectionBuilder.UserId = _textBoxUserName.Text;
						break;
				}
			}
			finally
			{
				this._suppressUiUpdate = false;
			}
		}
		#endregion Methods/Helper

		#region Methods/ILayoutElement

		/// <summary>
		/// Performs the layout of the page.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clearing the cache forces DoLayout to recompute on each layout pass; GetDesiredSize
			// otherwise returns the cached size.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			this.SuspendLayout();

			// Before initialization, or when a size is already cached, nothing moves and the
			// cached value is returned; before the first layout that value is Size.Empty.
			if (_isInitialized && _cachedLayoutSize.IsEmpty)
			{
				int top = 0;
				int leftIndent = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
				int clientWidth = ClientSize.Width;

				// BoundsSpecified.Location | Width applies only position and width, so the height
				// argument of 0 is ignored and the control keeps its own height.
				_radioButtonIntegratedSecurity.SetBounds(leftIndent, top, clientWidth - leftIndent, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				int gap = LayoutUtils.GetGap(ControlRendering, _radioButtonIntegratedSecurity, _radioButtonUserNameAndPassword);
				top = _radioButtonIntegratedSecurity.Bottom + gap;

				// radiobutton with text
				leftIndent = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
				_radioButtonUserNameAndPassword.SetBounds(leftIndent, top, clientWidth - leftIndent, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonUserNameAndPassword, _labelUserName);
				top = _radioButtonUserNameAndPassword.Bottom + gap;

				leftIndent = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				var gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);

				// username label
				var width = (ClientSize.Width - leftIndent) / 4 - gutter / 4;
				// The label is placed so that its bottom lines up with the bottom of the text box.
				// In the example above, the box starts at 20+93+8 = 121 and is 279 wide.
				_labelUserName.SetBounds(leftIndent, top + _textBoxUserName.Height - _labelUserName.Height, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				_textBoxUserName.SetBounds(_labelUserName.Right + gutter, top, clientWidth - (_labelUserName.Right + gutter), 0, BoundsSpecified.Location | BoundsSpecified.Width);

				// password
				gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
				top = _textBoxUserName.Bottom + gap;
				leftIndent = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
				width = (ClientSize.Width - leftIndent) / 4 - gutter / 4;
				_labelPassword.SetBounds(leftIndent, top + _textBoxPassword.Height - _labelPassword.Height, width, 0, BoundsSpecified.Location | BoundsSpecified.Width);
				// Positioned from the user name label's right edge, so both text boxes start at
				// the same x.
				_textBoxPassword.SetBounds(_labelUserName.Right + gutter, top, clientWidth - (_labelUserName.Right + gutter), 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _radioButtonPrompt);
				top = _textBoxPassword.Bottom + gap;

				leftIndent = LayoutUtils.GetIndention(ControlRendering, _radioButtonPrompt);
				_radioButtonPrompt.SetBounds(leftIndent, top, clientWidth - leftIndent, 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonPrompt, _promptControlGroup);
				top = _radioButtonPrompt.Bottom + gap;
				leftIndent = LayoutUtils.GetIndention(ControlRendering, _promptControlGroup);
				_promptControlGroup.SetBounds(leftIndent, top, clientWidth - leftIndent, 0, BoundsSpecified.Location | BoundsSpecified.Width);

				gap = LayoutUtils.GetGap(ControlRendering, _promptControlGroup, _radioButtonNoCredentials);
				top = _promptControlGroup.Bottom + gap;
				leftIndent = LayoutUtils.GetIndention(ControlRendering, _radioButtonNoCredentials);
				_radioButtonNoCredentials.SetBounds(leftIndent, top, clientWidth - leftIndent, _radioButtonNoCredentials.Height, BoundsSpecified.Location | BoundsSpecified.Width);

				// The last gap is reused as the bottom margin below the final radio button.
				top = _radioButtonNoCredentials.Bottom + gap;
				// Width is the page's current width; height is the bottom of the last control plus
				// that margin.
				_cachedLayoutSize = new Size(Width, top);
			}

			this.ResumeLayout(false);
			return _cachedLayoutSize;
		}

		Size ILayoutElement.GetDesiredSize(Size proposedSize)
		{
			// proposedSize is ignored; the result is the cached size or a freshly computed one.
			return DoLayout();
		}

		#endregion Methods/ILayoutElement

		#region Properties

		/// <summary>
		/// Gets a value that indicates the user context value for the current instance of the 
		/// page and all its controls for use in the send / receive settings
		/// and serialization functionality.
		/// </summary>
		/// <returns>A GUID value that contains the user context for the controls on this instance.</returns>
		public override Guid UserContext
		{
			get
			{
				// Chooses the context by panel mode; any other mode gets Guid.Empty.
				switch (_smartPanelMode)
				{
					case DataSourceSmartPanelMode.DataSource:
						return SmartPanelContexts.ReportDataSourceSPCredentialsContext;
					case DataSourceSmartPanelMode.SharedDataSource:
						return SmartPanelContexts.SharedDataSourcesSPCredentialsContext;
					default:
						return Guid.Empty;
				}
			}
		}
		#endregion Properties
	}
}
