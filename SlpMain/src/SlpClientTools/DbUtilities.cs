// Written for the build: the screen of the database utilities that SlpMain's menu opens. Its own screen is
// not in this tree: this one backs up the database open now and restores it from a backup file, through the
// client's BackupDb and RestoreDb.
using System;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the database utilities.
	/// </summary>
	public class DbUtilities : FormEx
	{
		public SlpClient m_SlpClient;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			ButtonEx buttonBackup = new ButtonEx { Text = ResourceManage.GetString("Backup"), AutoSize = true };
			buttonBackup.Click += delegate { Done(m_SlpClient.BackupDb(m_SlpClient.m_DbDef.m_nId)); };
			ButtonEx buttonRestore = new ButtonEx { Text = ResourceManage.GetString("Restore"), AutoSize = true };
			buttonRestore.Click += buttonRestore_Click;
			panel.Controls.AddRange(new Control[] { buttonBackup, buttonRestore });
			Controls.Add(panel);
		}

		private void buttonRestore_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Filter = ResourceManage.GetString("TitleMdbFilter");
				if (dlg.ShowDialog() != DialogResult.OK)
					return;
				Done(m_SlpClient.RestoreDb(m_SlpClient.m_DbDef.m_nId, dlg.FileName, m_SlpClient.m_DbDef.m_sUserName, m_SlpClient.m_DbDef.m_sPassword));
			}
		}

		private void Done(SlpErrCode nErrCode)
		{
			if (nErrCode != SlpErrCode.OK)
				ClientUtils.ShowErrorMessage(nErrCode);
			else
				MessageBox.Show(ResourceManage.GetString("Process Completed."), SlpApp.theApp.sSoftName);
		}
	}
}
