/*
 * Binds a SQL Server logon panel to a LoginPasswordViewModel in both directions. The constructor
 * builds the controls and subscribes to view-model changes, so user name, password, save-password
 * and the authentication choice flow into the controls. It pushes the current values once through
 * UpdateUi and only then attaches control events, which write edits back to the view model.
 * Choosing Windows authentication disables the credential controls through SetDisabledStates.
 * Subscriptions are kept in _disposables and are released, together with the control events, when
 * the panel is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class SqlServerLogonEditor : DesignerActionContainer
    {
        /// <summary>
        /// Holds the IDisposable returned by each view-model Listen call, so Dispose can end every
        /// subscription.
        /// </summary>
        private List<IDisposable> _disposables = new List<IDisposable>();
        private ControlGroupHeadingLabel _labelLogonCaption;
        private RadioButtonEx _radioButtonUseWindowsAuthentication;
        private RadioButtonEx _radioButtonUseSqlAuthentication;
        private LabelEx _labelUserName;
        private TextBoxEx _textBoxUserName;
        private LabelEx _labelPassword;
        private TextBoxEx _textBoxPassword;
        private CheckBoxEx _checkBoxBlankPassword;
        private CheckBoxEx _checkBoxSaveMyPassword;
        private readonly ConnectionViewModels.LoginPasswordViewModel _viewModel;
        /// <summary>
        /// Set to true around each write into the view model. Only UpdateUi reads it, and UpdateUi
        /// returns without touching the controls while it is set.
        /// </summary>
        private bool _suppressUiUpdate;

        /// <summary>
        /// Throws ArgumentNullException for a null view model. The listeners are registered after
        /// InitializeComponents because their callbacks write to the controls it creates.
        /// AttachEvents runs after UpdateUi so that the initial Text and Checked assignments raise
        /// no handler and are not written back into the view model.
        /// </summary>
        public SqlServerLogonEditor(IServiceProvider serviceProvider, ConnectionViewModels.LoginPasswordViewModel viewModel) : base(serviceProvider, false)
        {
            _viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            InitializeComponents();
            _disposables.Add(_viewModel.Listen(x => x.Password, x => _textBoxPassword.Text = x.Password));
            _disposables.Add(_viewModel.Listen(x => x.UserId, x => _textBoxUserName.Text = x.UserId));
            _disposables.Add(_viewModel.Listen(x => x.SavePassword, x => _checkBoxSaveMyPassword.Checked = x.SavePassword));
            // Both authentication flags share one callback, which re-reads the two flags, so a
            // change to either one re-syncs the radio buttons.
            _disposables.Add(_viewModel.Listen(x => x.UseWindowsAuthentication, UpdateAuthenticationRadioButtons));
            _disposables.Add(_viewModel.Listen(x => x.UseSqlAuthentication, UpdateAuthenticationRadioButtons));
            UpdateUi();
            AttachEvents();
        }

        /// <summary>
        /// The blank-password check box starts hidden; this property lets the owner show or hide
        /// it.
        /// </summary>
        public bool BlankPasswordVisible
        {
            get { return _checkBoxBlankPassword.Visible; }
            set { _checkBoxBlankPassword.Visible = value; }
        }

        /// <summary>
        /// Subscriptions are released only when disposing is true, but the control events are
        /// detached on every call, before the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.ForEach(disposable => disposable.Dispose());
                _disposables.Clear();
            }

            DetachEvents();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every child control, then lays them out while layout is suspended. The SQL radio
        /// button starts checked, so while no view-model flag is set the credential controls remain
        /// enabled.
        /// </summary>
        private void InitializeComponents()
        {
            _labelLogonCaption = new ControlGroupHeadingLabel(ServiceProvider);
            _radioButtonUseWindowsAuthentication = new RadioButtonEx(ServiceProvider);
            _radioButtonUseSqlAuthentication = new RadioButtonEx(ServiceProvider);
            _labelUserName = new LabelEx(ServiceProvider);
            _textBoxUserName = new TextBoxEx(ServiceProvider);
            _labelPassword = new LabelEx(ServiceProvider);
            _textBoxPassword = new TextBoxEx(ServiceProvider);
            _checkBoxBlankPassword = new CheckBoxEx(ServiceProvider);
            _checkBoxSaveMyPassword = new CheckBoxEx(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _labelLogonCaption.Text = DataSourceSmartPanel.LogonToServer;
                _radioButtonUseWindowsAuthentication.Text = DataSourceSmartPanel.UseWindowsAuthentication;
                _radioButtonUseWindowsAuthentication.MinimumSize = new Size(0, 34);
                _radioButtonUseWindowsAuthentication.Dock = DockStyle.Top;
                _radioButtonUseSqlAuthentication.Text = DataSourceSmartPanel.UseSqlAuthentication;
                _radioButtonUseSqlAuthentication.Checked = true;
                _radioButtonUseSqlAuthentication.MinimumSize = new Size(0, 34);
                _radioButtonUseSqlAuthentication.Dock = DockStyle.Top;
                _labelUserName.Text = DataSourceSmartPanel.UserName;
                _labelUserName.Indentions = 2;
                _labelUserName.AutoSize = true;
                _labelUserName.TextAlign = ContentAlignment.MiddleRight;
                _labelUserName.Dock = DockStyle.Left;
                _labelPassword.Text = DataSourceSmartPanel.Password;
                _labelPassword.Indentions = 2;
                _labelPassword.AutoSize = true;
                _labelPassword.TextAlign = ContentAlignment.MiddleRight;
                _labelPassword.Dock = DockStyle.Left;
                _textBoxPassword.PasswordChar = '*';
                _textBoxPassword.Dock = DockStyle.Top;
                _textBoxUserName.Dock = DockStyle.Top;
                _checkBoxBlankPassword.Text = DataSourceSmartPanel.BlankPassword;
                _checkBoxBlankPassword.Visible = false;
                _checkBoxBlankPassword.AutoSize = true;
                _checkBoxBlankPassword.Dock = DockStyle.Top;
                _checkBoxSaveMyPassword.Text = DataSourceSmartPanel.SaveMyPassword;
                _checkBoxSaveMyPassword.Dock = DockStyle.Top;
                _checkBoxSaveMyPassword.AutoSize = true;
                // The grid has four columns: a 40-pixel indent, auto-sized labels, and two
                // percentage columns. The two text boxes span columns 2 and 3, and row 2 puts
                // save-password under the text boxes and blank-password in column 3.
                var credentialsPanel = new TableLayoutPanel
                {
                    ColumnStyles =
                    {
                        new ColumnStyle(SizeType.Absolute, 40),
                        new ColumnStyle(SizeType.AutoSize),
                        new ColumnStyle(SizeType.Percent, 100),
                        new ColumnStyle(SizeType.Percent, 100)
                    },
                    RowStyles =
                    {
                        new RowStyle(SizeType.AutoSize),
                        new RowStyle(SizeType.AutoSize),
                        new RowStyle(SizeType.AutoSize)
                    }
                };
                credentialsPanel.SetColumnSpan(_textBoxPassword, 2);
                credentialsPanel.SetColumnSpan(_textBoxUserName, 2);
                credentialsPanel.Controls.Add(_labelUserName, 1, 0);
                credentialsPanel.Controls.Add(_textBoxUserName, 2, 0);
                credentialsPanel.Controls.Add(_labelPassword, 1, 1);
                credentialsPanel.Controls.Add(_textBoxPassword, 2, 1);
                credentialsPanel.Controls.Add(_checkBoxSaveMyPassword, 2, 2);
                credentialsPanel.Controls.Add(_checkBoxBlankPassword, 3, 2);
                // Both radio buttons go in one panel after a 20-pixel indent column, so they sit
                // side by side and share a parent.
                var authenticationPanel = new TableLayoutPanel
                {
                    ColumnStyles =
                    {
                        new ColumnStyle(SizeType.Absolute, 20),
                        new ColumnStyle(SizeType.Percent, 100),
                        new ColumnStyle(SizeType.Percent, 100)
                    }
                };
                authenticationPanel.Controls.Add(_radioButtonUseWindowsAuthentication, 1, 0);
                authenticationPanel.Controls.Add(_radioButtonUseSqlAuthentication, 2, 0);
                // Stack receives the caption, the authentication row and the credentials grid, in
                // that order.
                Controls.Add(Stack(_labelLogonCaption, authenticationPanel, credentialsPanel));
            }
        }

        /// <summary>
        /// Checking blank password disables the password box and clears the view-model password.
        /// Unchecking only re-enables the box and does not restore any earlier password.
        /// </summary>
        private void OnBlankPasswordCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                _suppressUiUpdate = true;
                _textBoxPassword.Enabled = !_checkBoxBlankPassword.Checked;
                if (_checkBoxBlankPassword.Checked)
                {
                    _viewModel.Password = string.Empty;
                }
            }
            finally
            {
                _suppressUiUpdate = false;
            }
        }

        /// <summary>
        /// Unlike the user name, which is pushed on Validated, the password is copied to the view
        /// model on every text change, so each keystroke updates Password.
        /// </summary>
        private void OntextBoxPassword_TextChanged(object sender, EventArgs e)
        {
            _suppressUiUpdate = true;
            _viewModel.Password = _textBoxPassword.Text;
            _suppressUiUpdate = false;
        }

        /// <summary>
        /// CheckedChanged fires when a button is unchecked as well as when it is checked, so the
        /// Checked test lets only the newly checked button act. Example: picking Windows
        /// authentication sets UseWindowsAuthentication to true and disables the four credential
        /// controls, while the call for a button that lost its check changes nothing.
        /// </summary>
        private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                _suppressUiUpdate = true;

                if (sender.Equals(_radioButtonUseSqlAuthentication))
                {
                    if (_radioButtonUseSqlAuthentication.Checked)
                    {
                        _viewModel.UseSqlAuthentication = true;
                        SetDisabledStates(LogonSecurityOption.UserNameAndPassword);
                    }
                }
                else if (sender.Equals(_radioButtonUseWindowsAuthentication))
                {
                    if (_radioButtonUseWindowsAuthentication.Checked)
                    {
                        _viewModel.UseWindowsAuthentication = true;
                        SetDisabledStates(LogonSecurityOption.IntegratedSecurity);
                    }
                }
            }
            finally
            {
                _suppressUiUpdate = false;
            }
        }

        /// <summary>
        /// Runs after a text box loses focus and passes validation. The user name reaches the view
        /// model only here, while the password is written here as well as in its TextChanged
        /// handler.
        /// </summary>
        private void OnControlValidated(object sender, EventArgs e)
        {
            try
            {
                _suppressUiUpdate = true;
                if (sender.Equals(_textBoxUserName))
                {
                    _viewModel.UserId = _textBoxUserName.Text;
                }
                else if (sender.Equals(_textBoxPassword))
                {
                    _viewModel.Password = _textBoxPassword.Text;
                }
            }
            finally
            {
                _suppressUiUpdate = false;
            }
        }

        /// <summary>
        /// Copies the save-password state into the view model whenever the box toggles, including
        /// toggles made by the SavePassword listener once events are attached.
        /// </summary>
        private void OnCheckboxCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                _suppressUiUpdate = true;
                _viewModel.SavePassword = _checkBoxSaveMyPassword.Checked;
            }
            finally
            {
                _suppressUiUpdate = false;
            }
        }

        /// <summary>
        /// Pulls all four view-model values into the controls. It is called from the constructor
        /// before AttachEvents and is skipped while a handler is writing to the view model.
        /// </summary>
        private void UpdateUi()
        {
            if (_suppressUiUpdate)
            {
                return;
            }

            _textBoxUserName.Text = _viewModel.UserId;
            _textBoxPassword.Text = _viewModel.Password;
            _checkBoxSaveMyPassword.Checked = _viewModel.SavePassword;
            UpdateAuthenticationRadioButtons();
        }

        /// <summary>
        /// Windows authentication wins when both flags are true. The SQL branch acts only when its
        /// button is not already checked, so at construction, with the SQL button checked by
        /// default, the enabled states stay as they are. When neither flag is set, nothing changes.
        /// </summary>
        private void UpdateAuthenticationRadioButtons()
        {
            if (_viewModel.UseWindowsAuthentication)
            {
                _radioButtonUseWindowsAuthentication.Checked = true;
                SetDisabledStates(LogonSecurityOption.IntegratedSecurity);
            }
            else if (_viewModel.UseSqlAuthentication)
            {
                if (!_radioButtonUseSqlAuthentication.Checked)
                {
                    _radioButtonUseSqlAuthentication.Checked = true;
                    SetDisabledStates(LogonSecurityOption.UserNameAndPassword);
                }
            }
        }

        /// <summary>
        /// UserNameAndPassword enables the user name box, the password box and both check boxes;
        /// any other option disables all four. Visibility is not changed.
        /// </summary>
        private void SetDisabledStates(LogonSecurityOption option)
        {
            var isCredensialsEditorVisible = option == LogonSecurityOption.UserNameAndPassword;
            _textBoxUserName.Enabled = isCredensialsEditorVisible;
            _textBoxPassword.Enabled = isCredensialsEditorVisible;
            _checkBoxSaveMyPassword.Enabled = isCredensialsEditorVisible;
            _checkBoxBlankPassword.Enabled = isCredensialsEditorVisible;
        }

        /// <summary>
        /// Each handler attached here has a matching removal in DetachEvents, and the two lists
        /// must be kept in step.
        /// </summary>
        private void AttachEvents()
        {
            _radioButtonUseWindowsAuthentication.CheckedChanged += OnRadioButtonCheckedChanged;
            _radioButtonUseSqlAuthentication.CheckedChanged += OnRadioButtonCheckedChanged;
            _textBoxUserName.Validated += OnControlValidated;
            _textBoxPassword.Validated += OnControlValidated;
            _textBoxPassword.TextChanged += OntextBoxPassword_TextChanged;
            _checkBoxSaveMyPassword.CheckedChanged += OnCheckboxCheckedChanged;
            _checkBoxBlankPassword.CheckedChanged += OnBlankPasswordCheckedChanged;
        }

        private void DetachEvents()
        {
            _radioButtonUseWindowsAuthentication.CheckedChanged -= OnRadioButtonCheckedChanged;
            _radioButtonUseSqlAuthentication.CheckedChanged -= OnRadioButtonCheckedChanged;
            _textBoxUserName.Validated -= OnControlValidated;
            _textBoxPassword.Validated -= OnControlValidated;
            _textBoxPassword.TextChanged -= OntextBoxPassword_TextChanged;
            _checkBoxSaveMyPassword.CheckedChanged -= OnCheckboxCheckedChanged;
            _checkBoxBlankPassword.CheckedChanged -= OnBlankPasswordCheckedChanged;
        }
    }
}
