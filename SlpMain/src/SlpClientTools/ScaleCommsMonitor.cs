// Written for the build: the screen of the scale network status and send / receive that SlpMain's
// menu opens ("Scale Network Status", "Send & Receive"). Its own screen is not in this tree: this
// one is built from MainForm's members and the scale calls of SlpClient. It lists the scales of the
// setup with their link status (refreshed every two seconds), and sends a data table (its records
// from the first record number to the last) to the scales selected (all when none is) or receives
// it from them, following the request with the scale progress dialog.
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpAdvanceTools;
using Teltavik.Slp.UI.WinControls;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the scale network status and send / receive.
	/// </summary>
	public class ScaleCommsMonitor : FormEx
	{
		public SlpClient m_SlpClient;
		/// <summary>Opened as "Send & Receive": the send part has the focus and names the screen.</summary>
		public bool m_bShowSendReceiveFirst;

		private readonly ScaleStatusControlIView scaleStatusView = new ScaleStatusControlIView();
		private readonly ComboBox comboData = new ComboBox();
		private readonly ButtonEx buttonSend = new ButtonEx();
		private readonly ButtonEx buttonReceive = new ButtonEx();
		private readonly Timer timerRefresh = new Timer();
		private readonly ArrayList m_aTableIds = new ArrayList();
		private SlpArrayList m_aScaleSts = new SlpArrayList();

		private readonly string[] aHead = new string[] { ResourceManage.GetString("columnHead0"),
			ResourceManage.GetString("ID"), ResourceManage.GetString("Status"),
			ResourceManage.GetString("Enabled?"), ResourceManage.GetString("Connected") };

		public ScaleCommsMonitor()
		{
			SuspendLayout();
			scaleStatusView.Location = new Point(12, 12);
			scaleStatusView.Size = new Size(560, 260);
			scaleStatusView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			comboData.DropDownStyle = ComboBoxStyle.DropDownList;
			comboData.Location = new Point(12, 284);
			comboData.Size = new Size(300, 21);
			comboData.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			buttonSend.Location = new Point(320, 283);
			buttonSend.Size = new Size(80, 23);
			buttonSend.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			buttonSend.Text = ResourceManage.GetString("Send");
			buttonSend.Click += new EventHandler(buttonSend_Click);
			buttonReceive.Location = new Point(408, 283);
			buttonReceive.Size = new Size(80, 23);
			buttonReceive.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			buttonReceive.Text = ResourceManage.GetString("Receive");
			buttonReceive.Click += new EventHandler(buttonReceive_Click);
			timerRefresh.Interval = 2000;
			timerRefresh.Tick += new EventHandler(timerRefresh_Tick);
			ClientSize = new Size(584, 318);
			Controls.Add(scaleStatusView);
			Controls.Add(comboData);
			Controls.Add(buttonSend);
			Controls.Add(buttonReceive);
			ResumeLayout(false);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			Text = ResourceManage.GetString(m_bShowSendReceiveFirst ? "Send & Receive" : "Scale Network Status");
			scaleStatusView.m_SlpClient = m_SlpClient;
			// the data tables that a scale of the setup is sent or gives
			foreach (SlpDataTableId nTableId in Enum.GetValues(typeof(SlpDataTableId)))
			{
				SlpDbTable table = m_SlpClient.GetTable(nTableId);
				if (table != null && !m_aTableIds.Contains(nTableId) && IsSentOrReceived(nTableId))
				{
					m_aTableIds.Add(nTableId);
					comboData.Items.Add(table.m_sName);
				}
			}
			if (comboData.Items.Count > 0)
				comboData.SelectedIndex = 0;
			RefreshScales();
			timerRefresh.Start();
			if (m_bShowSendReceiveFirst)
				ActiveControl = comboData;
		}

		private static bool IsSentOrReceived(SlpDataTableId nTableId)
		{
			foreach (SlpScaleDef scaleDef in SlpClient.m_Setup.m_ScaleSettings.m_aScaleDefs)
			{
				if (scaleDef.IsScaleOpSupported(SlpScaleOp.slpScaleOpSend, nTableId) ||
					scaleDef.IsScaleOpSupported(SlpScaleOp.slpScaleOpReceive, nTableId))
					return true;
			}
			return false;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			timerRefresh.Stop();
			base.OnFormClosed(e);
		}

		private void timerRefresh_Tick(object sender, EventArgs e)
		{
			RefreshScales();
		}

		/// <summary>One row a scale: name, id, status, enabled, connected.</summary>
		private void RefreshScales()
		{
			scaleStatusView.GetScaleList(out m_aScaleSts);
			if (m_aScaleSts.Count < 1)
				return;
			string[,] lvItem = new string[m_aScaleSts.Count, aHead.Length];
			for (int i = 0; i < m_aScaleSts.Count; i++)
			{
				SlpScaleSts scaleSts = (SlpScaleSts)m_aScaleSts[i];
				lvItem[i, 0] = scaleSts.m_sName;
				lvItem[i, 1] = scaleSts.m_nId.ToString();
				lvItem[i, 2] = scaleStatusView.GetScaleStatusStr(scaleSts);
				lvItem[i, 3] = SlpUtils.GetYesNoString(scaleSts.m_bIsEnabled);
				lvItem[i, 4] = SlpUtils.GetYesNoString(scaleSts.m_bIsConnected);
			}
			scaleStatusView.RefreshScaleStatusLst(aHead.Length, new ArrayList(aHead), lvItem, 2, 3);
		}

		/// <summary>The ids of the scales selected in the list; null (all scales) when none is.</summary>
		private ArrayList SelectedScales()
		{
			if (scaleStatusView.LstSelectedIndices.Count == 0)
				return null;
			ArrayList aScales = new ArrayList();
			foreach (int nIndex in scaleStatusView.LstSelectedIndices)
				aScales.Add(int.Parse(scaleStatusView.LstItems[nIndex].SubItems[1].Text));
			return aScales;
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			if (comboData.SelectedIndex < 0)
				return;
			SlpDataTableId nTableId = (SlpDataTableId)m_aTableIds[comboData.SelectedIndex];
			// the records of the table, from its first record number to its last
			SlpDbTable table = m_SlpClient.GetTable(nTableId);
			DataTable dt;
			SlpErrCode nErrCode = table.Get(out dt);
			int nRequestId = -1;
			if (nErrCode == SlpErrCode.OK)
			{
				long nFirst = long.MaxValue, nLast = 0;
				foreach (DataRow row in dt.Rows)
				{
					long nRecNo = table.GetNumericValue(row, 0);
					nFirst = Math.Min(nFirst, nRecNo);
					nLast = Math.Max(nLast, nRecNo);
				}
				nErrCode = m_SlpClient.SendToScale(SelectedScales(), nTableId, nFirst, nLast, out nRequestId);
			}
			FollowRequest(nErrCode, nRequestId);
		}

		private void buttonReceive_Click(object sender, EventArgs e)
		{
			if (comboData.SelectedIndex < 0)
				return;
			ArrayList aScales = SelectedScales();
			if (aScales == null)
			{
				aScales = new ArrayList();
				foreach (SlpScaleSts scaleSts in m_aScaleSts)
					aScales.Add(scaleSts.m_nId);
			}
			SlpDataTableId nTableId = (SlpDataTableId)m_aTableIds[comboData.SelectedIndex];
			foreach (int nScaleId in aScales)
			{
				int nRequestId;
				SlpErrCode nErrCode = m_SlpClient.ReceiveFromScale(nScaleId, nTableId, out nRequestId);
				if (!FollowRequest(nErrCode, nRequestId))
					return;
			}
		}

		/// <summary>Shows the progress of a request until it ends; false when it did not end well.</summary>
		private bool FollowRequest(SlpErrCode nErrCode, int nRequestId)
		{
			using (ScaleCommsProgress frm = new ScaleCommsProgress())
			{
				frm.m_SlpClient = m_SlpClient;
				frm.m_nRequestId = nRequestId;
				frm.m_eParamErrCode = nErrCode;
				frm.m_bShowScaleBusyError = true;
				frm.ShowDialog(this);
				RefreshScales();
				return frm.m_Result == SlpScaleCmdStatus.Finished;
			}
		}
	}
}
