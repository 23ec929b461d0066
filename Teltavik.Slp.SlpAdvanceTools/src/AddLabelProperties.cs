/*
 * Dialog that asks for a label format number. The caller sets m_LabelSetup and a starting
 * m_nLabelFormatNo before showing it. Load turns the setup's label number limits into the number
 * box's range and shows the starting value, and OK copies the entered number back into
 * m_nLabelFormatNo.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Teltavik.Slp.UI;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools {
	// Add label props dialog.
	public class AddLabelProperties : FormEx {

		public SlpSetupLabel m_LabelSetup;
		public int m_nLabelFormatNo;

		private ButtonEx buttonCancel;
		private ButtonEx buttonOK;
		private NumTextBoxCtrl numFormatNo;
		private LabelTitleEx label2;
		/// Required designer variable.
		private Container components = null;

		public AddLabelProperties() {
			// Required designer support.
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			ResourceManage.ChangeControlText(Controls);
		}

		// Clean up any resources being used.
		protected override void Dispose(bool disposing) {
			if(disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddLabelProperties));
			this.buttonCancel = new ButtonEx();
			this.buttonOK = new ButtonEx();
			this.numFormatNo = new NumTextBoxCtrl();
			this.label2 = new LabelTitleEx();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.BackImage = null;
			this.buttonCancel.ButtonType = ButtonEx.ButtonTypes.Cancel;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Image = ((System.Drawing.Image)(resources.GetObject("buttonCancel.Image")));
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(136, 77);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(62, 30);
			this.buttonCancel.TabIndex = 15;
			this.buttonCancel.Text = "&Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// buttonOK
			// 
			this.buttonOK.BackImage = null;
			this.buttonOK.ButtonType = ButtonEx.ButtonTypes.OK;
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Image = ((System.Drawing.Image)(resources.GetObject("buttonOK.Image")));
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(68, 77);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(62, 30);
			this.buttonOK.TabIndex = 14;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// numFormatNo
			// 
			this.numFormatNo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
			this.numFormatNo.Location = new System.Drawing.Point(162, 21);
			this.numFormatNo.MaximumValue = 999999;
			this.numFormatNo.Name = "numFormatNo";
			this.numFormatNo.Size = new System.Drawing.Size(66, 22);
			this.numFormatNo.TabIndex = 13;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(22, 21);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(134, 36);
			this.label2.TabIndex = 12;
			this.label2.Text = "Format No.";
			// 
			// AddLabelProperties
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(270, 119);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.numFormatNo);
			this.Controls.Add(this.label2);
			this.Font = new System.Drawing.Font("Tahoma", 9F);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AddLabelProperties";
			this.ShowInTaskbar = false;
			this.Text = "New Label Format No";
			this.Load += new System.EventHandler(this.AddLabelProperties_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event handlers.
		private void buttonOK_Click(object sender, EventArgs e) {
			// Only OK writes the field, so after Cancel the caller still sees the value it passed
			// in.
			m_nLabelFormatNo = numFormatNo.NumValue;
		}

		private void AddLabelProperties_Load(object sender, EventArgs e) {
			// m_LabelSetup must be assigned before the form loads, because it is read here without
			// a null check.
			numFormatNo.MinimumValue = m_LabelSetup.m_nMinLabelNo;
			// The upper bound is capped at 999. For example, a setup maximum of 5000 gives a box
			// limit of 999, and a maximum of 300 stays 300.
			if(m_LabelSetup.m_nMaxLabelNo > 999)
				numFormatNo.MaximumValue = 999;
			else
				numFormatNo.MaximumValue = m_LabelSetup.m_nMaxLabelNo;
			// The starting value is applied only after the range is set, so it is shown against
			// the final limits.
			numFormatNo.NumValue = m_nLabelFormatNo;
		}
		#endregion
	}
}
