// Written for the build: the list of the label specifications (ConfigManager's Label Specifications menu).
// The caller reads the table into m_dataTable; the grid shows its rows, and a user who may update
// the table edits, adds and deletes rows there; Save sends the changed rows back through the table.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class LabelSpecificationsListForm : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpDbTable m_table;
		public DataTable m_dataTable;

		private DataGridView dataGridView;
		private ButtonEx buttonSave;
		private ButtonEx buttonClose;

		public LabelSpecificationsListForm()
		{
			dataGridView = new DataGridView();
			buttonSave = new ButtonEx();
			buttonClose = new ButtonEx();
			SuspendLayout();
			dataGridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			dataGridView.Location = new Point(12, 12);
			dataGridView.Size = new Size(560, 340);
			dataGridView.AllowUserToAddRows = false;
			dataGridView.AllowUserToDeleteRows = false;
			dataGridView.ReadOnly = true;
			dataGridView.DataError += new DataGridViewDataErrorEventHandler(dataGridView_DataError);
			buttonSave.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonSave.Location = new Point(416, 362);
			buttonSave.Size = new Size(75, 25);
			buttonSave.Text = ResourceManage.GetString("Save");
			buttonSave.Click += new EventHandler(buttonSave_Click);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.Location = new Point(497, 362);
			buttonClose.Size = new Size(75, 25);
			buttonClose.Text = ResourceManage.GetString("Close");
			buttonClose.DialogResult = DialogResult.Cancel;
			CancelButton = buttonClose;
			ClientSize = new Size(584, 399);
			Controls.AddRange(new Control[] { dataGridView, buttonSave, buttonClose });
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Label Specifications");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			bool bCanUpdate = m_SlpClient != null && m_SlpClient.IsDataUpdateSupported(SlpDataTableId.LabelSpecificationSettings);
			dataGridView.DataSource = m_dataTable;
			dataGridView.ReadOnly = !bCanUpdate;
			dataGridView.AllowUserToAddRows = bCanUpdate;
			dataGridView.AllowUserToDeleteRows = bCanUpdate;
			buttonSave.Enabled = bCanUpdate;
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			dataGridView.EndEdit();
			BindingContext[m_dataTable].EndCurrentEdit();
			SlpErrCode nErr = m_table.Update(m_dataTable);
			if (nErr != SlpErrCode.OK)
				ClientUtils.ShowErrorMessage(nErr);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (m_dataTable != null && m_dataTable.GetChanges() != null
				&& MessageBox.Show(ResourceManage.GetString("MsgSaveChanges"), SlpApp.theApp.sSoftName, MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				buttonSave_Click(this, EventArgs.Empty);
			}
			base.OnFormClosing(e);
		}

		private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			MessageBox.Show(e.Exception.Message, SlpApp.theApp.sSoftName);
		}
	}
}
