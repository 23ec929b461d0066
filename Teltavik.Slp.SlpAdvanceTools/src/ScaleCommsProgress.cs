// Written for the build: the progress dialog of a scale operation, from its callers in 010 and
// 092. It polls SlpClient.GetScaleOpStatus for the request until the request ends, shows the
// records sent and received, lets the user cancel, and leaves the final status in m_Result.
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpClientTools;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpAdvanceTools
{
	public class ScaleCommsProgress : FormEx
	{
		public SlpClient m_SlpClient;
		public int m_nRequestId = -1;
		public SlpScaleCmdStatus m_Result = SlpScaleCmdStatus.None;
		public SlpErrCode m_nErrorCode = SlpErrCode.OK;
		public bool IsVisbleProgress = true;
		public int m_nFlg = 1;						// 0 for a restore
		public bool m_bFtpComms = false;
		public bool m_bIsFilebased = false;			// a file-based scale: counts come from the caller
		public int m_nFilebasedSendRec = 0;
		public int m_nFilebasedReceiveRec = 0;
		public int m_nFilebasedTotalRec = 0;
		// Used by the main menu (092)
		public bool m_bCallAtMainMenu = false;		// the dialog starts the production read itself when no request is given
		public bool m_bShowScaleBusyError = false;
		public bool m_bSendEmail = false;
		public SlpEmailTrigger m_eMailTrigger;
		public SlpErrCode m_eParamErrCode = SlpErrCode.OK;	// the result of starting the request
		public bool m_bIsProd = false;
		public bool m_bIncSr2000 = false;
		public bool m_bConvertMeatCut = false;

		private ProgressBar progressBar;
		private Label labelStatus;
		private ButtonEx buttonCancel;
		private Timer timerPoll;

		public ScaleCommsProgress()
		{
			progressBar = new ProgressBar();
			labelStatus = new Label();
			buttonCancel = new ButtonEx();
			timerPoll = new Timer();
			SuspendLayout();
			labelStatus.Location = new Point(12, 12);
			labelStatus.Size = new Size(320, 20);
			labelStatus.Text = ResourceManage.GetString("Communicating with scales...");
			progressBar.Location = new Point(12, 40);
			progressBar.Size = new Size(320, 20);
			buttonCancel.Location = new Point(257, 72);
			buttonCancel.Size = new Size(75, 23);
			buttonCancel.Text = ResourceManage.GetString("Cancel");
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			timerPoll.Interval = 500;
			timerPoll.Tick += new EventHandler(timerPoll_Tick);
			ClientSize = new Size(344, 106);
			Controls.Add(labelStatus);
			Controls.Add(progressBar);
			Controls.Add(buttonCancel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = ResourceManage.GetString("Scale Communication");
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			progressBar.Visible = IsVisbleProgress;
			if (m_eParamErrCode == SlpErrCode.OK && m_nRequestId < 0 && (m_bCallAtMainMenu || m_bIsProd))
			{
				m_eParamErrCode = m_bIncSr2000
					? m_SlpClient.ReceiveProdFromScaleSr2000(out m_nRequestId)
					: ReceiveProd(out m_nRequestId);
			}
			if (m_eParamErrCode != SlpErrCode.OK || m_nRequestId < 0)
			{
				m_nErrorCode = m_eParamErrCode != SlpErrCode.OK ? m_eParamErrCode : SlpErrCode.InvalidParameter;
				Finish(SlpScaleCmdStatus.FinishedWithErrors);
				return;
			}
			timerPoll.Start();
		}

		private SlpErrCode ReceiveProd(out int nRequestId)
		{
			bool bOnlySr2000;
			return m_SlpClient.ReceiveProdFromScale(out nRequestId, out bOnlySr2000);
		}

		private void timerPoll_Tick(object sender, EventArgs e)
		{
			SlpScaleCmdStatus nStatus;
			SlpErrCode nErrorCode;
			int nScaleErrorCode;
			Hashtable aNumSendRecs, aNumReceiveRecs, aNumSendTotal;
			SlpErrCode err = m_SlpClient.GetScaleOpStatus(m_nRequestId, out nStatus, out nErrorCode, out nScaleErrorCode,
				out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal);
			if (err != SlpErrCode.OK)
			{
				m_nErrorCode = err;
				Finish(SlpScaleCmdStatus.FinishedWithErrors);
				return;
			}
			int nDone = m_bIsFilebased ? m_nFilebasedSendRec + m_nFilebasedReceiveRec : Sum(aNumSendRecs) + Sum(aNumReceiveRecs);
			int nTotal = m_bIsFilebased ? m_nFilebasedTotalRec : Sum(aNumSendTotal);
			if (nTotal > 0)
			{
				progressBar.Maximum = nTotal;
				progressBar.Value = Math.Min(nDone, nTotal);
			}
			labelStatus.Text = string.Format(ResourceManage.GetString("Records: {0}"), nDone);
			if (nStatus != SlpScaleCmdStatus.Waiting && nStatus != SlpScaleCmdStatus.Executing)
			{
				m_nErrorCode = nErrorCode;
				Finish(nStatus);
			}
		}

		private static int Sum(Hashtable aCounts)
		{
			int n = 0;
			if (aCounts != null)
			{
				foreach (object o in aCounts.Values) n += Convert.ToInt32(o);
			}
			return n;
		}

		private void Finish(SlpScaleCmdStatus nStatus)
		{
			timerPoll.Stop();
			m_Result = nStatus;
			bool bFailed = nStatus != SlpScaleCmdStatus.Finished;
			if (!bFailed && m_bConvertMeatCut)
			{
				m_SlpClient.ConvertMeatCutFile();
			}
			if (bFailed && nStatus != SlpScaleCmdStatus.Cancelled && m_bSendEmail)
			{
				SlpApp.theApp.theSetup.m_Emails.SendNotifyMail(m_eMailTrigger, " Scale Operation Error",
					"Time:\t\t" + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\r\n Error:\t" + m_nErrorCode);
			}
			if (bFailed && nStatus != SlpScaleCmdStatus.Cancelled
				&& (m_bShowScaleBusyError || m_nErrorCode != SlpErrCode.BusyOnScale) && m_nErrorCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(m_nErrorCode);
			}
			DialogResult = bFailed ? DialogResult.Cancel : DialogResult.OK;
			if (!Modal)
			{
				Close();
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (m_nRequestId >= 0)
			{
				// The status poll sees the request end as Cancelled and closes the dialog.
				m_SlpClient.CancelScaleOp(m_nRequestId);
			}
			else
			{
				Finish(SlpScaleCmdStatus.Cancelled);
			}
		}
	}
}
