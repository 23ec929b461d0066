// Written for the build: sends the files of a folder to scales over FTP (ScaleProgramUpdate's
// SR2000 firmware update) and shows the progress. The transfer runs on a worker thread, one scale
// after the other, with SlpFtpScaleComms and each scale's definition (host, user, password); with
// m_bIsSr2000 only the SR2000 scales of m_aScales get the files. Cancel stops after the scale in
// progress. m_nResult is OK when every scale received the files, UserCancel after a cancel, else
// the first error.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class FtpCommsProgress : FormEx
	{
		public SlpClient m_SlpClient;
		/// <summary>The ids of the scales to send to.</summary>
		public ArrayList m_aScales = new ArrayList();
		public string m_sFolder = "";
		public bool m_bIsSr2000 = false;
		public SlpErrCode m_nResult = SlpErrCode.OK;

		private Label labelStatus;
		private ProgressBar progressBar;
		private ButtonEx buttonCancel;
		private BackgroundWorker worker;

		public FtpCommsProgress()
		{
			labelStatus = new Label();
			progressBar = new ProgressBar();
			buttonCancel = new ButtonEx();
			worker = new BackgroundWorker();
			SuspendLayout();
			labelStatus.Location = new Point(12, 12);
			labelStatus.Size = new Size(360, 36);
			progressBar.Location = new Point(12, 52);
			progressBar.Size = new Size(360, 20);
			buttonCancel.Location = new Point(297, 84);
			buttonCancel.Size = new Size(75, 25);
			buttonCancel.Text = ResourceManage.GetString("btnCancel");
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			ClientSize = new Size(384, 121);
			Controls.AddRange(new Control[] { labelStatus, progressBar, buttonCancel });
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("FTP transfer");
			ResumeLayout(false);
			worker.WorkerReportsProgress = true;
			worker.WorkerSupportsCancellation = true;
			worker.DoWork += new DoWorkEventHandler(worker_DoWork);
			worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			progressBar.Maximum = Math.Max(1, m_aScales.Count);
			worker.RunWorkerAsync();
		}

		private void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			SlpErrCode result = SlpErrCode.OK;
			for (int i = 0; i < m_aScales.Count; i++)
			{
				if (worker.CancellationPending)
				{
					result = SlpErrCode.UserCancel;
					break;
				}
				SlpScaleDef scaleDef = SlpClient.m_Setup.m_ScaleSettings.GetScaleDef((int)m_aScales[i]);
				if (m_bIsSr2000 && scaleDef != null && scaleDef.m_nModel != SlpScaleModel.SR2000)
					continue;
				worker.ReportProgress(i, scaleDef == null ? m_aScales[i].ToString() : scaleDef.m_sName);
				SlpStreamScaleDef streamDef = scaleDef as SlpStreamScaleDef;
				SlpErrCode err = streamDef == null
					? SlpErrCode.ScaleConnectError
					: new SlpFtpScaleComms(streamDef).FtpPutAllFolderFiles(m_sFolder, "");
				if (err != SlpErrCode.OK)
				{
					SlpClient.m_EventLog.LogMessage(string.Format("FTP transfer of \"{0}\" to scale {1} failed: {2}", m_sFolder, m_aScales[i], err));
					if (result == SlpErrCode.OK)
						result = err;
				}
			}
			e.Result = result;
		}

		private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			progressBar.Value = Math.Min(progressBar.Maximum, e.ProgressPercentage);
			labelStatus.Text = string.Format(ResourceManage.GetString("Sending files to {0}..."), e.UserState);
		}

		private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				SlpClient.m_EventLog.LogException(e.Error);
				m_nResult = SlpErrCode.ScaleConnectError;
			}
			else
			{
				m_nResult = (SlpErrCode)e.Result;
			}
			progressBar.Value = progressBar.Maximum;
			DialogResult = m_nResult == SlpErrCode.OK ? DialogResult.OK : DialogResult.Cancel;
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			buttonCancel.Enabled = false;
			labelStatus.Text = ResourceManage.GetString("Cancelling...");
			worker.CancelAsync();
		}
	}
}
