// Written for the build: the screen of the hourly, operator, scale and batch totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records of its totals table (ProdTotalsForm).
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the hourly, operator, scale and batch totals.
	/// </summary>
	public class HourlyTotalForm : ProdTotalsForm
	{
		public RptProdType m_Type;
		public SlpGeneralSetup m_GeneralSetup;

		protected override SlpProdTableId ProdTableId
		{
			get
			{
				switch (m_Type)
				{
					case RptProdType.OPERATOR: return SlpProdTableId.OperatorProd;
					case RptProdType.BATCH: return SlpProdTableId.BatchProd;
					default: return SlpProdTableId.HourlyProd;
				}
			}
		}
	}
}
