// Written for the build: the screen of the record deletion that SlpMain's menu opens. Its own screen is
// not in this tree: this one deletes the records of its table from a first to a last number.
using System;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the record deletion.
	/// </summary>
	public class DeleteRange : FormEx
	{
		public SlpClient m_SlpClient;
		public SlpDataTableId m_nTableId;
		private TextBox m_textStart;
		private TextBox m_textEnd;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			m_textStart = new TextBox { Name = "Start" };
			m_textEnd = new TextBox { Name = "End" };
			ButtonEx buttonDelete = new ButtonEx { Text = ResourceManage.GetString("Delete"), AutoSize = true };
			buttonDelete.Click += buttonDelete_Click;
			panel.Controls.AddRange(new Control[] {
				new LabelEx { Text = ResourceManage.GetString("From"), AutoSize = true }, m_textStart,
				new LabelEx { Text = ResourceManage.GetString("To"), AutoSize = true }, m_textEnd, buttonDelete });
			Controls.Add(panel);
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			SlpDbTable table = m_SlpClient.GetTable(m_nTableId);
			long nStart, nEnd;
			if (!long.TryParse(m_textStart.Text, out nStart) || !long.TryParse(m_textEnd.Text, out nEnd)
				|| !table.IsValidRecNo(nStart) || !table.IsValidRecNo(nEnd) || nStart > nEnd)
			{
				MessageBox.Show(ResourceManage.GetString("Please enter a valid range of record numbers."), SlpApp.theApp.sSoftName,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			SlpErrCode nErrCode = table.Delete(nStart, nEnd);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
			}
		}
	}
}
