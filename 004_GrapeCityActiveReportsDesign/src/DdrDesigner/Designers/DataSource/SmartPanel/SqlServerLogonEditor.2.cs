/*
 * Keeps a SQL Server logon panel in step with a connection-string builder. Two radio buttons
 * choose Windows (integrated) or SQL authentication, and user name, password and a save-password
 * check box edit the matching keys. Control handlers write to the builder through UpdateLogonInfo
 * and UpdatePropertyValue, and the builder's change events come back through UpdateUI into the
 * controls. The shared _suppressUIUpdate flag stops a write from refilling the controls that made
 * it. WaitForm runs a given action on a BackgroundWorker once it is shown, then sets DialogResult
 * to OK.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Collections;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Picks which keys UpdateLogonInfo writes and whether SetDisabledStates enables the user name,
	/// password and save-password controls.
	/// </summary>
	enum LogonSecurityOption
	{
		UserNameAndPassword,
		IntegratedSecurity
	}

	internal sealed partial class SqlServerLogonEditor : DesignerActionContainer
	{
		/// <summary>
		/// The controls are filled only when the builder's connection string reports IsConstant.
		/// SetInitialSavePasswordState runs after UpdateUI, so the check box ends up showing
		/// whether a password was loaded rather than the SavePassword flag.
		/// </summary>
		public SqlServerLogonEditor(IServiceProvider serviceProvider, SqlConnectionBuilder sqlConnectionBuilder, DataSource dataSource)
			: base(serviceProvider, false)
		{
			_sqlConnectionBuilder = sqlConnectionBuilder ?? throw new ArgumentNullException(nameof(sqlConnectionBuilder));
			_sqlConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			_sqlConnectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
			_dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			InitializeComponents();
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
				SetInitialSavePasswordState();
			}
		}

		/// <summary>
		/// Unsubscribing removes this editor from the builder's event lists. DetachEvents runs
		/// whatever the value of disposing is.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _sqlConnectionBuilder != null)
			{
				_sqlConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
				_sqlConnectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
			}

			DetachEvents();
			base.Dispose(disposing);
		}

		/// <summary>
		/// This runs on every keystroke, not only on Validated. Clearing the box removes the
		/// Password key, because UpdatePropertyValue treats empty text as a removal.
		/// </summary>
		private void OntextBoxPassword_TextChanged(object sender, EventArgs e)
		{
			_sqlConnectionBuilder.StorePassword(_textBoxPassword.Text);
			this.UpdatePropertyValue(_textBoxPassword.Text, "Password");
		}

		/// <summary>
		/// CheckedChanged fires on both buttons when the selection moves. The Checked test lets
		/// only the newly selected button enable or disable the fields and rewrite the logon keys.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			if (sender.Equals(_radioButtonUseSQLAuthentication) && _radioButtonUseSQLAuthentication.Checked)
			{
				if (_radioButtonUseSQLAuthentication.Checked)
				{
					SetDisabledStates(LogonSecurityOption.UserNameAndPassword);
					UpdateLogonInfo(LogonSecurityOption.UserNameAndPassword);
				}
				return;
			}
			else if (sender.Equals(_radioButtonUseWindowsAuthentication) && _radioButtonUseWindowsAuthentication.Checked)
			{
				if (_radioButtonUseWindowsAuthentication.Checked)
				{
					SetDisabledStates(LogonSecurityOption.IntegratedSecurity);
					UpdateLogonInfo(LogonSecurityOption.IntegratedSecurity);
				}
				return;
			}
		}

		/// <summary>
		/// The flag stops change events raised by the write from overwriting the text boxes. It is
		/// cleared before Update, so any events Update raises can still reach UpdateUI.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;
				if (sender.Equals(_textBoxUserName))
					UpdatePropertyValue(_textBoxUserName.Text, "User Id");
				else if (sender.Equals(_textBoxPassword))
					UpdatePropertyValue(_textBoxPassword.Text, "Password");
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
				// When saving is switched on, the stored password is copied into the Password key
				// first, so it is in place once SavePassword is set.
				if (_checkBoxSaveMyPassword.Checked)
				{
					_sqlConnectionBuilder["Password"] = _sqlConnectionBuilder.GetPassword();
				}
				_sqlConnectionBuilder.SavePassword = _checkBoxSaveMyPassword.Checked;
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		/// <summary>
		/// Connection strings that are not constant leave the controls untouched.
		/// </summary>
		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI(true);
			}
		}

		private void OnConnectionPropertyChanged(object sender, EventArgs e)
		{
			UpdateUI(true);
		}

		/// <summary>
		/// With checkLogin false, the control handlers are detached while the fields are filled,
		/// and the radio choice comes from the data source's IntegratedSecurity. With checkLogin
		/// true, the handlers stay attached, so changing a radio button also runs
		/// OnRadioButtonCheckedChanged and rewrites the logon keys.
		/// </summary>
		public void UpdateUI(bool checkLogin = false)
		{
			if (_suppressUIUpdate)
				return;

			if (!checkLogin)
			{
				DetachEvents();
			}
			_textBoxUserName.Text = _sqlConnectionBuilder["User Id"];
			// The Password key wins. A missing or empty key falls back to the password kept by
			// StorePassword.
			if (!string.IsNullOrEmpty(_sqlConnectionBuilder["Password"]))
			{
				_textBoxPassword.Text = _sqlConnectionBuilder["Password"];
			}
			else
			{
				_textBoxPassword.Text = _sqlConnectionBuilder.GetPassword();
			}
			if (_sqlConnectionBuilder.SavePassword)
			{
				_checkBoxSaveMyPassword.Checked = true;
			}
			else
			{
				_checkBoxSaveMyPassword.Checked = false;
			}

			if (!checkLogin)
			{
				if (_dataSource.ConnectionProperties.IntegratedSecurity)
				{
					_radioButtonUseWindowsAuthentication.Checked = true;
				}
				else
				{
					_radioButtonUseSQLAuthentication.Checked = true;
				}
				AttachEvents();
			}
			else
			{

				// The match ignores case. For example, "sspi" selects Windows authentication,
				// while "" or "FALSE" selects SQL authentication. Any other value, such as "yes",
				// leaves the radio buttons as they are.
				var integratedSecurity = _sqlConnectionBuilder["Integrated Security"];
				if ((string.Compare(integratedSecurity, "True", true, CultureInfo.InvariantCulture) == 0) ||
					(string.Compare(integratedSecurity, "SSPI", true, CultureInfo.InvariantCulture) == 0))
				{
					_radioButtonUseWindowsAuthentication.Checked = true;
				}
				else if ((integratedSecurity.Length == 0) || (string.Compare(integratedSecurity, "False", true, CultureInfo.InvariantCulture) == 0))
				{
					if (!_radioButtonUseSQLAuthentication.Checked)
					{
						_radioButtonUseSQLAuthentication.Checked = true;
					}
				}
			}

		}

		/// <summary>
		/// Checks the box only when the password box holds text.
		/// </summary>
		public void SetInitialSavePasswordState()
		{
			_checkBoxSaveMyPassword.Checked = _textBoxPassword.Text.Length > 0;
		}

		private void UpdatePropertyValue(string value, string property)
		{
			var currentValue = _sqlConnectionBuilder[property];
			// Only a value that differs, letter case included, is written. An
			// empty value removes the key instead of storing an empty entry.
			if (string.CompareOrdinal(value, currentValue) != 0)
			{
				if (value == string.Empty)
				{
					_sqlConnectionBuilder.Remove(property);
				}
				else
				{
					_sqlConnectionBuilder[property] = value;
				}
			}
		}

		/// <summary>
		/// The suppress flag keeps builder events raised by each write from refilling the controls
		/// between writes. As a result, the text box values read below stay as they were when the
		/// method started.
		/// </summary>
		private void UpdateLogonInfo(LogonSecurityOption option)
		{
			try
			{
				_suppressUIUpdate = true;
				// Windows authentication removes User Id and Password, sets Integrated Security to
				// True and turns off Persist Security Info.
				if (option == LogonSecurityOption.IntegratedSecurity)
				{
					UpdatePropertyValue(string.Empty, "User Id");
					UpdatePropertyValue(string.Empty, "Password");
					UpdatePropertyValue("True", "Integrated Security");
					UpdatePropertyValue("False", "Persist Security Info");
				}
				else if (option == LogonSecurityOption.UserNameAndPassword)
				{
					UpdatePropertyValue("False", "Integrated Security");
					// Persist Security Info follows the save-password check box.
					string value = _checkBoxSaveMyPassword.Checked ? "True" : "False";

					if (!_checkBoxSaveMyPassword.Checked && _textBoxUserName.Text.Length == 0 && _textBoxPassword.Text.Length == 0)
					{
						value = "False";
					}

					UpdatePropertyValue(value, "Persist Security Info");
					UpdatePropertyValue(_textBoxUserName.Text, "User Id");
					UpdatePropertyValue(_textBoxPassword.Text, "Password");
				}
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		private void SetDisabledStates(LogonSecurityOption option)
		{
			var enabled = option == LogonSecurityOption.UserNameAndPassword;
			_textBoxUserName.Enabled = enabled;
			_textBoxPassword.Enabled = enabled;
			_checkBoxSaveMyPassword.Enabled = enabled;
		}

		/// <summary>
		/// Only a width change triggers a relayout. A change in height alone does not.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			if (_layout.Width != ClientSize.Width) _layout.PerformLayout();
			base.OnResize(e);
		}

		/// <summary>
		/// Returns until _isInitialized is set. Controls are stacked top to bottom: caption, two
		/// radio buttons side by side, user name row, password row, then the check box.
		/// </summary>
		private void DoLayout()
		{
			if (!_isInitialized)
				return;

			using (new SuspendLayoutTransaction(_layout, true))
			{
				_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);

				var boundsSpec = BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width;
				int top = 0;
				int x = LayoutUtils.GetIndention(ControlRendering, _labelLogonCaption);
				int w = ClientSize.Width;
				_labelLogonCaption.SetBounds(x, top, w - x, 0, boundsSpec);
				int gap = LayoutUtils.GetGap(ControlRendering, _labelLogonCaption, _radioButtonUseWindowsAuthentication);
				top = _labelLogonCaption.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _radioButtonUseWindowsAuthentication);
				int groupping = LayoutUtils.GetGutter(ControlRendering, _radioButtonUseWindowsAuthentication, _radioButtonUseSQLAuthentication);
				// Each radio button gets half the indented width minus half the gutter. For
				// example, width 300, indent 10 and gutter 8 give 290 / 2 - 4 = 141.
				var radioButtonW = (ClientSize.Width - x) / 2 - groupping / 2;
				_radioButtonUseWindowsAuthentication.SetBounds(x, top, radioButtonW, 0, boundsSpec);
				_radioButtonUseSQLAuthentication.SetBounds(_radioButtonUseWindowsAuthentication.Right + groupping, top, radioButtonW, 0, boundsSpec);

				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonUseSQLAuthentication, _labelUserName);
				top = _radioButtonUseSQLAuthentication.Bottom + gap;
				x = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				groupping = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
				// Labels start at a quarter of the indented width minus a quarter of the gutter.
				// They are then widened to the wider preferred label width. For example, 290 / 4 -
				// 2 = 70 becomes 85 if one label needs 85.
				var labelW = (ClientSize.Width - x) / 4 - groupping / 4;
				var size = _labelUserName.GetPreferredSize(new Size(Int32.MaxValue, 0));
				var size1 = _labelPassword.GetPreferredSize(new Size(Int32.MaxValue, 0));
				labelW = Math.Max(Math.Max(size.Width, size1.Width), labelW);
				_labelUserName.SetBounds(x, top, labelW, 0, boundsSpec);
				// The text boxes run from the label's right edge plus the gutter to the client's
				// right edge.
				_textBoxUserName.SetBounds(_labelUserName.Right + groupping, top, w - (_labelUserName.Right + groupping), 0, boundsSpec);

				gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
				top = _textBoxUserName.Bottom + gap;
				_labelPassword.SetBounds(x, top, labelW, _labelPassword.Height, boundsSpec);
				_textBoxPassword.SetBounds(_labelUserName.Right + groupping, top, w - (_labelUserName.Right + groupping), 0, boundsSpec);

				gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _checkBoxSaveMyPassword);
				top = _textBoxPassword.Bottom + gap;
				_checkBoxSaveMyPassword.SetBounds(_textBoxPassword.Left, top, w - _textBoxPassword.Left, 0, boundsSpec);

				top = _checkBoxSaveMyPassword.Bottom;
				// The panel height ends at the check box's bottom, so the container grows or
				// shrinks with the content.
				_layout.SetBounds(0, 0, 0, top, BoundsSpecified.Height);
				if (_layout.Width != ClientSize.Width)
					_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
			}
		}

		/// <summary>
		/// Used before UpdateUI fills the controls and during Dispose. Removing a handler that is
		/// not attached does nothing in C#.
		/// </summary>
		private void DetachEvents()
		{
			_radioButtonUseWindowsAuthentication.CheckedChanged -= OnRadioButtonCheckedChanged;
			_radioButtonUseSQLAuthentication.CheckedChanged -= OnRadioButtonCheckedChanged;
			_textBoxUserName.Validated -= OnControlValidated;
			_textBoxPassword.Validated -= OnControlValidated;
			_textBoxPassword.TextChanged -= OntextBoxPassword_TextChanged;
			_checkBoxSaveMyPassword.CheckedChanged -= OnCheckboxCheckedChanged;
		}

		private void _layout_Layout(object sender, LayoutEventArgs e)
		{
			DoLayout();
		}
	}

	#region WaitForm
	internal partial class WaitForm : Form
	{
		public void SetVisibleIcon(bool visible)
		{
			pictureBox1.Visible = visible;
		}
		/// <summary>
		/// The action is only stored here. It runs once the form is shown.
		/// </summary>
		public WaitForm(Action action)
		{
			InitializeComponent();
			_action = action;
			pictureBox1.Image = CommonResources.WaitNotification;
		}

		/// <summary>
		/// The action runs on a worker thread, so it must not touch controls directly. Completion
		/// sets OK without reading args.Error, so an exception thrown by the action still ends with
		/// OK.
		/// </summary>
		private void WaitForm_Shown(object sender, EventArgs e)
		{
			_worker.DoWork += ((object action, System.ComponentModel.DoWorkEventArgs args) =>
			{
				_action();
			});
			_worker.RunWorkerCompleted += ((object worker, System.ComponentModel.RunWorkerCompletedEventArgs args) =>
			{
				DialogResult = DialogResult.OK;
			});
			_worker.RunWorkerAsync();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// TransparencyKey equal to BackColor makes the AliceBlue background see-through, so only
		/// the centred icon shows in a borderless window that stays out of the taskbar.
		/// </summary>
		private void InitializeComponent()
		{
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(292, 262);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// WaitForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.ClientSize = new System.Drawing.Size(292, 262);
			this.Controls.Add(this.pictureBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "WaitForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WaitForm";
			this.TransparencyKey = this.BackColor;
			this.Shown += WaitForm_Shown;
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
	#endregion
}
