// Written for the build: the dialog shown when the server cannot be reached (092, 035). The user
// retries, on the same or another server host, or gives up; m_bRetry tells the caller which.
using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class NotifyNoServer : FormEx
	{
		public SlpClient m_SlpClient;
		public bool m_bRetry = false;

		private Label labelMessage;
		private Label labelServer;
		private TextBox textServer;
		private ButtonEx buttonRetry;
		private ButtonEx buttonIgnore;

		public NotifyNoServer()
		{
			labelMessage = new Label();
			labelServer = new Label();
			textServer = new TextBox();
			buttonRetry = new ButtonEx();
			buttonIgnore = new ButtonEx();
			SuspendLayout();
			labelMessage.Location = new Point(12, 12);
			labelMessage.Size = new Size(340, 36);
			labelMessage.Text = ResourceManage.GetString("Cannot connect to the server.");
			labelServer.Location = new Point(12, 56);
			labelServer.Size = new Size(90, 20);
			labelServer.Text = ResourceManage.GetString("Server");
			textServer.Location = new Point(108, 54);
			textServer.Size = new Size(244, 20);
			buttonRetry.Location = new Point(196, 90);
			buttonRetry.Size = new Size(75, 23);
			buttonRetry.Text = ResourceManage.GetString("Retry");
			buttonRetry.Click += new EventHandler(buttonRetry_Click);
			buttonIgnore.Location = new Point(277, 90);
			buttonIgnore.Size = new Size(75, 23);
			buttonIgnore.Text = ResourceManage.GetString("Ignore");
			buttonIgnore.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonRetry;
			CancelButton = buttonIgnore;
			ClientSize = new Size(364, 125);
			Controls.AddRange(new Control[] { labelMessage, labelServer, textServer, buttonRetry, buttonIgnore });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = SlpApp.theApp.sSoftName;
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (m_SlpClient != null)
			{
				textServer.Text = m_SlpClient.m_sServerHost;
			}
		}

		private void buttonRetry_Click(object sender, EventArgs e)
		{
			string sHost = textServer.Text.Trim();
			if (m_SlpClient != null && sHost != "" && sHost != m_SlpClient.m_sServerHost)
			{
				m_SlpClient.m_sServerHost = sHost;
				m_SlpClient.Save();
			}
			m_bRetry = true;
			DialogResult = DialogResult.OK;
		}
	}
}
