// Written for the build: the screen of the client settings (server host and port) that SlpMain's menu opens. Its own screen is
// not in this tree: this one shows the server the client works with and saves a new one into the client setup file
// (SlpMain.cfg beside the program, as MainForm_Load loads it); the client takes it at its next start.
using System;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the client settings (server host and port).
	/// </summary>
	public class EditSlpClientSettings : FormEx
	{
		public SlpClient m_SlpClient;
		public string m_sServerHost;
		public int m_nServerPort;
		private TextBox m_textHost;
		private TextBox m_textPort;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_textHost = new TextBox { Text = m_sServerHost, Width = 200 };
			m_textPort = new TextBox { Text = m_nServerPort.ToString(), Width = 80 };
			ButtonEx buttonSave = new ButtonEx { Text = ResourceManage.GetString("Save"), AutoSize = true };
			buttonSave.Click += buttonSave_Click;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			panel.Controls.AddRange(new Control[] { m_textHost, m_textPort, buttonSave });
			Controls.Add(panel);
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			int nPort;
			if (m_textHost.Text.Trim() == "" || !int.TryParse(m_textPort.Text.Trim(), out nPort) || nPort <= 0 || nPort > 65535)
			{
				MessageBox.Show(ResourceManage.GetString("MsgOutOfRange"), SlpApp.theApp.sSoftName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			SlpClient client = new SlpClient();
			if (client.LoadSetup(Application.StartupPath + "\\" + "SlpMain.cfg") != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(SlpErrCode.FileNotExist);
				return;
			}
			client.m_sServerHost = m_sServerHost = m_textHost.Text.Trim();
			client.m_nServerPort = m_nServerPort = nPort;
			client.Save();
		}
	}
}
