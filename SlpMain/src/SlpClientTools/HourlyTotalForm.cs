// Written for the build: the screen of the hourly, operator, scale and batch production totals that SlpMain's menu
// opens. Its own screen is not in this tree: this one lists the totals of the kind between two dates (ProdTotalsForm).
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the hourly, operator, scale and batch totals.
	/// </summary>
	public class HourlyTotalForm : ProdTotalsForm
	{
		public RptProdType m_Type;
		public SlpGeneralSetup m_GeneralSetup;

		public override SlpProdTableId ProdTableId
		{
			get
			{
				switch (m_Type)
				{
					case RptProdType.PRODUCTION: return SlpProdTableId.HourlyProd;
					case RptProdType.OPERATOR: return SlpProdTableId.OperatorProd;
					case RptProdType.BATCH: return SlpProdTableId.BatchProd;
					default: return SlpProdTableId.PluProd;
				}
			}
		}
	}
}
