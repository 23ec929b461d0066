// Written for the build: the screen of the production totals adjustment that SlpMain's menu opens. Its own screen is
// not in this tree: this one sets the quantity, weight and price of a PLU's totals of one date and scale, through the
// client's UpdateProdDataTable (the totals of that PLU, date and scale are replaced, or added when there are none).
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the production totals adjustment.
	/// </summary>
	public class AdjustProdData : FormEx
	{
		public SlpClient m_SlpClient;
		public DateTimePicker m_date = new DateTimePicker { Format = DateTimePickerFormat.Short };
		/// <summary>Scale, PLU number, quantity, weight and price, in that order.</summary>
		public NumericUpDown[] m_aValues = Enumerable.Range(0, 5).Select(i => new NumericUpDown { Maximum = int.MaxValue, Width = 90 }).ToArray();

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			m_aValues[0].Value = 1;
			ButtonEx buttonSave = new ButtonEx { Text = ResourceManage.GetString("Save"), AutoSize = true };
			buttonSave.Click += buttonSave_Click;
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			panel.Controls.Add(m_date);
			panel.Controls.AddRange(m_aValues);
			panel.Controls.Add(buttonSave);
			Controls.Add(panel);
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			int nPluNo = (int)m_aValues[1].Value;
			if (!m_SlpClient.GetTable(SlpDataTableId.PLU).IsValidRecNo(nPluNo))
			{
				MessageBox.Show(string.Format(ResourceManage.GetString("{0} {1} is out of range."), "Plu_No", nPluNo), SlpApp.theApp.sSoftName,
					MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				return;
			}
			SlpDbTable clientTable;
			DataTable dataTable;
			SlpErrCode nErrCode = m_SlpClient.GetProdDataTable(SlpProdTableId.PluProd, out clientTable, out dataTable);
			if (nErrCode == SlpErrCode.OK)
			{
				DateTime date = m_date.Value.Date;
				DataRow[] aRows = dataTable.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray();
				bool bIsExist = aRows.Any(r => Convert.ToInt32(r[(int)PLUPROD_FIELDS.PLUNO]) == nPluNo
					&& Convert.ToDateTime(r[(int)PLUPROD_FIELDS.DATE]) == date && Convert.ToInt32(r[(int)PLUPROD_FIELDS.SCALE_ID]) == (int)m_aValues[0].Value);
				PluProdTable totals = new PluProdTable();
				totals.RECNO = aRows.Select(r => Convert.ToInt32(r[(int)PLUPROD_FIELDS.RECORD_NO])).DefaultIfEmpty(0).Max() + 1;
				totals.DATETIME = date;
				totals.SCALEID = (int)m_aValues[0].Value;
				totals.PLUNO = nPluNo;
				totals.QUANTITY = (int)m_aValues[2].Value;
				totals.WEIGHT = (int)m_aValues[3].Value;
				totals.PRICE = (int)m_aValues[4].Value;
				nErrCode = m_SlpClient.UpdateProdDataTable(SlpProdTableId.PluProd, totals, bIsExist);
			}
			if (nErrCode != SlpErrCode.OK)
				ClientUtils.ShowErrorMessage(nErrCode);
		}
	}
}
