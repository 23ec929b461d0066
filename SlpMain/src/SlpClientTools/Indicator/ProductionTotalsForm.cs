// Written for the build: the screen of the indicator production totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the indicators' production records (the IZ transaction data of the production
// database) between two dates, read through the client as the IZ text export reads them.
using System;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools.Indicator
{
	/// <summary>
	/// Screen of the indicator production totals.
	/// </summary>
	public class ProductionTotalsForm : FormEx
	{
		public SlpClient m_SlpClient;
		public DateTimePicker m_dateFrom = new DateTimePicker { Format = DateTimePickerFormat.Short };
		public DateTimePicker m_dateTo = new DateTimePicker { Format = DateTimePickerFormat.Short };
		/// <summary>The records shown.</summary>
		public DataTable m_dataTable;
		private DataGridView m_grid;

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
			SlpDbTable table = m_SlpClient.GetProdTable(SlpProdTableId.IzTransaction);
			ArrayList aRecords;
			SlpErrCode nErrCode = m_SlpClient.GetSelectIzProdRecords(SlpProdTableId.IzTransaction, null,
				m_dateFrom.Value.ToString("yyyy-MM-dd 0:00:00"), m_dateTo.Value.ToString("yyyy-MM-dd 23:59:59"), out aRecords);
			if (table == null || nErrCode != SlpErrCode.OK)
			{
				ClientUtils.ShowErrorMessage(table == null ? SlpErrCode.DbOpenError : nErrCode);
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
