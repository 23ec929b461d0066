// Written for the build: the about window of the programs (092's About, ConfigManager's About
// menu): product name, version and the running framework. m_nOpenForm tells how it was opened:
// 1 inside the main window (092 docks it, so it has no OK button), 2 as a dialog.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class AboutSetupUtil : FormEx
	{
		public int m_nOpenForm = 2;

		private Label labelName;
		private Label labelVersion;
		private Label labelRuntime;
		private ButtonEx buttonOK;

		public AboutSetupUtil()
		{
			labelName = new Label();
			labelVersion = new Label();
			labelRuntime = new Label();
			buttonOK = new ButtonEx();
			SuspendLayout();
			labelName.Font = new Font("Tahoma", 12F, FontStyle.Bold);
			labelName.Location = new Point(16, 16);
			labelName.Size = new Size(340, 26);
			labelVersion.Location = new Point(16, 50);
			labelVersion.Size = new Size(340, 20);
			labelRuntime.Location = new Point(16, 74);
			labelRuntime.Size = new Size(340, 20);
			buttonOK.Location = new Point(281, 104);
			buttonOK.Size = new Size(75, 23);
			buttonOK.Text = ResourceManage.GetString("btnOK");
			buttonOK.DialogResult = DialogResult.OK;
			buttonOK.Click += new EventHandler(buttonOK_Click);
			AcceptButton = buttonOK;
			CancelButton = buttonOK;
			ClientSize = new Size(372, 139);
			Controls.AddRange(new Control[] { labelName, labelVersion, labelRuntime, buttonOK });
			Font = new Font("Tahoma", 9F);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Assembly assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
			string sName = SlpApp.theApp.sSoftName;
			if (string.IsNullOrEmpty(sName))
				sName = assembly.GetName().Name;
			Text = ResourceManage.GetString("About") + " " + sName;
			labelName.Text = sName;
			labelVersion.Text = ResourceManage.GetString("Version") + " " + assembly.GetName().Version;
			labelRuntime.Text = ".NET " + Environment.Version;
			buttonOK.Visible = m_nOpenForm != 1;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
