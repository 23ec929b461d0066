// Written for the build: the screen of the record deletion that SlpMain's menu opens. Its own screen is
// not in this tree: this one deletes the records of the table MainForm names whose numbers lie in the range
// given, through the table's Delete(start, end).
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
		public NumericUpDown m_numStart = new NumericUpDown { Maximum = int.MaxValue, Width = 90 };
		public NumericUpDown m_numEnd = new NumericUpDown { Maximum = int.MaxValue, Width = 90 };

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ButtonEx buttonDelete = new ButtonEx { Text = ResourceManage.GetString("Delete"), AutoSize = true };
			buttonDelete.Click += buttonDelete_Click;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { m_numStart, m_numEnd, buttonDelete });
			Controls.Add(panel);
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			SlpDbTable table = m_SlpClient.GetTable(m_nTableId);
			long nStart = (long)m_numStart.Value;
			long nEnd = (long)m_numEnd.Value;
			if (!table.IsValidRecNo(nStart) || !table.IsValidRecNo(nEnd) || nStart > nEnd)
			{
				MessageBox.Show(string.Format(ResourceManage.GetString("{0} to {1} is no valid range."), nStart, nEnd), SlpApp.theApp.sSoftName,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			SlpErrCode nErrCode = table.Delete(nStart, nEnd);
			if (nErrCode != SlpErrCode.OK)
				ClientUtils.ShowErrorMessage(nErrCode);
		}
	}
}
