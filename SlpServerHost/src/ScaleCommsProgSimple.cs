// Written for the build: the small comms progress dialog of Teltavik.Slp.SlpClientTools, with the
// members its caller (the ServerHost's ScaleStatus window) uses. It lives here because it needs
// SlpClient (Teltavik.Slp.AppLogic), which the SlpClientTools library (087) does not reference.
using System;
using System.Collections;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Waits for the scale request m_nRequestId and closes itself when the request has ended.
	/// Cancel asks the server to cancel the request. With m_bShowError, a request that ends with
	/// an error shows that error before the dialog closes.
	/// </summary>
	public class ScaleCommsProgSimple : FormEx
	{
		public SlpClient m_SlpClient;
		public int m_nRequestId;
		public bool m_bShowError = true;

		private Label labelMsg;
		private ProgressBar progressBar;
		private ButtonEx buttonCancel;
		private Timer timerPoll;

		public ScaleCommsProgSimple()
		{
			labelMsg = new Label();
			labelMsg.Text = ResourceManage.GetString("Communicating with scales...");
			labelMsg.SetBounds(12, 12, 276, 20);
			progressBar = new ProgressBar();
			progressBar.Style = ProgressBarStyle.Marquee;
			progressBar.SetBounds(12, 36, 276, 18);
			buttonCancel = new ButtonEx();
			buttonCancel.Text = ResourceManage.GetString("Cancel");
			buttonCancel.SetBounds(213, 64, 75, 26);
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			timerPoll = new Timer();
			timerPoll.Interval = 500;
			timerPoll.Tick += new EventHandler(timerPoll_Tick);

			Controls.Add(labelMsg);
			Controls.Add(progressBar);
			Controls.Add(buttonCancel);
			ClientSize = new System.Drawing.Size(300, 100);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = ResourceManage.GetString("Scale Communication");
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			timerPoll.Start();
		}

		private void timerPoll_Tick(object sender, EventArgs e)
		{
			SlpScaleCmdStatus nStatus;
			SlpErrCode nErrorCode;
			int nScaleErrorCode;
			Hashtable aNumSendRecs, aNumReceiveRecs, aNumSendTotal;
			SlpErrCode err = m_SlpClient.GetScaleOpStatus(m_nRequestId, out nStatus, out nErrorCode, out nScaleErrorCode,
				out aNumSendRecs, out aNumReceiveRecs, out aNumSendTotal);
			if (err == SlpErrCode.OK && (nStatus == SlpScaleCmdStatus.Waiting || nStatus == SlpScaleCmdStatus.Executing))
			{
				return;
			}

			timerPoll.Stop();
			if (err == SlpErrCode.OK)
			{
				err = nErrorCode;
			}
			if (err == SlpErrCode.OK && nStatus == SlpScaleCmdStatus.FinishedWithErrors)
			{
				err = SlpErrCode.ScaleCommsError;
			}
			if (m_bShowError && err != SlpErrCode.OK && nStatus != SlpScaleCmdStatus.Cancelled)
			{
				ClientUtils.ShowErrorMessage(err);
			}
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			m_SlpClient.CancelScaleOp(m_nRequestId);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			timerPoll.Stop();
			base.OnFormClosed(e);
		}
	}
}
