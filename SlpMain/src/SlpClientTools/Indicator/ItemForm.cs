// Written for the build: the screen of the indicator item list report that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the indicator items as the database holds them.
using System;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator item list report.
	/// </summary>
	public class ItemForm : FormEx
	{
		public SlpClient m_SlpClient;
		public RptItemType m_Type;
		/// <summary>The items listed.</summary>
		public DataTable m_dataTable;

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			SlpErrCode nErrCode = m_SlpClient.GetTable(SlpDataTableId.IzItem).Get(out m_dataTable);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return;
			}
			Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, DataSource = m_dataTable });
		}
	}
}
