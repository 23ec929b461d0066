/*
 * Modal dialog that asks for a column count: GetColumnsCount shows it through the IUIService
 * fetched in the constructor and reads the up-down control only when the dialog closes with OK.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal sealed partial class MultipleColumnsDialog : Form
	{
		internal MultipleColumnsDialog(IServiceProvider provider)
		{
			_uiService = provider.GetService(typeof(IUIService)) as IUIService;
			InitializeComponent();
		}

		public int GetColumnsCount()
		{
			if (_uiService.ShowDialog(this) != DialogResult.OK)
			{
				// Zero signals a cancelled dialog; the up-down's minimum of 1 keeps an accepted
				// count from ever being zero.
				return 0;
			}

			return (int) _columnsUpDown.Value;
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				Close();
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MultipleColumnsDialog));
			_okButton = new System.Windows.Forms.Button();
			_cancelButton = new System.Windows.Forms.Button();
			_columnsUpDown = new System.Windows.Forms.NumericUpDown();
			_label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(_columnsUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// _okButton
			// 
			_okButton.AccessibleDescription = null;
			_okButton.AccessibleName = null;
			resources.ApplyResources(_okButton, "_okButton");
			_okButton.BackgroundImage = null;
			_okButton.DialogResult = DialogResult.OK;
			_okButton.Font = null;
			_okButton.Name = "_okButton";
			_okButton.UseVisualStyleBackColor = true;
			// 
			// _cancelButton
			// 
			_cancelButton.AccessibleDescription = null;
			_cancelButton.AccessibleName = null;
			resources.ApplyResources(_cancelButton, "_cancelButton");
			_cancelButton.BackgroundImage = null;
			_cancelButton.DialogResult = DialogResult.Cancel;
			_cancelButton.Font = null;
			_cancelButton.Name = "_cancelButton";
			_cancelButton.UseVisualStyleBackColor = true;
			// 
			// _columnsUpDown
			// 
			_columnsUpDown.AccessibleDescription = null;
			_columnsUpDown.AccessibleName = null;
			resources.ApplyResources(_columnsUpDown, "_columnsUpDown");
			_columnsUpDown.Font = null;
			_columnsUpDown.Minimum = new decimal(new int[] {
			1,
			0,
			0,
			0});
			_columnsUpDown.Name = "_columnsUpDown";
			_columnsUpDown.Value = new decimal(new int[] {
			1,
			0,
			0,
			0});
			// 
			// _label1
			// 
			_label1.AccessibleDescription = null;
			_label1.AccessibleName = null;
			resources.ApplyResources(_label1, "_label1");
			_label1.Font = null;
			_label1.Name = "_label1";
			// 
			// MultipleColumnsDialog
			// 
			this.AcceptButton = _okButton;
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackgroundImage = null;
			this.CancelButton = _cancelButton;
			this.Controls.Add(_label1);
			this.Controls.Add(_columnsUpDown);
			this.Controls.Add(_cancelButton);
			this.Controls.Add(_okButton);
			this.Font = null;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = null;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MultipleColumnsDialog";
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(_columnsUpDown)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
