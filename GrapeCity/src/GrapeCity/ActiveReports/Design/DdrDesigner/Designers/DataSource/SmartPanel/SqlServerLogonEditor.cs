/*
 * A designer panel that edits the logon part of a connection through a SqlConnectionBuilder: a
 * choice between integrated and user-name/password authentication, the two credential boxes and a
 * save-password check box. Edits flow from control events into the builder by key, and the
 * builder's change events flow back through UpdateUI into the controls. _suppressUIUpdate is
 * raised around writes made by the panel so an echoed change event does not overwrite the controls
 * mid-edit. DetachEvents and AttachEvents keep UpdateUI's own assignments from firing the write
 * handlers. DoLayout computes the layout by hand inside an inner panel whose height follows its
 * contents.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using System.Globalization;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class SqlServerLogonEditor : DesignerActionContainer
    {
        private SqlConnectionBuilder _sqlConnectionBuilder;

        private ControlGroupHeadingLabel _labelLogonCaption;
        private RadioButtonEx _radioButtonUseWindowsAuthentication;
        private RadioButtonEx _radioButtonUseSQLAuthentication;
        private LabelEx _labelUserName;
        private TextBoxEx _textBoxUserName;
        private LabelEx _labelPassword;
        private TextBoxEx _textBoxPassword;
        private CheckBoxEx _checkBoxSaveMyPassword;
        private GrapeCity.ActiveReports.PageReportModel.DataSource _dataSource;
        private Panel _layout;
        /// <summary>
        /// Stays false while InitializeComponents builds the controls, so DoLayout does nothing
        /// until every control exists.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// While set, UpdateUI returns at once, so builder change events caused by the panel's own
        /// writes do not push values back into the controls being read.
        /// </summary>
        private bool _suppressUIUpdate;


		/// <summary>
		/// Both the builder and the data source must be non-null. The controls are filled from the
		/// builder only when ConnectionString.IsConstant; otherwise they keep their defaults, with
		/// SQL authentication checked.
		/// </summary>
		public SqlServerLogonEditor(IServiceProvider serviceProvider, SqlConnectionBuilder sqlConnectionBuilder, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) : base(serviceProvider)
        {
            _sqlConnectionBuilder = sqlConnectionBuilder ?? throw new ArgumentNullException("sqlConnectionBuilder");
            _sqlConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
            _sqlConnectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;

            _dataSource = dataSource ?? throw new ArgumentNullException("dataSource");

            InitializeComponents();

            if (_sqlConnectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI();
                // Runs after UpdateUI, so the password box already holds the builder's value. The
                // check box ends checked only when that password is non-empty, and with events
                // attached, a change also sets SavePassword.
                SetInitialSavePasswordState();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing keeps the passed-in builder from calling back into, and holding a
            // reference to, a disposed panel.
            if (disposing && _sqlConnectionBuilder != null)
            {
                _sqlConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
                _sqlConnectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
            }

            DetachEvents();

            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            _isInitialized = false;

            _labelLogonCaption = new ControlGroupHeadingLabel(ServiceProvider);

			_radioButtonUseWindowsAuthentication = new RadioButtonEx(ServiceProvider);
			_radioButtonUseSQLAuthentication = new RadioButtonEx(ServiceProvider);

            _labelUserName = new LabelEx(ServiceProvider);
            _textBoxUserName = new TextBoxEx(ServiceProvider);
            _labelPassword = new LabelEx(ServiceProvider);
            _textBoxPassword = new TextBoxEx(ServiceProvider);
            _checkBoxSaveMyPassword = new CheckBoxEx(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();

                _labelLogonCaption.Text = DataSourceSmartPanel.LogonToServer;

                _radioButtonUseWindowsAuthentication.Text = DataSourceSmartPanel.UseWindowsAuthentication;
                // The handlers hooked here must match AttachEvents and DetachEvents, because
                // UpdateUI(false) removes and re-adds exactly that set; a handler added only here
                // would fire while UpdateUI writes to the controls.
                _radioButtonUseWindowsAuthentication.CheckedChanged += OnRadioButtonCheckedChanged;
                _radioButtonUseWindowsAuthentication.Indentions = 1;
				_radioButtonUseWindowsAuthentication.MinimumSize = new Size(0, 34);

                _radioButtonUseSQLAuthentication.Text = DataSourceSmartPanel.UseSqlAuthentication;
                // SQL authentication is checked before its handler is attached, so this default
                // writes nothing to the builder.
                _radioButtonUseSQLAuthentication.Checked = true;
                _radioButtonUseSQLAuthentication.CheckedChanged += OnRadioButtonCheckedChanged;
                _radioButtonUseSQLAuthentication.Indentions = 1;
				_radioButtonUseSQLAuthentication.MinimumSize = new Size(0, 34);

                _labelUserName.Text = DataSourceSmartPanel.UserName;
                _labelUserName.Indentions = 2;
                _labelUserName.AutoSize = true;
                _labelUserName.TextAlign = ContentAlignment.MiddleRight;

                _textBoxUserName.Validated += OnControlValidated;

                _labelPassword.Text = DataSourceSmartPanel.Password;
                _labelPassword.Indentions = 2;
                _labelPassword.AutoSize = true;
                _labelPassword.TextAlign = ContentAlignment.MiddleRight;

                _textBoxPassword.PasswordChar = '*';
                _textBoxPassword.Validated += OnControlValidated;
                _textBoxPassword.TextChanged += OntextBoxPassword_TextChanged;

                _checkBoxSaveMyPassword.Text = DataSourceSmartPanel.SaveMyPassword;
                _checkBoxSaveMyPassword.CheckedChanged += OnCheckboxCheckedChanged;

                _layout = new Panel
				{
					Margin = Padding.Empty,
					Padding = Padding.Empty,
					Controls = { _labelLogonCaption, _radioButtonUseWindowsAuthentication, _radioButtonUseSQLAuthentication, _labelUserName, _textBoxUserName, _labelPassword, _textBoxPassword, _checkBoxSaveMyPassword }
				};
				// Positions are recomputed on every layout of the inner panel, and OnResize
				// triggers such a layout when the width changes.
				_layout.Layout += (sender, e) => { DoLayout(); };
				_layout.PerformLayout();

                this.Controls.Add(_layout);
            }

            _isInitialized = true;

        }

		/// <summary>
		/// Every keystroke calls StorePassword and also writes the Password key, so the key follows
		/// the box before validation too.
		/// </summary>
		void OntextBoxPassword_TextChanged(object sender, EventArgs e)
		{	
			_sqlConnectionBuilder.StorePassword(_textBoxPassword.Text);
			UpdatePropertyValue(_textBoxPassword.Text, "Password");
		}

		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
        {
			// Both radio buttons share this handler, and only the button that became checked acts,
			// so the uncheck event of the other button is ignored. Enabled states are set before
			// the builder is written.
			if (sender.Equals(_radioButtonUseSQLAuthentication) && _radioButtonUseSQLAuthentication.Checked && _radioButtonUseSQLAuthentication.Checked)
			{
				SetDisabledStates(LogonSecurityOption.UserNameAndPassword);
				UpdateLogonInfo(LogonSecurityOption.UserNameAndPassword);
			}
			else if (sender.Equals(_radioButtonUseWindowsAuthentication) && _radioButtonUseWindowsAuthentication.Checked && _radioButtonUseWindowsAuthentication.Checked)
			{
				SetDisabledStates(LogonSecurityOption.IntegratedSecurity);
				UpdateLogonInfo(LogonSecurityOption.IntegratedSecurity);
			}
        }

		/// <summary>
		/// Writes the validated user name or password. Update is called in the finally block after
		/// the suppression flag is cleared, so if Update raises the builder's change events,
		/// UpdateUI is no longer blocked.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;

				if (sender.Equals(_textBoxUserName))
				{
					UpdatePropertyValue(_textBoxUserName.Text, "User Id");
				}
				else if (sender.Equals(_textBoxPassword))
				{
					UpdatePropertyValue(_textBoxPassword.Text, "Password"); // update as soon as valdated
				}
			}
			finally
			{
				_suppressUIUpdate = false;

				_sqlConnectionBuilder.Update();
			}
		}

        private void OnCheckboxCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                _suppressUIUpdate = true;
				
				// When checked, the Password key is filled from GetPassword before SavePassword is
				// turned on. Unchecking changes only SavePassword and leaves the Password key as
				// it is.
				if (_checkBoxSaveMyPassword.Checked)
					_sqlConnectionBuilder["Password"] = _sqlConnectionBuilder.GetPassword();

				_sqlConnectionBuilder.SavePassword = _checkBoxSaveMyPassword.Checked;
            }
            finally
            {
                _suppressUIUpdate = false;
            }
        }

        private void OnConnectionStringChanged(object sender, EventArgs e)
        {
            // A refresh from ConnectionStringChanged happens only while the connection string is
            // constant. Property changes always refresh, and in both cases the handlers stay
            // attached.
            if (_sqlConnectionBuilder.ConnectionString.IsConstant)
            {
                UpdateUI(true);
            }
        }

        private void OnConnectionPropertyChanged(object sender, EventArgs e)
        {
            UpdateUI(true);
        }

        // update the UI from the sql connection
        public void UpdateUI(bool keepEventsAttached = false)
        {
            // Returns without touching the controls while the panel itself is writing to the
            // builder.
            if (_suppressUIUpdate)
                return;

            // When keepEventsAttached is false, the handlers are removed so the assignments below
            // write nothing back, and the radio choice comes from the data source's
            // IntegratedSecurity flag. When it is true, the handlers stay live and the choice is
            // parsed from the builder's Integrated Security value.
            if (!keepEventsAttached)
                DetachEvents();

            _textBoxUserName.Text = _sqlConnectionBuilder["User Id"];

			// A non-empty Password key wins; otherwise the box shows whatever GetPassword returns.
			if (!string.IsNullOrEmpty(_sqlConnectionBuilder["Password"]))
				_textBoxPassword.Text = _sqlConnectionBuilder["Password"];
			else
				_textBoxPassword.Text = _sqlConnectionBuilder.GetPassword();

			if (_sqlConnectionBuilder.SavePassword)
			{
				_checkBoxSaveMyPassword.Checked = true;
			}
			else
            {
				_checkBoxSaveMyPassword.Checked = false;
			}

			// prevout infinite loop due to data driven design architechture
			if (!keepEventsAttached)
			{
				if (_dataSource.ConnectionProperties.IntegratedSecurity)
					_radioButtonUseWindowsAuthentication.Checked = true;
				else
					_radioButtonUseSQLAuthentication.Checked = true;

				AttachEvents();
			}
			else
			{
				// Example: "True", "true" or "sspi" select Windows authentication; "" or "FALSE"
				// select SQL authentication. Any other value, such as "yes", leaves both radio
				// buttons unchanged.
				var integSecurityValue = _sqlConnectionBuilder["Integrated Security"];

				if (string.Compare(integSecurityValue, bool.TrueString, true, CultureInfo.InvariantCulture) == 0 ||
					string.Compare(integSecurityValue, "SSPI", true, CultureInfo.InvariantCulture) == 0)
				{
					_radioButtonUseWindowsAuthentication.Checked = true;
				}
				else if(integSecurityValue.Length == 0 || string.Compare(integSecurityValue, bool.FalseString, true, CultureInfo.InvariantCulture) == 0)
				{
					//not a sql radio btn is checked or
					// negated case is handled inside the EventHandler for _RadioButtonUseSQLAuthentication
					if (!_radioButtonUseSQLAuthentication.Checked)
					{
						_radioButtonUseSQLAuthentication.Checked = true;
					}
				}
			}
		}
		
		// store the initial Save my password state to see if we should persist the password to the file during Ok button
		// background - we only store the password to the .rdl file if checkbox is checked and not empty.
		public void SetInitialSavePasswordState()
		{
			// Checked exactly when the password box is non-empty.
			_checkBoxSaveMyPassword.Checked = _textBoxPassword.Text.Length > 0 ? true : false;
		}

		
        private void UpdatePropertyValue(string value, string key)
        {
            var oldValue = _sqlConnectionBuilder[key];

            // Equal values, letter case included, count as unchanged and are not written.
            if (string.CompareOrdinal(value, oldValue) == 0 )
                return;

			// An empty value removes the key instead of storing an empty string. For example,
			// clearing the user name box removes User Id, while typing "x" sets User Id to "x".
			if (value == String.Empty)
			{
				_sqlConnectionBuilder.Remove(key);
			}
			else {
				_sqlConnectionBuilder[key] = value;
			}
        }

        private void UpdateLogonInfo(LogonSecurityOption selectedOption)
        {
            try
            {
                // All writes run with UI refresh suppressed, so builder change events cannot reset
                // the boxes whose text is read further down.
                _suppressUIUpdate = true;

                // Integrated security removes User Id and Password, sets Integrated Security to
                // True and sets Persist Security Info to False.
                if (selectedOption == LogonSecurityOption.IntegratedSecurity)
                {					
                    UpdatePropertyValue(string.Empty, "User Id");
					UpdatePropertyValue(string.Empty, "Password");
					UpdatePropertyValue(bool.TrueString, "Integrated Security");
					UpdatePropertyValue(bool.FalseString, "Persist Security Info");
				}

				// User-name/password mode sets Integrated Security to False and takes Persist
				// Security Info from the check box. It then copies both boxes, which removes the
				// key of any box left empty.
				if (selectedOption == LogonSecurityOption.UserNameAndPassword)
				{
					UpdatePropertyValue(bool.FalseString, "Integrated Security");

					// persist security info
					string persistInfo = _checkBoxSaveMyPassword.Checked ? bool.TrueString : bool.FalseString;
					if(!_checkBoxSaveMyPassword.Checked && _textBoxUserName.Text.Length == 0 && _textBoxPassword.Text.Length == 0)
					{
						persistInfo = bool.FalseString;
					}
					UpdatePropertyValue(persistInfo, "Persist Security Info");
					UpdatePropertyValue(_textBoxUserName.Text, "User Id");
					UpdatePropertyValue(_textBoxPassword.Text, "Password");
				}
			}
            finally
            {
                _suppressUIUpdate = false;
            }
        }

        private void SetDisabledStates(LogonSecurityOption selectedOption)
        {
            // The credential boxes and the save check box are enabled only for user-name/password
            // logon.
            bool isSqlAuthentication = selectedOption == LogonSecurityOption.UserNameAndPassword;
            _textBoxUserName.Enabled = isSqlAuthentication;
            _textBoxPassword.Enabled = isSqlAuthentication;
            _checkBoxSaveMyPassword.Enabled = isSqlAuthentication;
        }

        protected override void OnResize(EventArgs e)
        {
            // Only a width change forces a relayout, because every row's width derives from
            // ClientSize.Width while heights come from the controls.
            if (_layout.Width != this.ClientSize.Width)
                _layout.PerformLayout();

            base.OnResize(e);
        }

        private void DoLayout()
        {
            if (_isInitialized == false)
                return;

            // Rows are stacked top to bottom, each y being the previous control's Bottom plus a
            // gap from LayoutUtils. The inner panel is first widened to the client width and
            // finally given the last row's Bottom as its height.
            using (new SuspendLayoutTransaction(_layout, true))
			{
				_layout.SetBounds(0, 0, this.ClientSize.Width, 0, BoundsSpecified.Width);

				const BoundsSpecified bounds = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;

                int x, y, width;

                y = 0;

                x = LayoutUtils.GetIndention(ControlRendering, _labelLogonCaption);
                width = ClientSize.Width - x;

                _labelLogonCaption.SetBounds(x, y, width, 0, bounds);

                int gap = LayoutUtils.GetGap(ControlRendering, _labelLogonCaption, _radioButtonUseWindowsAuthentication);
                y = _labelLogonCaption.Bottom + gap;

                // radio button use windows authentication
                x = LayoutUtils.GetIndention(ControlRendering, _radioButtonUseWindowsAuthentication);
                int gutter = LayoutUtils.GetGutter(ControlRendering, _radioButtonUseWindowsAuthentication, _radioButtonUseSQLAuthentication);
                // Example: client width 400, indent 20 and gutter 10 give each radio button (380 /
                // 2) - 5 = 185 pixels, and the second button starts 10 past the first one's right
                // edge.
                width = ((ClientSize.Width - x) / 2) - (gutter / 2);
                _radioButtonUseWindowsAuthentication.SetBounds(x, y, width, 0, bounds);

                _radioButtonUseSQLAuthentication.SetBounds(_radioButtonUseWindowsAuthentication.Right + gutter, y, width, 0, bounds);
                // end radio button

                gap = LayoutUtils.GetGap(ControlRendering, _radioButtonUseSQLAuthentication, _labelUserName);
                y = _radioButtonUseSQLAuthentication.Bottom + gap;

                // user name, password

                x = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
                gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
                // The label column gets a quarter of the remaining width minus a quarter gutter,
                // but never less than the wider label's preferred width. Example: width 400,
                // indent 40 and gutter 8 give 360 / 4 - 2 = 88.
                width = (ClientSize.Width - x) / 4 - gutter / 4;

                Size size1 = _labelUserName.GetPreferredSize(new Size(Int32.MaxValue, 0));
                Size size2 = _labelPassword.GetPreferredSize(new Size(Int32.MaxValue, 0));

                width = Math.Max(Math.Max(size1.Width, size2.Width), width);

                _labelUserName.SetBounds(x, y, width, 0, bounds);
                // The text boxes run from the label column's right edge plus the gutter to the
                // client's right edge. The password row reuses the user-name label's Right so both
                // boxes line up.
                _textBoxUserName.SetBounds(_labelUserName.Right + gutter, y, ClientSize.Width - (_labelUserName.Right + gutter), 0, bounds);

                gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
                y = _textBoxUserName.Bottom + gap;

                _labelPassword.SetBounds(x, y, width, _labelPassword.Height, bounds);
                _textBoxPassword.SetBounds(_labelUserName.Right + gutter, y, ClientSize.Width - (_labelUserName.Right + gutter), 0, bounds);

                // end user name, password

                gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _checkBoxSaveMyPassword);
                y = _textBoxPassword.Bottom + gap;

                // The check box is aligned under the password box, not under the labels.
                _checkBoxSaveMyPassword.SetBounds(_textBoxPassword.Left, y, ClientSize.Width - _textBoxPassword.Left, 0, bounds);

                y = _checkBoxSaveMyPassword.Bottom;

				// Height is set in a separate call, so each SetBounds call changes only the
				// dimension it names.
				_layout.SetBounds(0, 0, 0, y, BoundsSpecified.Height);

				if (_layout.Width != this.ClientSize.Width)
				{
					_layout.SetBounds(0, 0, this.ClientSize.Width, 0, BoundsSpecified.Width);
				}
			}
        }

        /// <summary>
        /// Must add exactly the handlers that DetachEvents removes, or a handler ends up doubled or
        /// missing after UpdateUI(false).
        /// </summary>
        private void AttachEvents()
        {
            _radioButtonUseWindowsAuthentication.CheckedChanged += OnRadioButtonCheckedChanged;
            _radioButtonUseSQLAuthentication.CheckedChanged += OnRadioButtonCheckedChanged;
            
            _textBoxUserName.Validated += OnControlValidated;
            _textBoxPassword.Validated += OnControlValidated;
			_textBoxPassword.TextChanged += OntextBoxPassword_TextChanged;

            _checkBoxSaveMyPassword.CheckedChanged += OnCheckboxCheckedChanged;
        }

        private void DetachEvents()
        {
			_radioButtonUseWindowsAuthentication.CheckedChanged -= OnRadioButtonCheckedChanged;
			_radioButtonUseSQLAuthentication.CheckedChanged -= OnRadioButtonCheckedChanged;

			_textBoxUserName.Validated -= OnControlValidated;
			_textBoxPassword.Validated -= OnControlValidated;
			_textBoxPassword.TextChanged -= OntextBoxPassword_TextChanged;

			_checkBoxSaveMyPassword.CheckedChanged -= OnCheckboxCheckedChanged;
		}
	}
}
