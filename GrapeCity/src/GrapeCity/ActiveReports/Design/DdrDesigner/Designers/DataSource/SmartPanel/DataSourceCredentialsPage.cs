/*
 * Hosts a smart-panel page where the user picks one of four credential modes for a data source:
 * integrated security, user name and password, a prompt text, or no credentials. Checking a radio
 * button enables the matching text boxes and writes the choice into the data source's prompt
 * property and the keys of the active connection builder. Editing a text box writes just that
 * value. Changes from the connection builder flow the other way: UpdateUI reads the prompt, user,
 * password and integrated-security values back and checks the matching radio button. The shared
 * _suppressUIUpdate flag stops these two directions from feeding each other while a write is in
 * progress.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// Lays its child controls out as one vertical stack and reports that stack's size to the panel
    /// through ILayoutElement.
    /// </summary>
    internal sealed class DataSourceCredentialsPage : DataSourcePageBase, ILayoutElement
    {
        /// <summary>
        /// Values start at 1, so the switches below have no case for a zero value.
        /// </summary>
        private enum CredentialOption
        {
            IntegratedSecurity = 1,
            UserNameAndPassword,
            Prompt,
            NoConredentials
        }

        #region Private Members

        private RadioButtonEx _radioButtonIntegratedSecurity;
        private RadioButtonEx _radioButtonUserNameAndPassword;
        private RadioButtonEx _radioButtonPrompt;
        private RadioButtonEx _radioButtonNoCredentials;
        private TextBoxEx     _textBoxUserName;
        private Label         _labelUserName;
        private TextBoxEx     _textBoxPassword;
        private Label         _labelPassword;
        private TextBoxEx     _textBoxPrompt;
        private LabelEx       _labelPrompt;
        private AssociatedControlGroup _promptControlGroup;
        /// <summary>
        /// Set by DoLayout and cleared by OnLayout, so repeated size queries reuse one layout pass.
        /// </summary>
        private Size _cachedLayoutSize = Size.Empty; // empty size means the cache is invalid
        private bool _isInitialized;
        /// <summary>
        /// True while this page is writing to the connection builder, so UpdateUI ignores the
        /// change events those writes raise.
        /// </summary>
        private bool _suppressUIUpdate;
        /// <summary>
        /// Lets UpdateUI choose between No Credentials and User Name and Password when the
        /// connection has no user, password or integrated security. It starts true, is cleared when
        /// User Name and Password is checked, and is set again only when No Credentials is checked.
        /// </summary>
        private bool _useNoCredentials = true;
        private bool _disposed;
        private readonly DataSourceSmartPanelMode _smartPanelMode;

        #endregion

        #region Constructors

        /// <summary>
        /// The controls are built first so that UpdateUI, which can run from here or from builder
        /// events, always has text boxes to fill.
        /// </summary>
        public DataSourceCredentialsPage(IServiceProvider serviceProvider, PageReportModel.DataSource designItem, DataSourceSmartPanelMode mode)
            : base(serviceProvider, designItem, "Credentials_Panel")
        {
            _smartPanelMode = mode;

            InitializeComponents();

            // NOTE: ConnectionBuilder can be uninitialized here, so we have to subscribe to the Manager events
            AttachConnectionBuilderEvents();
            // Builder replacement arrives through this event, so the page can move its handlers to
            // the new builder. Dispose removes the subscription.
            ConnectionBuilderManager.ConnectionBuilderChanged += OnConnectionBuilderChanged;

            // Not all builders are present immediately (they don't have values until 'test query' apparently).
            // help them out...
            if (AdvancedConnectionBuilder != null && AdvancedConnectionBuilder.ConnectionString.IsConstant)
                UpdateUI();
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// _disposed is set only on an explicit dispose, after both event subscriptions are
        /// removed. base.Dispose runs in all cases, even if unsubscribing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(_disposed)
                return;

            try
            {
                if(disposing)
                {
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

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the child controls, sets their text and handlers, and adds them in top-to-bottom
        /// order. _isInitialized stays false until the end, so DoLayout does nothing before all
        /// controls exist.
        /// </summary>
        private void InitializeComponents()
        {
            _isInitialized = false;

            // Create Child Controls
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

            _radioButtonIntegratedSecurity.Text = Resources.DataSourceSmartPanel.UseWindowsAuthentication;
            _radioButtonIntegratedSecurity.CheckedChanged += OnRadioButtonCheckedChanged;

            _radioButtonUserNameAndPassword.Text = Resources.DataSourceSmartPanel.UseUserNameAndPassword;
            // Checked is set before CheckedChanged is hooked up, so the default choice does not
            // write anything to the connection builder during construction.
            _radioButtonUserNameAndPassword.Checked = true; // this is the default
            _radioButtonUserNameAndPassword.CheckedChanged += OnRadioButtonCheckedChanged;

            _labelUserName.Text = Resources.DataSourceSmartPanel.UserName;
            _labelUserName.AutoSize = true;
            _textBoxUserName.Validated += OnControlValidated;

            _labelPassword.Text = Resources.DataSourceSmartPanel.Password;
            _labelPassword.AutoSize = true;
            _textBoxPassword.Validated += OnControlValidated;
            _textBoxPassword.PasswordChar = '*';

            _radioButtonPrompt.Text = Resources.DataSourceSmartPanel.PromptForCredentials;
            _radioButtonPrompt.CheckedChanged += OnRadioButtonCheckedChanged;

            _labelPrompt.Text = Resources.DataSourceSmartPanel.CredentialsPromptLabel;
            _labelPrompt.AutoSize = true;
            // Six text lines high. It starts disabled because the default mode, user name and
            // password, does not use the prompt.
            _textBoxPrompt.Height = _textBoxPrompt.Font.Height*6;
            _textBoxPrompt.Multiline = true;
            _textBoxPrompt.ScrollBars = ScrollBars.Both;
            _textBoxPrompt.Enabled = false;
            _textBoxPrompt.Validated += OnControlValidated;
            // The prompt label and text box are placed together as one group indented one level,
            // under the Prompt radio button.
            _promptControlGroup = new AssociatedControlGroup(_labelPrompt,
                _textBoxPrompt,
                ServiceProvider) {Indentions = 1};

            _radioButtonNoCredentials.Text = Resources.DataSourceSmartPanel.NoCredentials;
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

            // Passing false skips an immediate layout pass; OnLayout and GetDesiredSize run
            // DoLayout later.
            ResumeLayout(false);
            _isInitialized = true;
        }

        /// <summary>
        /// Each change of mode raises CheckedChanged twice, once for the button that clears and
        /// once for the button that becomes checked. Only the checked one is acted on, so each
        /// change runs SetEnabledState and UpdateLogonInfo once. Only the user-name and
        /// no-credentials branches change _useNoCredentials.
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
            } else if (sender.Equals(_radioButtonNoCredentials))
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
        /// Writes the one value the user just edited: the prompt text to the data source, or the
        /// user name or password to the connection builder. The finally block always calls Update,
        /// whichever control was validated.
        /// </summary>
        private void OnControlValidated(object sender, EventArgs e)
        {
            try
            {
                _suppressUIUpdate = true; // the UI probably needs to be updated, but it'll get handled in 'Finally'
                // The comparison ignores letter case, so an edit that changes only case is not
                // written. A real change is made inside a ComponentUpdate scope on the report and
                // the data sources descriptor.
                if (sender.Equals(_textBoxPrompt)
                    && string.Compare(_textBoxPrompt.Text, DataSource.ConnectionProperties.Prompt, true,
                        System.Globalization.CultureInfo.InvariantCulture) != 0)
                {
                    using (new ComponentUpdate(Report, DataSourcesDescriptor))
                    {
                        DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
                    }
                }

                // An empty user name removes its key from the connection string instead of storing
                // an empty value.
                if (sender.Equals(_textBoxUserName))
                {
                    if(_textBoxUserName.Text == string.Empty)
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
                    else
                        AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetUsernameKey()] = _textBoxUserName.Text;
                }
                else if (sender.Equals(_textBoxPassword))
                {
                    // The password is stored first in every case. An empty password removes its
                    // key and clears SavePassword; any other password sets SavePassword and writes
                    // the password with SetPassword.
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
                // The flag is cleared before Update so that a refresh triggered by Update is not
                // ignored by UpdateUI.
                _suppressUIUpdate = false; // UI updated by Manager.
                AdvancedConnectionBuilder.Update();
            }
        }

        /// <summary>
        /// Refreshes only when the connection string is constant; other connection strings leave
        /// the controls as they are.
        /// </summary>
        private void OnConnectionStringChanged(object sender, EventArgs e)
        {
            if (AdvancedConnectionBuilder.ConnectionString.IsConstant)
                UpdateUI();
        }

        private void OnConnectionPropertyChanged(object sender, EventArgs e)
        {
            UpdateUI();
        }

        /// <summary>
        /// Builds the builder on first use. The 'as' cast in SetActiveConnectionBuilder leaves it
        /// null when the manager's builder does not implement IAdvancedConnectionBuilder, and the
        /// next access tries again.
        /// </summary>
        private IAdvancedConnectionBuilder AdvancedConnectionBuilder
        {
            get
            {
                if (_activeConnectionBuilder == null)
                    SetActiveConnectionBuilder();
                return _activeConnectionBuilder;
            }
        }
        private IAdvancedConnectionBuilder _activeConnectionBuilder;

        /// <summary>
        /// Asks ConnectionBuilderManager.Create for a builder for the data source's current connect
        /// string and data provider, and keeps its builder as the active one. Event handlers are
        /// not moved here; callers do that.
        /// </summary>
        private void SetActiveConnectionBuilder()
        {
            var manager = ConnectionBuilderManager.Create(ServiceProvider, DataSource.ConnectionProperties.ConnectString, DataSource.ConnectionProperties.DataProvider);
            _activeConnectionBuilder = manager.ConnectionBuilder as IAdvancedConnectionBuilder;
        }

        /// <summary>
        /// Removes the handlers from the current builder. It must run before
        /// _activeConnectionBuilder is replaced, or the old builder keeps calling this page.
        /// </summary>
        private void DetachConnectionBuilderEvents()
        {
            if(_activeConnectionBuilder != null)
            {
                _activeConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
                _activeConnectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
            }
        }

        /// <summary>
        /// Creates the builder if there is none, then subscribes only when one exists.
        /// </summary>
        private void AttachConnectionBuilderEvents()
        {
            if (_activeConnectionBuilder == null)
                SetActiveConnectionBuilder();
            if (_activeConnectionBuilder != null)
            {
                _activeConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
                _activeConnectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
            }
        }

        /// <summary>
        /// The order matters: detach from the old builder, create one for the current connection
        /// settings, then attach to the new builder.
        /// </summary>
        private void OnConnectionBuilderChanged(object sender, EventArgs e)
        {
            DetachConnectionBuilderEvents();
            SetActiveConnectionBuilder();
            AttachConnectionBuilderEvents();
        }

        /// <summary>
        /// Loads the data source and connection builder values into the controls and checks the
        /// radio button that matches them. Checking a button raises OnRadioButtonCheckedChanged,
        /// which writes the mode back through UpdateLogonInfo; that method sets _suppressUIUpdate,
        /// so this method is not re-entered.
        /// </summary>
        private void UpdateUI()
        {
            // Set during a write, so reading values back is skipped until the write has finished.
            if (_suppressUIUpdate)
                return;

            // An empty or null prompt shows the resource default text, but the data source keeps
            // its empty prompt until Prompt mode is chosen.
            string prompt = string.IsNullOrEmpty(DataSource.ConnectionProperties.Prompt) ? Resources.CommonSmartPanel.DefaultCredentialsPrompt : DataSource.ConnectionProperties.Prompt;
            _textBoxPrompt.Text = prompt;

            string pwd = AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetPasswordKey()];
            string user = AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetUsernameKey()];

            // The password is shown only when the builder is set to save it; otherwise the box is
            // cleared.
            if (AdvancedConnectionBuilder.SavePassword)
                _textBoxPassword.Text = pwd;
            else
                _textBoxPassword.Text = string.Empty;

            _textBoxUserName.Text = user;

            // A non-empty prompt takes priority over every connection-string setting.
            if (DataSource.ConnectionProperties.Prompt.Length > 0)
                _radioButtonPrompt.Checked = true;
            else
            {
                const string integratedSecurity = "Integrated Security";

                var ib = AdvancedConnectionBuilder;
                var oledbb = ib as OleDbConnectionBuilder;
                // For OLE DB connections, the integrated-security button is enabled only when the
                // builder allows it.
                if (oledbb != null)
                    _radioButtonIntegratedSecurity.Enabled = oledbb.AllowIntegratedSecurity;
                string value = ib[integratedSecurity];
                // "True" or "SSPI", in any letter case, selects integrated security, but only if
                // the data source's IntegratedSecurity flag is also set. An empty value or "False"
                // falls to the branch below. With any other value no button is changed. Example:
                // value "sspi" with the flag clear leaves all buttons as they were.
                if ((string.Compare(value, "True", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    || (string.Compare(value, "SSPI", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                {
                    if (DataSource.ConnectionProperties.IntegratedSecurity)
                        _radioButtonIntegratedSecurity.Checked = true;
                }
                else if (string.IsNullOrEmpty(value) || (string.Compare(value, "False", true, System.Globalization.CultureInfo.InvariantCulture) == 0))
                {
                    // Honestly, we still don't know, and the SP may not have sent us the Credentials flow
                    if (_useNoCredentials && string.IsNullOrEmpty(user) && string.IsNullOrEmpty(pwd))
                    {
                        // With no user and no password, No Credentials is chosen while
                        // _useNoCredentials holds. After the user has chosen User Name and
                        // Password, that mode is kept even when both fields are empty.
                        if (!_radioButtonNoCredentials.Checked)
                            _radioButtonNoCredentials.Checked = true;
                    }
                    else
                    {
                        if (!_radioButtonUserNameAndPassword.Checked)
                            _radioButtonUserNameAndPassword.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Enables only the text boxes the mode uses. Integrated security and no credentials both
        /// disable all three boxes.
        /// </summary>
        private void SetEnabledState(CredentialOption option)
        {
            switch (option)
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
        /// Writes the chosen mode into the data source and the connection builder with
        /// _suppressUIUpdate set, then calls Update in the finally block. Update runs even if a
        /// step throws, and with any option value.
        /// </summary>
        private void UpdateLogonInfo(CredentialOption option)
        {
            _suppressUIUpdate = true;
            try
            {
                switch (option)
                {
                    // Keeps the prompt text and removes all stored credentials and security keys,
                    // so the connection string carries no user, password or integrated security.
                    case CredentialOption.Prompt:
                        DataSource.ConnectionProperties.Prompt = _textBoxPrompt.Text;
                        AdvancedConnectionBuilder.SavePassword = false;
                        AdvancedConnectionBuilder.StorePassword(string.Empty);

                        AdvancedConnectionBuilder.Remove("Integrated Security");
                        AdvancedConnectionBuilder.Remove("Persist Security Info");
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
                        break;
                    // The same clean-up as Prompt, except the prompt is emptied. An empty prompt
                    // is what lets UpdateUI consider non-prompt modes.
                    case CredentialOption.NoConredentials:
                        DataSource.ConnectionProperties.Prompt = string.Empty;
                        AdvancedConnectionBuilder.SavePassword = false;
                        AdvancedConnectionBuilder.StorePassword(string.Empty);

                        AdvancedConnectionBuilder.Remove("Integrated Security");
                        AdvancedConnectionBuilder.Remove("Persist Security Info");
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
                        break;
                    // Removes user and password but keeps a security setting: Integrated Security
                    // is set and Persist Security Info is set to "False".
                    case CredentialOption.IntegratedSecurity:
                        DataSource.ConnectionProperties.Prompt = string.Empty;
                        AdvancedConnectionBuilder.SavePassword = false;
                        AdvancedConnectionBuilder.StorePassword(string.Empty);
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
                        AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetPasswordKey());
                        string integratedSecurityValue = "True"; // More common case
                        // For OLE DB, an existing value other than "True" becomes "SSPI". The test
                        // is case-sensitive. Examples: "SSPI" gives "SSPI", "yes" gives "SSPI",
                        // "true" gives "SSPI", and a blank value or "True" gives "True".
                        if (AdvancedConnectionBuilder is OleDbConnectionBuilder oe)
                        {
                            string isv = oe["Integrated Security"];
                            integratedSecurityValue = !string.IsNullOrWhiteSpace(isv) && isv != integratedSecurityValue
                                ? "SSPI"
                                : integratedSecurityValue;
                        }
                        AdvancedConnectionBuilder["Integrated Security"] = integratedSecurityValue;
                        AdvancedConnectionBuilder["Persist Security Info"] = "False";
                        break;
                    // Removes Integrated Security but leaves Persist Security Info as it was. The
                    // user name is written or removed as in OnControlValidated.
                    case CredentialOption.UserNameAndPassword:
                        DataSource.ConnectionProperties.Prompt = string.Empty;
                        AdvancedConnectionBuilder.Remove("Integrated Security");
                        if (string.IsNullOrEmpty(_textBoxUserName.Text))
                            AdvancedConnectionBuilder.Remove(AdvancedConnectionBuilder.GetUsernameKey());
                        else
                            AdvancedConnectionBuilder[AdvancedConnectionBuilder.GetUsernameKey()] = _textBoxUserName.Text;
                        // The password box value is stored and set even when it is empty.
                        // SavePassword is not changed here.
                        AdvancedConnectionBuilder.StorePassword(_textBoxPassword.Text);
                        AdvancedConnectionBuilder.SetPassword();
                        break;
                    default:
                        // Leave it alone
                        break;
                }
            }
            finally
            {
                _suppressUIUpdate = false;
                AdvancedConnectionBuilder.Update();
            }
        }

        #endregion Private Methods

        #region Overrides

        /// <summary>
        /// Any layout request clears the cached size first, so DoLayout always recomputes the
        /// bounds.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            _cachedLayoutSize = Size.Empty;
            DoLayout();
        }

        #endregion

        #region Layout Methods

        /// <summary>
        /// Stacks the controls from the top. Each control gets its indentation as x, the rest of
        /// the client width as its width, and sits one rendering gap below the previous control.
        /// Heights are not in BoundsSpecified, so every control keeps its own height. The result is
        /// cached until OnLayout clears it; before initialization the empty cache is returned.
        /// </summary>
        private Size DoLayout()
        {
            SuspendLayout();

            // A valid cache means the bounds already match it, so the work is skipped and the
            // cached size is returned.
            if (_isInitialized && _cachedLayoutSize.IsEmpty)
            {
                // radioButtonIntegratedSecurity
                int y = 0;
                int x = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
                int width = ClientSize.Width;
                _radioButtonIntegratedSecurity.SetBounds(x, y, width - x, 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                int gap = LayoutUtils.GetGap(ControlRendering, _radioButtonIntegratedSecurity,
                    _radioButtonUserNameAndPassword);
                y = _radioButtonIntegratedSecurity.Bottom + gap;

                // radioButtonUserNameAndPassword
                x = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
                _radioButtonUserNameAndPassword.SetBounds(x, y, width - x, 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                gap = LayoutUtils.GetGap(ControlRendering, _radioButtonUserNameAndPassword, _labelUserName);
                y = _radioButtonUserNameAndPassword.Bottom + gap;

                // layoutUserName
                x = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
                int gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
                // The label takes a quarter of the usable width, less a quarter of the gutter.
                // Example: client width 400, indentation 0 and gutter 8 give 400/4 - 8/4 = 100 - 2
                // = 98.
                int labelWidth = (ClientSize.Width - x) / 4 - gutter / 4;
                // The label is moved down by the height difference between text box and label, so
                // its bottom lines up with the text box's bottom.
                _labelUserName.SetBounds(x, y + (_textBoxUserName.Height - _labelUserName.Height), labelWidth, 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                _textBoxUserName.SetBounds(_labelUserName.Right + gutter, y, width - (_labelUserName.Right + gutter), 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
                y = _textBoxUserName.Bottom + gap;

                // layoutPassword
                x = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
                // The password row reuses the user-name label's indentation, gutter and right
                // edge, so both text boxes start at the same x and have the same width.
                gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
                labelWidth = (ClientSize.Width - x) / 4 - gutter / 4;
                _labelPassword.SetBounds(x, y + (_textBoxPassword.Height - _labelPassword.Height), labelWidth, 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                _textBoxPassword.SetBounds(_labelUserName.Right + gutter, y, width - (_labelUserName.Right + gutter), 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _radioButtonPrompt);
                y = _textBoxPassword.Bottom + gap;

                // radioButtonPrompt
                x = LayoutUtils.GetIndention(ControlRendering, _radioButtonPrompt);
                _radioButtonPrompt.SetBounds(x, y, width - x, 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                gap = LayoutUtils.GetGap(ControlRendering, _radioButtonPrompt, _promptControlGroup);
                y = _radioButtonPrompt.Bottom + gap;

                // _promptGroup
                x = LayoutUtils.GetIndention(ControlRendering, _promptControlGroup);
                _promptControlGroup.SetBounds(x, y, width - x, 0,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                gap = LayoutUtils.GetGap(ControlRendering, _promptControlGroup, _radioButtonNoCredentials);
                y = _promptControlGroup.Bottom + gap;

                // radioButtonNoCredentials
                x = LayoutUtils.GetIndention(ControlRendering, _radioButtonNoCredentials);
                // Height is passed but ignored, because BoundsSpecified does not include it.
                _radioButtonNoCredentials.SetBounds(x, y, width - x, _radioButtonNoCredentials.Height,
                    BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
                // The gap from the prompt group to this button is reused as bottom padding below
                // the last control.
                y = _radioButtonNoCredentials.Bottom + gap;

                // The width is the control's full Width, not ClientSize.Width; the height is the
                // bottom of the stack plus that padding.
                _cachedLayoutSize = new Size(Width, y);
            }

            ResumeLayout(false);
            return _cachedLayoutSize;
        }

        #endregion

        #region IDesignUserContext

        /// <summary>
        /// Gives each smart-panel mode its own credentials context. Any mode other than the two
        /// listed returns Guid.Empty.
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
                        return Guid.Empty;
                }
            }
        }

        #endregion

        /// <summary>
        /// The constraints are ignored. The size comes from DoLayout, which returns the cached size
        /// when it is still valid.
        /// </summary>
        Size ILayoutElement.GetDesiredSize(Size constraints)
        {
            return DoLayout();
        }
    }
}
