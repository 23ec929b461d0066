// Written for the build: the screen of the batch list that SlpMain's menu opens. Its own screen is
// not in this tree. In list mode it is the table screen of the batch price changes (PriceChanges);
// in batch mode it starts and ends the client's batch mode, in which changes go to a batch.
using System;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the batch list.
	/// </summary>
	public class BatchListForm : TableEditForm
	{
		/// <summary>Which list the screen opens with.</summary>
		public enum BatchListMode
		{
			BatchListOnlyMode,
			BatchModeOnlyMode
		}

		public BatchListMode m_nBatchListMode;
		private LabelEx m_labelMode;

		protected override void OnLoad(EventArgs e)
		{
			m_table = m_SlpClient.GetTable(SlpDataTableId.PriceChanges);
			base.OnLoad(e);
		}

		protected override void AddButtons()
		{
			if (m_nBatchListMode == BatchListMode.BatchListOnlyMode)
			{
				base.AddButtons();
				return;
			}
			m_labelMode = new LabelEx { AutoSize = true };
			m_panelButtons.Controls.Add(m_labelMode);
			AddButton("Start Batch Mode", delegate
			{
				int nBatchId = -1;
				Report(m_SlpClient.StartBatchMode(ref nBatchId, DateTime.Now.ToString("yyyy-MM-dd HH:mm")));
			});
			AddButton("End Batch Mode", delegate { Report(m_SlpClient.EndBatchMode()); });
			Report(SlpErrCode.OK);
		}

		private void Report(SlpErrCode nErrCode)
		{
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
			}
			m_labelMode.Text = ResourceManage.GetString(m_SlpClient.IsBatchMode ? "Batch mode is on." : "Batch mode is off.");
		}
	}
}
