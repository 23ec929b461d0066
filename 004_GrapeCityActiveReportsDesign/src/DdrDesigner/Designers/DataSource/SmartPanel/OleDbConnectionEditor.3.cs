/*
 * Binds the controls of an OLE DB connection editor to a connection builder in both directions.
 * User edits go through UpdatePropertyValue into builder keys, and builder change events come back
 * through UpdateUI to refill the controls. The _suppressUIUpdate flag is raised around every write
 * so those events don't overwrite the controls while a value is being stored. The password is kept
 * in the builder apart from the connection string, and is written into the string only when saving
 * it is allowed. DoLayout places every control by hand, stacking rows top-down whenever the
 * _layout panel lays out.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.Common;
using GrapeCity.ActiveReports.Chart.Win.DataSource;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed partial class OleDbConnectionEditor : DesignerActionContainer
	{
		/// <summary>
		/// Subscribes to the builder's events before the controls are created, then fills the
		/// controls only when the connection string is constant.
		/// </summary>
		public OleDbConnectionEditor(IServiceProvider serviceProvider, OleDbConnectionBuilder oleDbConnectionBuilder, PageReportModel.DataSource dataSource)
			: base(serviceProvider, false)
		{
			_passwordKey = "Password";
			_oleDbConnectionBuilder = oleDbConnectionBuilder ?? throw new ArgumentNullException(nameof(oleDbConnectionBuilder));
			_oleDbConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			_oleDbConnectionBuilder.ConnectionPropertyChanged += OnConnectionPropertyChanged;
			_dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			InitializeComponents();
			if (_oleDbConnectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
				// Runs after UpdateUI because it reads the password text that UpdateUI has just
				// put in the box.
				SetInitialSavePasswordState();
			}
		}

		/// <summary>
		/// Unhooks both builder events so that the builder's delegates no longer reference this
		/// editor or reach its disposed controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_oleDbConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
				_oleDbConnectionBuilder.ConnectionPropertyChanged -= OnConnectionPropertyChanged;
			}
			base.Dispose(disposing);
		}

		private void OnTextBoxPassword_TextChanged(object sender, EventArgs e)
		{
			// Stores every keystroke in the builder; UpdatePropertyValue then copies it into the
			// connection string only when SavePassword is on, and otherwise just stores it again.
			_oleDbConnectionBuilder.StorePassword(_textBoxPassword.Text);
			UpdatePropertyValue(_textBoxPassword.Text, _oleDbConnectionBuilder.GetPasswordKey());
		}

		private void OnDbProviderChanged(object sender, EventArgs e)
		{
			// Only these two provider names turn on the file button; any other name leaves it
			// hidden and integrated security enabled.
			bool isAccess = _oleDbProviderComboBox.Text == "Microsoft.Jet.OLEDB.4.0";
			bool isAce = _oleDbProviderComboBox.Text == "Microsoft.ACE.OLEDB.12.0";
			// Removes one of the two password keys depending on the chosen provider: plain
			// "Password" for the two named providers, and "Jet OLEDB:Database Password" for all
			// others.
			_oleDbConnectionBuilder.Remove((isAccess || isAce) ? "Password" : "Jet OLEDB:Database Password");
			_radioButtonIntegratedSecurity.Enabled = true;
			_buttonFileName.Visible = false;
			if (isAccess)
			{
				_buttonFileName.Visible = true;
				_openDialog.Filter = DataSourceSmartPanel.MdbFileDialogFilter;
				// Only the first provider name also forces user name and password logon; the
				// second keeps integrated security available.
				DisableIntegratedSecurity();
			}
			else if (isAce)
			{
				_buttonFileName.Visible = true;
				_openDialog.Filter = DataSourceSmartPanel.AceFileDialogFilter;
			}
		}

		/// <summary>
		/// Switches the radio buttons and the data source model to user name and password together,
		/// then rewrites the logon keys so the connection string matches.
		/// </summary>
		private void DisableIntegratedSecurity()
		{
			_radioButtonIntegratedSecurity.Enabled = false;
			_radioButtonIntegratedSecurity.Checked = false;
			_radioButtonUseUserNameAndPassword.Checked = true;
			_dataSource.ConnectionProperties.IntegratedSecurity = false;
			UpdateLogonInfo(LogonSecurityOption.UserNameAndPassword);
		}

		/// <summary>
		/// Both radio buttons share this handler, and it acts only for the one that became checked,
		/// so the logon keys are rewritten once per switch.
		/// </summary>
		private void OnRadioButtonCheckedChanged(object sender, EventArgs e)
		{
			if (sender.Equals(_radioButtonUseUserNameAndPassword) && _radioButtonUseUserNameAndPassword.Checked && _radioButtonUseUserNameAndPassword.Checked)
			{
				SetDisabledStates(LogonSecurityOption.UserNameAndPassword);
				UpdateLogonInfo(LogonSecurityOption.UserNameAndPassword);
			}
			else if (sender.Equals(_radioButtonIntegratedSecurity) && _radioButtonIntegratedSecurity.Checked && _radioButtonIntegratedSecurity.Checked)
			{
				SetDisabledStates(LogonSecurityOption.IntegratedSecurity);
				UpdateLogonInfo(LogonSecurityOption.IntegratedSecurity);
			}
		}

		/// <summary>
		/// Maps the control that lost focus to its connection-string key; the user name and
		/// password keys come from the builder rather than being fixed strings.
		/// </summary>
		private void OnControlValidated(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;
				if (sender.Equals(_oleDbProviderComboBox))
					UpdatePropertyValue(_oleDbProviderComboBox.Text, "Provider");
				else if (sender.Equals(_textBoxServerFileName))
					UpdatePropertyValue(_textBoxServerFileName.Text, "Data Source");
				else if (sender.Equals(_textBoxLocation))
					UpdatePropertyValue(_textBoxLocation.Text, "Location");
				else if (sender.Equals(_textBoxUserName))
					UpdatePropertyValue(_textBoxUserName.Text, _oleDbConnectionBuilder.GetUsernameKey());
				else if (sender.Equals(_textBoxPassword))
					UpdatePropertyValue(_textBoxPassword.Text, _oleDbConnectionBuilder.GetPasswordKey());
				else if (sender.Equals(_initialCatalogComboBox))
					UpdatePropertyValue(_initialCatalogComboBox.Text, "Initial Catalog");
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		private void OnAllowSavingPasswordCheckedChanged(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;
				if (_checkBoxAllowSavingPassword.Checked)
				{
					// The saved password comes from GetPassword, which holds the value typed while
					// saving was off, so turning saving on restores it into the string.
					_oleDbConnectionBuilder[_oleDbConnectionBuilder.GetPasswordKey()] = _oleDbConnectionBuilder.GetPassword();
					_oleDbConnectionBuilder["Persist Security Info"] = bool.TrueString;
				}
				else
				{
					_oleDbConnectionBuilder.Remove(_oleDbConnectionBuilder.GetPasswordKey());
					_oleDbConnectionBuilder.Remove("Persist Security Info");
				}
				_oleDbConnectionBuilder.SavePassword = _checkBoxAllowSavingPassword.Checked;
			}
			finally
			{
				_suppressUIUpdate = false;
				// Called after the flag is cleared, so any change notification it triggers can
				// refill the controls.
				_oleDbConnectionBuilder.Update();
			}
		}

		private void OnBlankPasswordCheckedChanged(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;
				// Unchecking only re-enables the box; no earlier password is restored.
				_textBoxPassword.Enabled = !_checkBoxBlankPassword.Checked;
				if (_checkBoxBlankPassword.Checked)
				{
					// Clearing the box raises TextChanged, which stores the empty password; the
					// key is then also set to empty directly.
					_textBoxPassword.Text = string.Empty;
					_oleDbConnectionBuilder[_oleDbConnectionBuilder.GetPasswordKey()] = string.Empty;
				}
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			// A non-constant connection string leaves the controls as they are.
			if (_oleDbConnectionBuilder.ConnectionString.IsConstant)
				UpdateUI();
		}

		private void OnConnectionPropertyChanged(object sender, EventArgs e)
		{
			UpdateUI();
		}

		/// <summary>
		/// Refills every control from the builder unless a write is in progress. For logon, the
		/// model's IntegratedSecurity flag wins. Otherwise an "Integrated Security" value of True
		/// or SSPI in any case (e.g. "sspi") checks the integrated radio, an empty or False value
		/// checks user name and password, and any other value leaves both radios unchanged.
		/// </summary>
		private void UpdateUI()
		{
			if (_suppressUIUpdate)
			{
				return;
			}
			_textBoxServerFileName.Text = _oleDbConnectionBuilder["Data Source"];
			_textBoxLocation.Text = _oleDbConnectionBuilder["Location"];
			_textBoxUserName.Text = _oleDbConnectionBuilder[_oleDbConnectionBuilder.GetUsernameKey()];
			if (_dataSource.ConnectionProperties.IntegratedSecurity)
			{
				_radioButtonIntegratedSecurity.Checked = true;
			}
			else
			{
				string integratedSecurity = _oleDbConnectionBuilder["Integrated Security"];
				if (string.Compare(integratedSecurity, bool.TrueString, true, System.Globalization.CultureInfo.InvariantCulture) == 0
					|| string.Compare(integratedSecurity, "SSPI", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					_radioButtonIntegratedSecurity.Checked = true;
				}
				else if (integratedSecurity.Length == 0 || string.Compare(integratedSecurity, bool.FalseString, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					if (!_radioButtonUseUserNameAndPassword.Checked)
						_radioButtonUseUserNameAndPassword.Checked = true;
				}
			}
			// Reads GetPassword rather than the key, so a password that isn't saved in the string
			// is still shown.
			_textBoxPassword.Text = _oleDbConnectionBuilder.GetPassword();
			_initialCatalogComboBox.Text = _oleDbConnectionBuilder["Initial Catalog"];
				
			if (_oleDbConnectionBuilder.SavePassword)
			{
				if (!_checkBoxAllowSavingPassword.Checked)
					_checkBoxAllowSavingPassword.Checked = true;
			}
			else if (_checkBoxAllowSavingPassword.Checked)
			{
				_checkBoxAllowSavingPassword.Checked = false;
			}
			_oleDbProviderComboBox.Text = _oleDbConnectionBuilder["Provider"];
		}
		/// <summary>
		/// Checks the save box only when a password is present, e.g. an empty box leaves saving
		/// off.
		/// </summary>
		public void SetInitialSavePasswordState() =>
			_checkBoxAllowSavingPassword.Checked = _textBoxPassword.Text.Length > 0;

		/// <summary>
		/// Compares case-insensitively with the current value and writes nothing when they match,
		/// e.g. "C:\a.mdb" against "c:\A.MDB". While SavePassword is off, a password is only stored
		/// in the builder and never enters the string. An empty value for any other key removes
		/// that key and calls Update instead of storing an empty entry.
		/// </summary>
		private void UpdatePropertyValue(string value, string key)
		{
			string oldValue = _oleDbConnectionBuilder[key];
			if (string.Compare(value, oldValue, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return;
			}
			if (key == _oleDbConnectionBuilder.GetPasswordKey())
			{
				if (!_oleDbConnectionBuilder.SavePassword)
				{
					_oleDbConnectionBuilder.StorePassword(value);
					return;
				}
			}
			else if (value == string.Empty)
			{
				_oleDbConnectionBuilder.Remove(key);
				_oleDbConnectionBuilder.Update();
				return;
			}
			// Reached for non-empty values and for passwords while saving is on; an empty password
			// is therefore written as an empty entry, not removed.
			_oleDbConnectionBuilder[key] = value;
		}

		/// <summary>
		/// Enables the user name, password and both check boxes only for the user name and password
		/// option.
		/// </summary>
		private void SetDisabledStates(LogonSecurityOption selectedOption)
		{
			bool flag = selectedOption == LogonSecurityOption.UserNameAndPassword;
			_textBoxUserName.Enabled = flag;
			_textBoxPassword.Enabled = flag;
			_checkBoxBlankPassword.Enabled = flag;
			_checkBoxAllowSavingPassword.Enabled = flag;
		}

		/// <summary>
		/// With integrated security, the user name is removed, the password is cleared, Integrated
		/// Security becomes SSPI and Persist Security Info becomes False. With user name and
		/// password, the text boxes are copied in and Integrated Security is removed through the
		/// empty-value path.
		/// </summary>
		private void UpdateLogonInfo(LogonSecurityOption selectedOption)
		{
			try
			{
				_suppressUIUpdate = true;
				if (selectedOption == LogonSecurityOption.IntegratedSecurity)
				{
					UpdatePropertyValue(string.Empty, _oleDbConnectionBuilder.GetUsernameKey());
					UpdatePropertyValue(string.Empty, _oleDbConnectionBuilder.GetPasswordKey());
					UpdatePropertyValue("SSPI", "Integrated Security");
					UpdatePropertyValue(bool.FalseString, "Persist Security Info");
				}
				else if (selectedOption == LogonSecurityOption.UserNameAndPassword)
				{
					UpdatePropertyValue(_textBoxUserName.Text, _oleDbConnectionBuilder.GetUsernameKey());
					UpdatePropertyValue(_textBoxPassword.Text, _oleDbConnectionBuilder.GetPasswordKey());
					UpdatePropertyValue(string.Empty, "Integrated Security");
				}
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			// Relayout runs only when the width changes, because DoLayout sets the panel height
			// itself.
			if (_layout.Width != ClientSize.Width)
				_layout.PerformLayout();
			base.OnResize(e);
		}

		/// <summary>
		/// Does nothing until _isInitialized is set. Each row's top is the previous control's
		/// bottom plus a LayoutUtils gap, and labels take a quarter of the width minus a quarter
		/// gutter. For example, with width 400, indent 8 and gutter 8, a label is 392/4 - 8/4 = 96
		/// wide, and its text box starts at 8 + 96 + 8 = 112 and is 288 wide.
		/// </summary>
		private void DoLayout()
		{
			if (!_isInitialized)
			{
				return;
			}
			using (new SuspendLayoutTransaction(_layout, true))
			{
				_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
				BoundsSpecified boundsSpecified = BoundsSpecified.Location | BoundsSpecified.Width;
				int num;
				int num2 = ClientSize.Width;
				num = 0;
				int indention = LayoutUtils.GetIndention(ControlRendering, _oleDbProviderControlGroup);
				int width = ClientSize.Width;
				_oleDbProviderControlGroup.SetBounds(indention, num, width - indention, _oleDbProviderControlGroup.GetDesiredSize(Size).Height, boundsSpecified | BoundsSpecified.Height);
				int gap = LayoutUtils.GetGap(ControlRendering, _oleDbProviderControlGroup, _labelServerFileNameCaption);
				num = _oleDbProviderControlGroup.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _labelServerFileNameCaption);
				_labelServerFileNameCaption.SetBounds(indention, num, width - indention, 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _labelServerFileNameCaption, _labelServerFileName);
				num = _labelServerFileNameCaption.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _labelServerFileName);
				int gutter = LayoutUtils.GetGutter(ControlRendering, _labelServerFileName, _textBoxServerFileName);
				int width2 = (ClientSize.Width - indention) / 4 - gutter / 4;
				_labelServerFileName.SetBounds(indention, num, width2, 0, boundsSpecified);
				// The button is a fixed 30 pixels at the right edge, and its height is copied from
				// the text box first, so the vertical offset term is zero. The text box gives up
				// half a gutter plus the button width only while the button is visible.
				int fileButtonWidth = 30;
				_buttonFileName.Height = _textBoxServerFileName.Height;
				_buttonFileName.SetBounds(num2 - fileButtonWidth, num + (_textBoxServerFileName.Height - _buttonFileName.Height) / 2, fileButtonWidth, _textBoxServerFileName.Height, boundsSpecified);
				_textBoxServerFileName.SetBounds(_labelServerFileName.Right + gutter, num, num2 - (_labelServerFileName.Right + gutter) - (_buttonFileName.Visible ? gutter / 2 + _buttonFileName.Width : 0), 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _labelServerFileName, _labelLocation);
				num = _textBoxServerFileName.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _labelLocation);
				gutter = LayoutUtils.GetGutter(ControlRendering, _labelLocation, _textBoxLocation);
				width2 = (ClientSize.Width - indention) / 4 - gutter / 4;
				_labelLocation.SetBounds(indention, num, width2, 0, boundsSpecified);
				// Uses the file-name label's right edge so that both text boxes share one column.
				_textBoxLocation.SetBounds(_labelServerFileName.Right + gutter, num, num2 - (_labelServerFileName.Right + gutter), 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _labelLocation, _labelLogonCaption);
				num = _textBoxLocation.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _labelLogonCaption);
				_labelLogonCaption.SetBounds(indention, num, num2, 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _labelLogonCaption, _radioButtonIntegratedSecurity);
				num = _labelLogonCaption.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _radioButtonIntegratedSecurity);
				_radioButtonIntegratedSecurity.SetBounds(indention, num, num2, 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonIntegratedSecurity, _radioButtonUseUserNameAndPassword);
				num = _radioButtonIntegratedSecurity.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _radioButtonUseUserNameAndPassword);
				_radioButtonUseUserNameAndPassword.SetBounds(indention, num, num2, 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _radioButtonUseUserNameAndPassword, _labelUserName);
				num = _radioButtonUseUserNameAndPassword.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
				width2 = (ClientSize.Width - indention) / 4 - gutter / 4;
				// Offsets the label by the height difference so its bottom lines up with the text
				// box.
				_labelUserName.SetBounds(indention, num + (_textBoxUserName.Height - _labelUserName.Height), width2, 0, boundsSpecified);
				_textBoxUserName.SetBounds(_labelUserName.Right + gutter, num, num2 - (_labelUserName.Right + gutter), 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
				num = _textBoxUserName.Bottom + gap;
				// Reuses the user name label's indent, gutter and right edge so the password row
				// lines up with the user name row.
				indention = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
				gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
				width2 = (ClientSize.Width - indention) / 4 - gutter / 4;
				_labelPassword.SetBounds(indention, num + (_textBoxPassword.Height - _labelPassword.Height), width2, 0, boundsSpecified);
				_textBoxPassword.SetBounds(_labelUserName.Right + gutter, num, num2 - (_labelUserName.Right + gutter), 0, boundsSpecified);
				gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _checkBoxBlankPassword);
				num = _textBoxPassword.Bottom + gap;
				// Measures at unlimited width to get single-line widths. The blank-password box
				// gets 4 extra pixels, and the save box sits beside it when the remaining width is
				// at least its preferred width. For example, at width 400 a blank box starting at
				// 112 with width 84 ends at 196, leaving 196 after an 8 pixel gutter; otherwise
				// both boxes stack at full width.
				Size preferredSize = _checkBoxBlankPassword.GetPreferredSize(new Size(int.MaxValue, 0));
				Size preferredSize2 = _checkBoxAllowSavingPassword.GetPreferredSize(new Size(int.MaxValue, 0));
				gutter = LayoutUtils.GetGutter(ControlRendering, _checkBoxBlankPassword, _checkBoxAllowSavingPassword);
				_checkBoxBlankPassword.SetBounds(_textBoxPassword.Left, num, preferredSize.Width + 4, 0, boundsSpecified);
				if (num2 - (_checkBoxBlankPassword.Right + gutter) >= preferredSize2.Width)
				{
					_checkBoxAllowSavingPassword.SetBounds(_checkBoxBlankPassword.Right + gutter, num, num2 - (_checkBoxBlankPassword.Right + gutter), 0, boundsSpecified);
				}
				else
				{
					_checkBoxBlankPassword.SetBounds(_textBoxPassword.Left, num, num2, 0, boundsSpecified);
					gap = LayoutUtils.GetGap(ControlRendering, _textBoxPassword, _checkBoxBlankPassword);
					num = _checkBoxBlankPassword.Bottom + gap;
					_checkBoxAllowSavingPassword.SetBounds(_textBoxPassword.Left, num, num2, 0, boundsSpecified);
				}
				gap = LayoutUtils.GetGap(ControlRendering, _checkBoxAllowSavingPassword, _checkBoxBlankPassword);
				num = _checkBoxAllowSavingPassword.Bottom + gap;
				indention = LayoutUtils.GetIndention(ControlRendering, _initialCatalogControlGroup);
				_initialCatalogControlGroup.SetBounds(indention, num, num2, _initialCatalogControlGroup.GetDesiredSize(Size).Height, boundsSpecified | BoundsSpecified.Height);
				num = _initialCatalogControlGroup.Bottom;
				// Sets the panel height to the bottom of the last group so the container follows
				// its content; the width is reapplied only if something changed it.
				_layout.SetBounds(0, 0, 0, num, BoundsSpecified.Height);
				if (_layout.Width != ClientSize.Width)
					_layout.SetBounds(0, 0, ClientSize.Width, 0, BoundsSpecified.Width);
			}
		}

		private void OnServerFileNameButtonClick(object sender, EventArgs e)
		{
			if (_openDialog.ShowDialog(this) == DialogResult.OK)
			{
				_textBoxServerFileName.Text = _openDialog.FileName;
				// Called directly because setting Text in code does not raise Validated, so
				// without it the chosen file would never reach "Data Source".
				OnControlValidated(_textBoxServerFileName, EventArgs.Empty);
			}
		}

		private void OnLayoutLayout(object sender, LayoutEventArgs e)
		{
			// DoLayout runs on every layout pass of _layout, which OnResize triggers when the
			// width changes.
			DoLayout();
		}
	}
}
