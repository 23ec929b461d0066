// Written for the build: the dialog that names the eight sub-labels of a label format
// (ConfigManager's sub-label menu). The names are written into m_SlpLabelFormat only on OK, and
// only a user who may update label formats can change them.
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class EditSubLabelNames : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpLabelFormat m_SlpLabelFormat;

		private Label[] aLabels = new Label[8];
		private TextBox[] aTextBoxes = new TextBox[8];
		private ButtonEx buttonOK;
		private ButtonEx buttonCancel;

		public EditSubLabelNames()
		{
			buttonOK = new ButtonEx();
			buttonCancel = new ButtonEx();
			SuspendLayout();
			for (int i = 0; i < aTextBoxes.Length; i++)
			{
				aLabels[i] = new Label();
				aLabels[i].Location = new Point(12, 16 + i * 28);
				aLabels[i].Size = new Size(90, 20);
				aLabels[i].Text = string.Format(ResourceManage.GetString("Sub-label {0}"), i + 1);
				aTextBoxes[i] = new TextBox();
				aTextBoxes[i].Location = new Point(108, 14 + i * 28);
				aTextBoxes[i].Size = new Size(180, 20);
				Controls.Add(aLabels[i]);
				Controls.Add(aTextBoxes[i]);
			}
			buttonOK.Location = new Point(306, 12);
			buttonOK.Size = new Size(75, 23);
			buttonOK.Text = ResourceManage.GetString("btnOK");
			buttonOK.Click += new EventHandler(buttonOK_Click);
			buttonCancel.Location = new Point(306, 42);
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.Text = ResourceManage.GetString("btnCancel");
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(393, 16 + aTextBoxes.Length * 28);
			Controls.Add(buttonOK);
			Controls.Add(buttonCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Sub-label names");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			string[] aNames = m_SlpLabelFormat.m_aSubLabelNames;
			for (int i = 0; i < aTextBoxes.Length; i++)
				aTextBoxes[i].Text = aNames != null && i < aNames.Length && aNames[i] != null ? aNames[i] : "";
			bool bCanUpdate = m_SlpClient == null || m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelFormat);
			foreach (TextBox textBox in aTextBoxes)
				textBox.ReadOnly = !bCanUpdate;
			buttonOK.Enabled = bCanUpdate;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (m_SlpLabelFormat.m_aSubLabelNames == null || m_SlpLabelFormat.m_aSubLabelNames.Length < aTextBoxes.Length)
				m_SlpLabelFormat.m_aSubLabelNames = new string[aTextBoxes.Length];
			for (int i = 0; i < aTextBoxes.Length; i++)
				m_SlpLabelFormat.m_aSubLabelNames[i] = aTextBoxes[i].Text.Trim();
			DialogResult = DialogResult.OK;
		}
	}
}
