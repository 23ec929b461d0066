// Written for the build: the scale status list of Teltavik.Slp.SlpClientTools, with the members
// its caller (the ServerHost's ScaleStatus window) uses. It lives here because it needs SlpClient
// (Teltavik.Slp.AppLogic), which the SlpClientTools library (087) does not reference.
using System;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// One row per scale: name, address, enabled, connected, data waiting and last send, as
	/// SlpScaleSts.GetStatusStringEx gives them. Row i stands for m_scaleStsList[i].
	/// </summary>
	public class ScaleStatusControl : UserControl
	{
		public SlpClient m_SlpClient;
		public SlpArrayList m_scaleStsList = new SlpArrayList();
		private ListViewEx listScale;

		private static readonly string[] aColHead = { "Name", "Address", "Enabled", "Connected", "Data Waiting", "Last Send" };

		public ScaleStatusControl()
		{
			listScale = new ListViewEx();
			listScale.Dock = DockStyle.Fill;
			listScale.View = View.Details;
			listScale.FullRowSelect = true;
			listScale.HideSelection = false;
			listScale.MultiSelect = true;
			foreach (string sHead in aColHead)
			{
				listScale.Columns.Add(ResourceManage.GetString(sHead), 90, HorizontalAlignment.Left);
			}
			Controls.Add(listScale);
		}

		public ListView.SelectedIndexCollection SelectedIndices
		{
			get { return listScale.SelectedIndices; }
		}

		/// <summary>
		/// Reads the scale list from the server again and redraws the rows. The scales that were
		/// selected stay selected (matched by id). Without a client, or when the server refuses,
		/// the list is left empty.
		/// </summary>
		public void RefreshScaleStatusList()
		{
			System.Collections.ArrayList aSelectedIds = new System.Collections.ArrayList();
			foreach (int nIndex in listScale.SelectedIndices)
			{
				if (nIndex < m_scaleStsList.Count)
				{
					aSelectedIds.Add(((SlpScaleSts)m_scaleStsList[nIndex]).m_nId);
				}
			}

			SlpArrayList scaleStsList = null;
			if (m_SlpClient == null || m_SlpClient.GetScaleStatusList(out scaleStsList) != SlpErrCode.OK || scaleStsList == null)
			{
				scaleStsList = new SlpArrayList();
			}
			m_scaleStsList = scaleStsList;

			listScale.BeginUpdate();
			try
			{
				listScale.Items.Clear();
				foreach (SlpScaleSts scaleSts in m_scaleStsList)
				{
					string[] aText = scaleSts.GetStatusStringEx.Split('\t');
					for (int i = 2; i < aText.Length; i++)
					{
						aText[i] = ResourceManage.GetString(aText[i]);
					}
					listScale.Items.Add(new ListViewItem(aText)).Selected = aSelectedIds.Contains(scaleSts.m_nId);
				}
			}
			finally
			{
				listScale.EndUpdate();
			}
		}
	}
}
