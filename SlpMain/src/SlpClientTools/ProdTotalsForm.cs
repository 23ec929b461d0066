// Written for the build: the totals screens that SlpMain's menu opens (PLU, department and group, daily,
// weekly, hourly, operator, scale and batch totals, the discount, return, deposit, VAT, paid in/out, stamp
// price, void and drawer totals, the production transaction data) are not in this tree. This is their common
// form: the records of one production table read between two dates, as the totals text export reads them.
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the totals of one production table.
	/// </summary>
	public class ProdTotalsForm : FormEx
	{
		public SlpClient m_SlpClient;
		public DateTimePicker m_dateFrom = new DateTimePicker { Format = DateTimePickerFormat.Short };
		public DateTimePicker m_dateTo = new DateTimePicker { Format = DateTimePickerFormat.Short };
		/// <summary>The records shown.</summary>
		public DataTable m_dataTable;
		private DataGridView m_grid;

		/// <summary>The production table the screen shows.</summary>
		public virtual SlpProdTableId ProdTableId
		{
			get { return SlpProdTableId.PluProd; }
		}

		/// <summary>The table's fields and its records between the two dates.</summary>
		protected virtual SlpErrCode ReadRecords(string sStart, string sEnd, out SlpDbTable table, out ArrayList aRecords)
		{
			aRecords = null;
			table = m_SlpClient.GetProdTable(ProdTableId);
			return table == null ? SlpErrCode.DbOpenError : m_SlpClient.GetSelectProdRecords(ProdTableId, null, sStart, sEnd, out aRecords);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
			ButtonEx buttonShow = new ButtonEx { Text = ResourceManage.GetString("Show"), AutoSize = true };
			buttonShow.Click += delegate { ShowRecords(); };
			panel.Controls.AddRange(new Control[] { m_dateFrom, m_dateTo, buttonShow });
			Controls.Add(m_grid);
			Controls.Add(panel);
			ShowRecords();
		}

		/// <summary>Reads the records of the dates chosen and lists them.</summary>
		public void ShowRecords()
		{
			SlpDbTable table;
			ArrayList aRecords;
			SlpErrCode nErrCode = ReadRecords(m_dateFrom.Value.ToString("yyyy-MM-dd 0:00:00"), m_dateTo.Value.ToString("yyyy-MM-dd 23:59:59"), out table, out aRecords);
			if (nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(nErrCode);
				return;
			}
			m_dataTable = new DataTable();
			foreach (SlpDbField field in table.m_aFields)
				m_dataTable.Columns.Add(field.m_sName);
			foreach (ArrayList aRecord in aRecords)
				m_dataTable.Rows.Add(aRecord.ToArray());
			m_grid.DataSource = m_dataTable;
		}
	}
}
