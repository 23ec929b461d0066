// Written for the build: the totals screens that SlpMain's menu opens are not in this tree (their
// reports need the report engine). This is their common form: the records of one production
// totals table, read from the database and listed.
using System;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the records of a production totals table.
	/// </summary>
	public class ProdTotalsForm : FormEx
	{
		public SlpClient m_SlpClient;
		protected SlpDbTable m_prodTable;
		protected DataTable m_dataTable;

		/// <summary>The totals table the screen lists.</summary>
		protected virtual SlpProdTableId ProdTableId
		{
			get { return SlpProdTableId.PluProd; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			SlpErrCode nErrCode = m_SlpClient.GetProdDataTable(ProdTableId, out m_prodTable, out m_dataTable);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return;
			}
			Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false, DataSource = m_dataTable });
		}
	}
}
