/*
 * Edits SQL Server logon settings held in a LoginPasswordViewModel through a panel of radio
 * buttons, text boxes and check boxes. Changes flow both ways. Listen subscriptions push
 * view-model property changes into the controls, and control event handlers write user edits back
 * to the view model. Each handler sets _suppressUiUpdate around its write so that UpdateUi skips
 * reloading the controls during that write. Choosing an authentication mode goes through
 * SetDisabledStates, which enables the user name, password and both check boxes only for
 * user-name-and-password logon. The Listen subscriptions are kept in _disposables and released on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class SqlServerLogonEditor : DesignerActionContainer
	{
		public SqlServerLogonEditor(IServiceProvider serviceProvider, LoginPasswordViewModel viewModel)
			: base(serviceProvider, false)
		{
			// Collects the Listen subscriptions so Dispose can release them; it must exist before
			// the Listen calls below add to it.
			_disposables = new List<IDisposable>();
			_viewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));

			// The controls must exist before the Listen callbacks and UpdateUi reference them.
			InitializeComponents();
			// Each Listen ties one view-model property to a callback that copies the new value
			// into its control; the two authentication properties instead both re-derive the radio
			// buttons.
			_disposables.Add(_viewModel.Listen(x => x.Password, item => _textBoxPassword.Text = item.Password));
			_disposables.Add(_viewModel.Listen(x => x.UserId, item => _textBoxUserName.Text = item.UserId));
			_disposables.Add(_viewModel.Listen(x => x.SavePassword, item => _checkBoxSaveMyPassword.Checked = item.SavePassword));
			_disposables.Add(_viewModel.Listen(x => x.UseWindowsAuthentication, () => UpdateAuthenticationRadioButtons()));
			_disposables.Add(_viewModel.Listen(x => x.UseSqlAuthentication, () => UpdateAuthenticationRadioButtons()));

			// Loads the current view-model values once; _suppressUiUpdate is still false here, so
			// the load is not skipped.
			UpdateUi();
			AttachEvents();
		}

		public bool BlankPasswordVisible
		{
			get => _checkBoxBlankPassword.Visible;
			set => _checkBoxBlankPassword.Visible = value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Subscriptions are released only on a managed dispose, and the list is then
				// cleared so a second call has nothing left to dispose.
				_disposables.ForEach(item => item.Dispose());
				_disposables.Clear();
			}

			// Unhooks the control handlers on both dispose paths, before the base class disposes
			// the child controls.
			DetachEvents();
			base.Dispose(disposing);
		}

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

			// Layout stays suspended until this variable goes out of scope at the end of the
			// method, so the controls below are laid out in one pass.
			using var _ = new SuspendLayoutTransaction(this);

			Controls.Clear();

			_labelLogonCaption.Text = DataSourceSmartPanel.LogonToServer;

			_radioButtonUseWindowsAuthentication.Text = DataSourceSmartPanel.UseWindowsAuthentication;
			_radioButtonUseWindowsAuthentication.MinimumSize = new System.Drawing.Size(0, 34);
			_radioButtonUseWindowsAuthentication.Dock = DockStyle.Top;

			_radioButtonUseSqlAuthentication.Text = DataSourceSmartPanel.UseSqlAuthentication;
			// SQL authentication is the default selection until UpdateUi reads the view model.
			_radioButtonUseSqlAuthentication.Checked = true;
			_radioButtonUseSqlAuthentication.MinimumSize = new System.Drawing.Size(0, 34);
			_radioButtonUseSqlAuthentication.Dock = DockStyle.Top;

			_labelUserName.Text = DataSourceSmartPanel.UserName;
			_labelUserName.Indentions = 2;
			_labelUserName.AutoSize = true;
			_labelUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			_labelUserName.Dock = DockStyle.Left;

			_labelPassword.Text = DataSourceSmartPanel.Password;
			_labelPassword.Indentions = 2;
			_labelPassword.AutoSize = true;
			_labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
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

			// Column 0 is an empty 40-pixel indent, column 1 holds the auto-sized labels, and the
			// text boxes span columns 2 and 3; the bottom row puts the save-password box under the
			// text boxes and the blank-password box beside it in column 3.
			var passworTablePanel = new TableLayoutPanel
			{
				ColumnStyles = {
					new ColumnStyle(SizeType.Absolute, 40F),
					new ColumnStyle(SizeType.AutoSize, 0f),
					new ColumnStyle(SizeType.Percent, 100F),
					new ColumnStyle(SizeType.Percent, 100F)
				},
				RowStyles = { 
					new RowStyle(SizeType.AutoSize),
					new RowStyle(SizeType.AutoSize),
					new RowStyle(SizeType.AutoSize)
				}
			};
			passworTablePanel.SetColumnSpan(_textBoxPassword, 2);
			passworTablePanel.SetColumnSpan(_textBoxUserName, 2);
			passworTablePanel.Controls.Add(_labelUserName, 1, 0);
			passworTablePanel.Controls.Add(_textBoxUserName, 2, 0);
			passworTablePanel.Controls.Add(_labelPassword, 1, 1);
			passworTablePanel.Controls.Add(_textBoxPassword, 2, 1);
			passworTablePanel.Controls.Add(_checkBoxSaveMyPassword, 2, 2);
			passworTablePanel.Controls.Add(_checkBoxBlankPassword, 3, 2);

			// An empty 20-pixel first column indents the two radio buttons, which share row 0.
			var authTablePanel = new TableLayoutPanel
			{
				ColumnStyles = {
					new ColumnStyle(SizeType.Absolute, 20F),
					new ColumnStyle(SizeType.Percent, 100F),
					new ColumnStyle(SizeType.Percent, 100F)
				}
			};
			authTablePanel.Controls.Add(_radioButtonUseWindowsAuthentication, 1, 0);
			authTablePanel.Controls.Add(_radioButtonUseSqlAuthentication, 2, 0);

			Controls.Add(Stack(_labelLogonCaption, authTablePanel, passworTablePanel));
		}

		/// <summary>
		/// Checking blank password empties the view-model password and locks the text box;
		/// unchecking only unlocks the box and leaves the password empty until the user types.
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
		/// Pushes the password on every keystroke, whereas the user name reaches the view model
		/// only on Validated.
		/// </summary>
		private void OntextBoxPassword_TextChanged(object sender, EventArgs e)
		{
			_suppressUiUpdate = true;
			_viewModel.Password = this._textBoxPassword.Text;
			_suppressUiUpdate = false;
		}

		/// <summary>
		/// CheckedChanged fires for the button losing its check as well as for the one gaining it,
		/// and only the newly checked button updates the view model. For example, clicking Windows
		/// first reports the SQL button unchecked, which matches no branch. It then reports the
		/// Windows button checked, which sets UseWindowsAuthentication and disables the credential
		/// controls.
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
						return;
					}
				}

				if (sender.Equals(_radioButtonUseWindowsAuthentication))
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
		/// Validated fires when focus leaves a text box after validation, so the user name is
		/// written to the view model only at that point.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			try
			{
				_suppressUiUpdate = true;
				if (sender.Equals(_textBoxUserName))
				{
					_viewModel.UserId = this._textBoxUserName.Text;
				}
				else if (sender.Equals(_textBoxPassword))
				{
					_viewModel.Password = this._textBoxPassword.Text;
				}
			}
			finally
			{
				_suppressUiUpdate = false;
			}
		}

		private void OnCheckboxCheckedChanged(object sender, EventArgs e)
		{
			try
			{
				_suppressUiUpdate = true;
				_viewModel.SavePassword = this._checkBoxSaveMyPassword.Checked;
			}
			finally
			{
				_suppressUiUpdate = false;
			}
		}

		/// <summary>
		/// Skipped while a handler is writing to the view model, so the values being pushed out are
		/// not read straight back into the controls.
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

		private void UpdateAuthenticationRadioButtons()
		{
			// Windows authentication takes precedence when both flags are true.
			if (_viewModel.UseWindowsAuthentication)
			{
				_radioButtonUseWindowsAuthentication.Checked = true;
				SetDisabledStates(LogonSecurityOption.IntegratedSecurity);
				return;
			}

			// The Checked test avoids re-selecting SQL when it is already selected, and in that
			// case the enabled states are left unchanged. If neither flag is set, the radio
			// buttons are not touched.
			if (_viewModel.UseSqlAuthentication && !_radioButtonUseSqlAuthentication.Checked)
			{
				_radioButtonUseSqlAuthentication.Checked = true;
				SetDisabledStates(LogonSecurityOption.UserNameAndPassword);
			}
		}

		/// <summary>
		/// Any option other than UserNameAndPassword disables all four credential controls.
		/// </summary>
		private void SetDisabledStates(LogonSecurityOption option)
		{
			var isUsernameAndPassword = option == LogonSecurityOption.UserNameAndPassword;

			_textBoxUserName.Enabled = isUsernameAndPassword;
			_textBoxPassword.Enabled = isUsernameAndPassword;
			_checkBoxSaveMyPassword.Enabled = isUsernameAndPassword;
			_checkBoxBlankPassword.Enabled = isUsernameAndPassword;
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
