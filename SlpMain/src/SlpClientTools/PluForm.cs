// Written for the build: the screen of the PLU list reports that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the PLUs with the columns of its kind of list and prints them (ListReportForm).
using System.Data;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the PLU list reports.
	/// </summary>
	public class PluForm : ListReportForm
	{
		public RptPluType m_Type;

		protected override DataTable ReadList()
		{
			switch (m_Type)
			{
				case RptPluType.PLU_LIST_BY_PRICEZONE_REPORT:
					m_sTitle = "PLU by Price Zone";
					return Read(SlpDataTableId.PriceZone);
				case RptPluType.PLU_LIST_PROFIT_REPORT:
					m_sTitle = "PLU Profit List";
					DataTable profit = Columns("Plu_No", "UnitPrice", "CostPrice");
					if (profit != null)
						profit.Columns.Add("Profit", typeof(int), "UnitPrice - CostPrice");
					return profit;
				case RptPluType.PLU_LIST_WITHEANCODE_REPORT:
					m_sTitle = "Pricer EAN Code List";
					return Columns("Plu_No", "Posflag", "PosCode");
				default:
					m_sTitle = "PLU List";
					return Columns("Plu_No", "UnitPrice", "FixedPrice", "Tare", "Unit");
			}
		}

		private DataTable Columns(params string[] aColumns)
		{
			DataTable plus = Read(SlpDataTableId.PLU);
			return plus == null ? null : plus.DefaultView.ToTable(false, aColumns);
		}
	}
}
