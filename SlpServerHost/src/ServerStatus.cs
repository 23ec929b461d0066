using System;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace SlpServerHost
{
	/// <summary>
	/// Window showing whether the SLP server service runs. ServerHost creates it once and shows or
	/// hides it from the tray menu, so the user's close only hides it.
	/// </summary>
	public class ServerStatus : FormEx
	{
		private System.Windows.Forms.Label labelStatus;
		private Teltavik.Slp.UI.WinControls.ButtonEx buttonHide;

		public ServerStatus()
		{
			labelStatus = new System.Windows.Forms.Label();
			labelStatus.Location = new Point(12, 16);
			labelStatus.Size = new Size(268, 20);
			buttonHide = new Teltavik.Slp.UI.WinControls.ButtonEx();
			buttonHide.Location = new Point(218, 48);
			buttonHide.Size = new Size(62, 30);
			buttonHide.Text = "&Close";
			buttonHide.Click += new EventHandler(buttonHide_Click);
			ClientSize = new Size(292, 88);
			Controls.Add(labelStatus);
			Controls.Add(buttonHide);
			Font = new Font("Tahoma", 9F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Server Status";
			FormClosing += new FormClosingEventHandler(ServerStatus_Closing);
			ResourceManage.ChangeControlText(this.Controls);
			Text = ResourceManage.GetString(Text);
		}

		/// <summary>
		/// Asks the service again and shows the result.
		/// </summary>
		public void RefreshStatus()
		{
			ServerHost.TestServer();
			labelStatus.Text = ResourceManage.GetString(ServerHost.m_bServerStop ? "The server is stopped." : "The server is running.");
		}

		private void buttonHide_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ServerStatus_Closing(object sender, FormClosingEventArgs e)
		{
			// Only a close by the user (its close box or Close button) hides the window; Application.Exit from the
			// tray menu's Exit closes it.
			if (e.CloseReason != CloseReason.UserClosing)
				return;
			e.Cancel = true;
			Hide();
			ServerHost.menuItemServerStatus.Enabled = true;
		}
	}
}
