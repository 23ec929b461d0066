/*
 * Lets the user edit the logon part of a connection held by an IAdvancedConnectionBuilder: user
 * name, password and whether the password is saved. Data flows both ways. Builder change events
 * refill the controls through UpdateUI and then SetInitialSavePasswordState, while validating a
 * text box or toggling the checkbox writes back to the builder. During each write-back the shared
 * _suppressUIUpdate flag is raised, so a change event the builder raises while being written to
 * leaves the controls untouched. DoLayout stacks the controls vertically, and the resulting size
 * stays cached until the next OnLayout clears it; GetDesiredSize returns that cached size.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class GeneralUserNamePasswordEditor : DesignerActionContainer
	{
		private readonly IAdvancedConnectionBuilder _connectionBuilder;
		private ControlGroupHeadingLabel _labelLogonCaption;
		private LabelEx _labelUserName;
		private TextBoxEx _textBoxUserName;
		private LabelEx _labelPassword;
		private TextBoxEx _textBoxPassword;
		private CheckBoxEx _checkBoxSaveMyPassword;
		private bool _isInitialized;
		public bool _suppressUIUpdate;
		private Size _cachedLayoutSize = Size.Empty;
		public GeneralUserNamePasswordEditor(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder) : base(serviceProvider, false)
		{
			if (connectionBuilder == null)
			{
				throw new ArgumentNullException("connectionBuilder");
			}
			_connectionBuilder = connectionBuilder;
			_connectionBuilder.ConnectionStringChanged += new EventHandler(OnConnectionStringChanged);
			_connectionBuilder.ConnectionPropertyChanged += new EventHandler(OnConnectionPropertyChanged);
			InitializeComponents();
			// The controls are filled from the builder only when its connection string is
			// constant; otherwise they stay empty until a change event arrives.
			if (_connectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
				// This runs after UpdateUI, so it overrides the checkbox value UpdateUI took from
				// Persist Security Info.
				SetInitialSavePasswordState();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_connectionBuilder != null)
				{
					_connectionBuilder.ConnectionStringChanged -= new EventHandler(OnConnectionStringChanged);
					_connectionBuilder.ConnectionPropertyChanged -= new EventHandler(OnConnectionPropertyChanged);
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponents()
		{
			// While false, DoLayout skips positioning, so no layout runs against controls that are
			// still being created.
			_isInitialized = false;
			_labelLogonCaption = new ControlGroupHeadingLabel(ServiceProvider);
			_textBoxUserName = new TextBoxEx(ServiceProvider, null);
			_labelUserName = new LabelEx(ServiceProvider, null);
			_textBoxPassword = new TextBoxEx(ServiceProvider, null);
			_labelPassword = new LabelEx(ServiceProvider, null);
			_checkBoxSaveMyPassword = new CheckBoxEx(ServiceProvider);
			using (new SuspendLayoutTransaction(this))
			{
				this.Controls.Clear();
				_labelLogonCaption.Dock = DockStyle.Top;
				_labelLogonCaption.Text = DataSourceSmartPanel.LogonToServer;
				_labelUserName.Text = DataSourceSmartPanel.UserName;
				_labelUserName.AutoSize = true;
				_labelUserName.TextAlign = ContentAlignment.MiddleRight;
				_labelUserName.Indentions = 1;
				_textBoxUserName.Validated += new EventHandler(OnControlValidated);
				_labelPassword.Text = DataSourceSmartPanel.Password;
				_labelPassword.AutoSize = true;
				_labelPassword.TextAlign = ContentAlignment.MiddleRight;
				_labelPassword.Indentions = 1;
				_textBoxPassword.PasswordChar = '*';
				_textBoxPassword.Validated += new EventHandler(OnControlValidated);
				_checkBoxSaveMyPassword.Text = DataSourceSmartPanel.SaveMyPassword;
				_checkBoxSaveMyPassword.CheckedChanged += new EventHandler(OnCheckboxCheckedChanged);
				this.Controls.Add(_labelLogonCaption);
				this.Controls.Add(_labelUserName);
				this.Controls.Add(_textBoxUserName);
				this.Controls.Add(_labelPassword);
				this.Controls.Add(_textBoxPassword);
				this.Controls.Add(_checkBoxSaveMyPassword);
			}
			_isInitialized = true;
		}

		private void OnControlValidated(object sender, EventArgs e)
		{
			UpdateLogonInfo();
		}

		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			// Unlike a property change, a connection string change refreshes the controls only
			// when the string is constant.
			if (_connectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
				SetInitialSavePasswordState();
			}
		}

		private void OnConnectionPropertyChanged(object sender, EventArgs e)
		{
			UpdateUI();
			SetInitialSavePasswordState();
		}

		/// <summary>
		/// CheckedChanged also fires when UpdateUI or SetInitialSavePasswordState set Checked to a
		/// new value, so those refreshes also push SavePassword to the builder.
		/// </summary>
		private void OnCheckboxCheckedChanged(object sender, EventArgs e)
		{
			try
			{
				_suppressUIUpdate = true;
				_connectionBuilder.SavePassword = _checkBoxSaveMyPassword.Checked;
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		private void UpdateUI()
		{
			if (_suppressUIUpdate)
			{
				return;
			}
			_textBoxUserName.Text = _connectionBuilder["User Id"];
			_textBoxPassword.Text = _connectionBuilder["Password"];
			// The comparison ignores case under the invariant culture, so "true" or "TRUE" checks
			// the box. A missing or null value compares unequal and unchecks it.
			if (string.Compare(_connectionBuilder["Persist Security Info"], "True", true, CultureInfo.InvariantCulture) == 0)
			{
				_checkBoxSaveMyPassword.Checked = true;
			}
			else
			{
				_checkBoxSaveMyPassword.Checked = false;
			}
		}

		private void SetInitialSavePasswordState()
		{
			if (_suppressUIUpdate)
			{
				return;
			}
			// The box ends up checked only when both fields are non-empty. For example, user "sa"
			// with an empty password unchecks it, even if Persist Security Info was True.
			if (_textBoxPassword.Text.Length > 0)
			{
				if (_textBoxUserName.Text.Length > 0)
				{
					_checkBoxSaveMyPassword.Checked = true;
					return;
				}
			}
			_checkBoxSaveMyPassword.Checked = false;
		}

		/// <summary>
		/// Runs on Validated of either text box and writes both keys every time, whichever box
		/// changed.
		/// </summary>
		private void UpdateLogonInfo()
		{
			try
			{
				_suppressUIUpdate = true;
				_connectionBuilder["User Id"] = _textBoxUserName.Text;
				_connectionBuilder["Password"] = _textBoxPassword.Text;
			}
			finally
			{
				_suppressUIUpdate = false;
			}
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			// Clearing the cache forces DoLayout to recompute the positions instead of returning
			// the old size.
			_cachedLayoutSize = Size.Empty;
			DoLayout();
		}

		private Size DoLayout()
		{
			this.SuspendLayout();
			// When not yet initialized or when a size is already cached, nothing moves and the
			// cached value is returned, which is Size.Empty before the first layout.
			if (_isInitialized && _cachedLayoutSize.IsEmpty)
			{
				using (new SuspendLayoutTransaction(this, true))
				{
					int top = 0;
					int indention = LayoutUtils.GetIndention(ControlRendering, _labelLogonCaption);
					int width = this.ClientSize.Width;
					// The height passed as 0 is ignored because BoundsSpecified omits Height, so
					// each control keeps its own height.
					_labelLogonCaption.SetBounds(indention, top, width - indention, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					int gap = LayoutUtils.GetGap(ControlRendering, _labelLogonCaption, _labelUserName);
					top = _labelLogonCaption.Bottom + gap;
					indention = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
					int gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
					// The label column takes a quarter of the width after the indention, minus a
					// quarter of the gutter, using integer division. For example, width 400,
					// indention 10 and gutter 8 give 390/4 - 8/4 = 97 - 2 = 95.
					int labelWidth = (this.ClientSize.Width - indention) / 4 - gutter / 4;
					_labelUserName.SetBounds(indention, top, labelWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					// The text box starts one gutter right of the label and stretches to the right
					// edge.
					_textBoxUserName.SetBounds(_labelUserName.Right + gutter, top, width - (_labelUserName.Right + gutter), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					gap = LayoutUtils.GetGap(ControlRendering, _labelUserName, _labelPassword);
					top = _textBoxUserName.Bottom + gap;
					indention = LayoutUtils.GetIndention(ControlRendering, _labelUserName);
					gutter = LayoutUtils.GetGutter(ControlRendering, _labelUserName, _textBoxUserName);
					labelWidth = (this.ClientSize.Width - indention) / 4 - gutter / 4;
					_labelPassword.SetBounds(indention, top, labelWidth, _labelPassword.Height, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					// The left edge is taken from the user name label, so both text boxes share
					// one column.
					_textBoxPassword.SetBounds(_labelUserName.Right + gutter, top, width - (_labelUserName.Right + gutter), 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					gap = LayoutUtils.GetGap(ControlRendering, _labelPassword, _checkBoxSaveMyPassword);
					top = _textBoxPassword.Bottom + gap;
					// The checkbox lines up under the password box rather than under the labels.
					_checkBoxSaveMyPassword.SetBounds(_textBoxPassword.Left, top, width - _textBoxPassword.Left, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);
					top = _checkBoxSaveMyPassword.Bottom;
					// The height is the checkbox's bottom edge, and the width is the whole
					// control's width.
					_cachedLayoutSize = new Size(this.Width, top);
				}
			}
			this.ResumeLayout(false);
			return _cachedLayoutSize;
		}

		public override Size GetDesiredSize(Size constrainingSize)
		{
			return DoLayout();
		}
	}
}
