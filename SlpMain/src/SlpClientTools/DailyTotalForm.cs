// Written for the build: the screen of the daily and weekly totals (of PLUs or of batches) that SlpMain's menu opens.
// Its own screen is not in this tree: this one lists the totals between two dates (ProdTotalsForm), the batch
// totals for the batch kinds.
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the daily and weekly totals.
	/// </summary>
	public class DailyTotalForm : ProdTotalsForm
	{
		public RptDateType m_Type;

		public override SlpProdTableId ProdTableId
		{
			get { return m_Type == RptDateType.BATCHDAY || m_Type == RptDateType.BATCHWEEK ? SlpProdTableId.BatchProd : SlpProdTableId.PluProd; }
		}
	}
}
