/*
 * Shows four mutually exclusive credential choices (integrated security, user name and password,
 * prompt, no credentials) for a data source and keeps them in step with the connection string and
 * the data source's Prompt property. Picking a radio button enables the matching text boxes
 * through SetEnabledState and rewrites the credential keys through UpdateLogonInfo. Leaving a text
 * box writes just that one value in OnControlValidated. Change events from the connection builder
 * run UpdateUI, which reads the keys back into the controls. While the page itself is writing,
 * _suppressUIUpdate stops that read-back. The builder is resolved lazily and re-resolved whenever
 * ConnectionBuilderManager reports a new one.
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
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class DataSourceCredentialsPage : DataSourcePageBase, ILayoutElement
	{
		/// <summary>
		/// The order matters: the fields are set first, then the controls are built, then the
		/// builder events are attached. _useNoCredentials starts true, so a connection string with
		/// no credential keys shows up as No credentials rather than as an empty user name and
		/// password.
		/// </summary>
		public DataSourceCredentialsPage(IServiceProvider serviceProvider, PageReportModel.DataSource dataSource, DataSourceSmartPanelMode smartPanelMode)
			: base(serviceProvider, dataSource, "Credentials_Panel")
		{
			_cachedLayoutSize = Size.Empty;
			_useNoCredentials = true;
			_smartPanelMode = smartPanelMode;

			InitializeComponents();

			AttachConnectionBuilderEvents();

			ConnectionBuilderManager.ConnectionBuilderChanged += OnConnectionBuilderChanged;

			// The controls are only filled from the connection string when it is constant. With an
			// expression string the page keeps its defaults, where user name and password is
			// checked and the prompt box is disabled.
			if (AdvancedConnectionBuilder != null && AdvancedConnectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
			}
		}

		/// <summary>
		/// Runs only once; later calls return at the _disposed guard. The flag is set only on the
		/// disposing path, and the base class is disposed even if unhooking throws.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			try
			{
				if (disposing)
				{
					//don't keep ref to design model!
					ConnectionBuilderManager.ConnectionBuilderChanged -= OnConnectionBuilderChanged;

					DetachConnectionBuilderEvents();

					_disposed = true;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// _isInitialized stays false while the controls are built, so any layout pass that runs
		/// meanwhile skips positioning in DoLayout.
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

			_radioButtonIntegratedSecurity.Text = DataSourceSmartPanel.UseWindowsAuthentication;
			_radioButtonIntegratedSecurity.CheckedChanged += OnRadioButtonCheckedChanged;

			_radioButtonUserNameAndPassword.Text = DataSourceSmartPanel.UseUserNameAndPassword;
			// Checked is set before the handler is attached, so this default does not fire
			// OnRadioButtonCheckedChanged and does not rewrite the connection string during
			// construction.
			_radioButtonUserNameAndPassword.Checked = true;
			_radioButtonUserNameAndPassword.CheckedChanged += OnRadioButtonCheckedChanged;

			_labelUserName.Text = DataSourceSmartPanel.UserName;
			_labelUserName.AutoSize = true;
			_textBoxUserName.Validated += OnControlValidated;

			_labelPassword.Text = DataSourceSmartPanel.Password;
			_labelPassword.AutoSize = true;
			_textBoxPassword.Validated += OnControlValidated;
			_textBoxPassword.PasswordChar = '*';

			_radioButtonPrompt.Text = DataSourceSmartPanel.PromptForCredentials;
			_radioButtonPrompt.CheckedChanged += OnRadioButtonCheckedChanged;

			_labelPrompt.Text = DataSourceSmartPanel.CredentialsPromptLabel;
			_labelPrompt.AutoSize = true;

			// The multiline prompt box is six font lines tall. It starts disabled to match the
			// default user name and password choice.
			_textBoxPrompt.Height = _textBoxPrompt.Font.Height * 6;
			_textBoxPrompt.Multiline = true;
			_textBoxPrompt.ScrollBars = ScrollBars.Both;
			_textBoxPrompt.Enabled = false;
			_textBoxPrompt.Validated += OnControlValidated;

			// The prompt label and text box sit together one indent level in, so they appear
			// nested under the prompt radio button.
			_promptControlGroup = new AssociatedControlGroup(_labelPrompt, _textBoxPrompt, ServiceProvider);
			_promptControlGroup.Indentions = 1;

			_radioButtonNoCredentials.Text = DataSourceSmartPanel.NoCredentials;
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
		/// A switch between radio buttons raises CheckedChanged for both the button being cleared
		/// and the button being set. The Checked tests make sure only the newly selected option is
		/// applied. Only two branches change _useNoCredentials, and UpdateUI later uses that flag
		/// to tell No credentials apart from an empty user name and password.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			if (sender.Equals(_radioButtonUserNameAndPassword))
			{
				if (_radioButtonUserNameAndPassword.Checked)
				{
					_useNoCredentials = false;
					SetEnabledState(CredentialOption.UserNameAndPassword);
					UpdateLogonInfo(CredentialOption.UserNameAndPassword);
				}
			}
			else if (sender.Equals(_radioButtonIntegratedSecurity))
			{
				if (_radioButtonIntegratedSecurity.Checked)
				{
					SetEnabledState(CredentialOption.IntegratedSecurity);
					UpdateLogonInfo(CredentialOption.IntegratedSecurity);
				}
			}
			else if (sender.Equals(_radioButtonPrompt))
			{
				if (_radioButtonPrompt.Checked)
				{
					SetEnabledState(CredentialOption.Prompt);
					UpdateLogonInfo(CredentialOption.Prompt);
				}
			}
			else if (sender.Equals(_radioButtonNoCredentials))
			{
				if (_radioButtonNoCredentials.Checked)
				{
					_useNoCredentials = true;
					SetEnabledState(CredentialOption.NoConredentials);
					UpdateLogonInfo(CredentialOption.NoConredentials);
				}
			}
		}

		/// <summary>
		/// Writes just the edited field. The finally block always clears the suppression flag and
		/// calls Update, even on the early return for an unchanged prompt.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;

				if (sender.Equals(_textBoxPrompt))
				{
					// The comparison ignores case, so a change that only alters letter case is not
					// written to the prompt.
					if (string.Compare(_textBoxPrompt.Text, DataSource.ConnectionProperties.Prompt, true, CultureInfo.InvariantCulture) == 0)
					{
						return;
					}

					using (new ComponentUpdate(Report, DataSourcesDescriptor))
					{
						DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
					}
				}
				else if (sender.Equals(_textBoxUserName))
				{
					// An empty user name removes the key instead of storing an empty value.
					if (_textBoxUserName.Text == string.Empty)
					{
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
					}
					else
					{
						AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetUsernameKey()] = _textBoxUserName.Text;
					}
				}
				else if (sender.Equals(_textBoxPassword))
				{
					// The password is stored first. An empty password then removes the key and
					// turns SavePassword off. Any other text turns SavePassword on before
					// SetPassword is called.
					AdvancedConnectionBuilder.StorePassword(_textBoxPassword.Text);

					if (_textBoxPassword.Text == string.Empty)
					{
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
						AdvancedConnectionBuilder.SavePassword = false;
					}
					else
					{
						AdvancedConnectionBuilder.SavePassword = true;

						AdvancedConnectionBuilder.SetPassword();
					}
				}
			}
			finally
			{
				_suppressUIUpdate = false;

				AdvancedConnectionBuilder.Update();
			}
		}

		/// <summary>
		/// Expression-based connection strings are not parsed back into the controls. Only constant
		/// strings refresh the UI.
		/// </summary>
		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			if (AdvancedConnectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
			}
		}

		private void OnConnectionPropertyChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Resolves the builder on first use. If the manager's builder does not implement
		/// IAdvancedConnectionBuilder, the field stays null and the lookup runs again on the next
		/// access.
		/// </summary>
		private IAdvancedConnectionBuilder AdvancedConnectionBuilder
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
			// Builds the builder from the current ConnectString and DataProvider. It overwrites
			// the field without unhooking anything, so callers must detach events from the old
			// builder first.
			var mgr = ConnectionBuilderManager.Create(ServiceProvider, DataSource.ConnectionProperties.ConnectString,
				DataSource.ConnectionProperties.DataProvider);

			_activeConnectionBuilder = mgr.ConnectionBuilder as IAdvancedConnectionBuilder;
		}

		private void DetachConnectionBuilderEvents()
		{
			if (_activeConnectionBuilder != null)
			{
				_activeConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
				_activeConnectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
			}
		}

		/// <summary>
		/// Resolves a builder if none exists yet. Handlers are attached only when resolution
		/// succeeds.
		/// </summary>
		private void AttachConnectionBuilderEvents()
		{
			if (_activeConnectionBuilder == null)
			{
				SetActiveConnectionBuilder();
			}

			if (_activeConnectionBuilder != null)
			{
				_activeConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
				_activeConnectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
			}
		}

		/// <summary>
		/// Detach, replace, attach must run in this order. Reversing the first two steps would
		/// leave the handlers on the old builder and never unhook them.
		/// </summary>
		private void OnConnectionBuilderChanged(object sender, EventArgs e)
		{
			DetachConnectionBuilderEvents();
			SetActiveConnectionBuilder();
			AttachConnectionBuilderEvents();
		}

		/// <summary>
		/// Precedence is: a non-empty prompt wins, then integrated security, then No credentials,
		/// then user name and password. Setting Checked raises OnRadioButtonCheckedChanged, which
		/// writes that option back through UpdateLogonInfo.
		/// </summary>
		private void UpdateUI()
		{
			if (_suppressUIUpdate)
			{
				return;
			}

			// An empty prompt shows the default prompt text in the box, while the data source's
			// Prompt itself stays empty.
			var prompt = string.IsNullOrEmpty(DataSource.ConnectionProperties.Prompt)
				? CommonSmartPanel.DefaultCredentialsPrompt
				: DataSource.ConnectionProperties.Prompt;

			_textBoxPrompt.Text = prompt;

			var password = AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetPasswordKey()];
			var username = AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetUsernameKey()];

			// The password box is filled only when SavePassword is on; otherwise it is cleared,
			// even if the key holds a value.
			if (AdvancedConnectionBuilder.SavePassword)
				_textBoxPassword.Text = password;
			else
				_textBoxPassword.Text = string.Empty;

			_textBoxUserName.Text = username;

			if (DataSource.ConnectionProperties.Prompt.Length > 0)
			{
				_radioButtonPrompt.Checked = true;
				return;
			}

			var integratedSecurity = AdvancedConnectionBuilder["Integrated Security"];

			// For an OLE DB builder, the integrated security button is enabled only when that
			// builder allows it. This step is skipped when a prompt is set.
			if (AdvancedConnectionBuilder is OleDbConnectionBuilder oleDbConnectionBuilder)
				_radioButtonIntegratedSecurity.Enabled = oleDbConnectionBuilder.AllowIntegratedSecurity;

			// Both values match without regard to case. Integrated security is selected only if
			// ConnectionProperties.IntegratedSecurity also agrees. For example, "sspi" with that
			// property false changes no radio button.
			if (string.Compare(integratedSecurity, "True", true, CultureInfo.InvariantCulture) == 0 ||
			    string.Compare(integratedSecurity, "SSPI", true, CultureInfo.InvariantCulture) == 0)
			{
				if (DataSource.ConnectionProperties.IntegratedSecurity)
				{
					_radioButtonIntegratedSecurity.Checked = true;
					return;
				}
			}
			else
			{
				// A missing or "False" value falls through to the two credential-less cases. Any
				// other value, such as "yes", leaves the radio buttons as they are.
				if (string.IsNullOrEmpty(integratedSecurity) ||
				    string.Compare(integratedSecurity, "False", true, CultureInfo.InvariantCulture) == 0)
				{
					// No credentials is selected only when the user last chose it, or never chose
					// user name and password, and both keys are empty.
					if (_useNoCredentials && string.IsNullOrEmpty(username)
					                      && string.IsNullOrEmpty(password))
					{
						if (!_radioButtonNoCredentials.Checked)
							_radioButtonNoCredentials.Checked = true;
						return;
					}

					if (!_radioButtonUserNameAndPassword.Checked)
						_radioButtonUserNameAndPassword.Checked = true;
				}
			}

		}

		/// <summary>
		/// Only the user name and password option enables both credential boxes, and only Prompt
		/// enables the prompt box. The radio buttons themselves are never disabled here.
		/// </summary>
		private void SetEnabledState(CredentialOption option)
		{
			switch (option)
			{
				case CredentialOption.IntegratedSecurity:
				case CredentialOption.NoConredentials:
					if (_textBoxPassword != null)
					{
						_textBoxPassword.Enabled = false;
					}

					if (_textBoxPrompt != null)
					{
						_textBoxPrompt.Enabled = false;
					}

					if (_textBoxUserName != null)
					{
						_textBoxUserName.Enabled = false;
					}

					break;

				case CredentialOption.UserNameAndPassword:
					if (_textBoxPassword != null)
					{
						_textBoxPassword.Enabled = true;
					}

					if (_textBoxPrompt != null)
					{
						_textBoxPrompt.Enabled = false;
					}

					if (_textBoxUserName != null)
					{
						_textBoxUserName.Enabled = true;
					}

					break;

				case CredentialOption.Prompt:
					if (_textBoxPassword != null)
					{
						_textBoxPassword.Enabled = false;
					}

					if (_textBoxPrompt != null)
					{
						_textBoxPrompt.Enabled = true;
					}

					if (_textBoxUserName != null)
					{
						_textBoxUserName.Enabled = false;
					}

					break;
			}
		}

		/// <summary>
		/// Each option removes the keys that conflict with it. Suppression stops the builder's
		/// change events from re-reading the UI halfway through. The flag is cleared before Update
		/// runs, so events raised from then on reach UpdateUI.
		/// </summary>
		private void UpdateLogonInfo(CredentialOption option)
		{
			_suppressUIUpdate = true;

			try
			{
				switch (option)
				{
					// Prompt and No credentials clear the same keys. The only difference is that
					// Prompt copies the prompt box text into the data source instead of clearing
					// it.
					case CredentialOption.Prompt:
						DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
						AdvancedConnectionBuilder.SavePassword = false;
						AdvancedConnectionBuilder.StorePassword(string.Empty);
						AdvancedConnectionBuilder.Remove(@"Integrated Security");
						AdvancedConnectionBuilder.Remove(@"Persist Security Info");
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
						break;

					case CredentialOption.NoConredentials:
						DataSource.ConnectionProperties.Prompt = string.Empty;
						AdvancedConnectionBuilder.SavePassword = false;
						AdvancedConnectionBuilder.StorePassword(string.Empty);
						AdvancedConnectionBuilder.Remove(@"Integrated Security");
						AdvancedConnectionBuilder.Remove(@"Persist Security Info");
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
						break;

					case CredentialOption.IntegratedSecurity:
						DataSource.ConnectionProperties.Prompt = string.Empty;
						AdvancedConnectionBuilder.SavePassword = false;
						AdvancedConnectionBuilder.StorePassword(string.Empty);
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
						AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
						// The default value is "True". An OLE DB builder keeps "True" only if its
						// existing value is blank or exactly "True" (case-sensitive); anything
						// else becomes "SSPI". For example, existing "true" or "SSPI" gives
						// "SSPI", and blank gives "True".
						var integratedSecurityValue = "True";
						if (AdvancedConnectionBuilder is OleDbConnectionBuilder oleDbConnectionBuilder)
						{
							var existingintegratedSecurity = oleDbConnectionBuilder["Integrated Security"];
							integratedSecurityValue = string.IsNullOrWhiteSpace(existingintegratedSecurity) ||
							                          existingintegratedSecurity == integratedSecurityValue
								? integratedSecurityValue
								: "SSPI";
						}

						AdvancedConnectionBuilder["Integrated Security"] = integratedSecurityValue;
						AdvancedConnectionBuilder["Persist Security Info"] = @"False";
						break;

					// SavePassword and Persist Security Info are left as they were. The typed
					// password is stored and then applied through SetPassword.
					case CredentialOption.UserNameAndPassword:
						DataSource.ConnectionProperties.Prompt = string.Empty;
						AdvancedConnectionBuilder.Remove(@"Integrated Security");

						if (string.IsNullOrEmpty(_textBoxUserName.Text))
							AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
						else
							AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetUsernameKey()] = _textBoxUserName.Text;
						AdvancedConnectionBuilder.StorePassword(_textBoxPassword.Text);
						AdvancedConnectionBuilder.SetPassword();
						break;
				}
			}
			finally
			{
				_suppressUIUpdate = false;

				AdvancedConnectionBuilder.Update();
			}
		}

		/// <summary>
		/// Every layout pass throws away the cached size, so the controls are repositioned for the
		/// current client width.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		/// <summary>
		/// Stacks the controls from top to bottom. Each row starts at the previous row's Bottom
		/// plus a gap from ControlRendering. The result is cached until the next OnLayout; before
		/// initialization it returns Size.Empty.
		/// </summary>
		private Size DoLayout()
		{
			SuspendLayout();

			if (_isInitialized)
			{
				if (_cachedLayoutSize.IsEmpty)
				{
					var top = 0;
					var indent = ControlRendering.GetIndention(_radioButtonIntegratedSecurity);
					var width = ClientSize.Width;
					_radioButtonIntegratedSecurity.SetBounds(indent, top, width - indent, 0, BoundsSpecified.Location | BoundsSpecified.Width);

					int gap = ControlRendering.GetGap(_radioButtonIntegratedSecurity, _radioButtonUserNameAndPassword);
					top = _radioButtonIntegratedSecurity.Bottom + gap;
					indent = ControlRendering.GetIndention(_radioButtonIntegratedSecurity);
					_radioButtonUserNameAndPassword.SetBounds(indent, top, width - indent, 0, BoundsSpecified.Location | BoundsSpecified.Width);

					gap = ControlRendering.GetGap(_radioButtonUserNameAndPassword, _labelUserName);
					top = _radioButtonUserNameAndPassword.Bottom + gap;
					indent = ControlRendering.GetIndention(_labelUserName);
					var gutter = ControlRendering.GetGutter(_labelUserName, _textBoxUserName);
					// The label gets a quarter of the width after indent, minus a quarter of the
					// gutter, using integer division. For example, width 400, indent 20 and gutter
					// 8 give 380/4 - 8/4 = 95 - 2 = 93.
					var halfWidth = (ClientSize.Width - indent) / 4 - gutter / 4;
					// The label is shifted down by the height difference between text box and
					// label, so their bottoms line up.
					_labelUserName.SetBounds(indent, top + (_textBoxUserName.Height - _labelUserName.Height), halfWidth, 0,
						BoundsSpecified.Location | BoundsSpecified.Width);
					_textBoxUserName.SetBounds(_labelUserName.Right + gutter, top, width - _labelUserName.Right - gutter, 0,
						BoundsSpecified.Location | BoundsSpecified.Width);

					gap = ControlRendering.GetGap(_labelUserName, _labelPassword);
					top = _textBoxUserName.Bottom + gap;
					indent = ControlRendering.GetIndention(_labelUserName);
					gutter = ControlRendering.GetGutter(_labelUserName, _textBoxUserName);
					halfWidth = (ClientSize.Width - indent) / 4 - gutter / 4;
					_labelPassword.SetBounds(indent, top + (_textBoxPassword.Height - _labelPassword.Height), halfWidth, 0,
						BoundsSpecified.Location | BoundsSpecified.Width);
					// The password box is placed from the user name label's Right edge, so both
					// text boxes start at the same x.
					_textBoxPassword.SetBounds(_labelUserName.Right + gutter, top, width - _labelUserName.Right - gutter,
						0,
						BoundsSpecified.Location | BoundsSpecified.Width);

					gap = ControlRendering.GetGap(_labelPassword, _radioButtonPrompt);
					top = _textBoxPassword.Bottom + gap;
					indent = ControlRendering.GetIndention(_radioButtonPrompt);
					_radioButtonPrompt.SetBounds(indent, top, width - indent, 0, BoundsSpecified.Location | BoundsSpecified.Width);

					gap = ControlRendering.GetGap(_radioButtonPrompt, _promptControlGroup);
					top = _radioButtonPrompt.Bottom + gap;
					indent = ControlRendering.GetIndention(_promptControlGroup);
					_promptControlGroup.SetBounds(indent, top, width - indent, 0, BoundsSpecified.Location | BoundsSpecified.Width);

					gap = ControlRendering.GetGap(_promptControlGroup, _radioButtonNoCredentials);
					top = _promptControlGroup.Bottom + gap;
					indent = ControlRendering.GetIndention(_radioButtonNoCredentials);
					_radioButtonNoCredentials.SetBounds(indent, top, width - indent, _radioButtonNoCredentials.Height,
						BoundsSpecified.Location | BoundsSpecified.Width);
					// A trailing gap is added below the last radio button, so the reported height
					// includes bottom spacing.
					top = _radioButtonNoCredentials.Bottom + gap;


					// The width comes from the control's current Width; the height is the
					// accumulated stack height.
					_cachedLayoutSize = new Size(base.Width, top);


				}
			}

			ResumeLayout(false);
			return _cachedLayoutSize;
		}

		#region ILayoutElement members

		/// <summary>
		/// availableSize is ignored. The desired size comes from the layout at the current client
		/// width, and a cached value is reused when present.
		/// </summary>
		Size ILayoutElement.GetDesiredSize(Size availableSize)
		{
			return DoLayout();
		}

		#endregion


		/// <summary>
		/// Maps the panel mode to its credentials context GUID. Any other mode yields Guid.Empty.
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
				}

				return Guid.Empty;
			}
		}
	}
}
