// Written for the build: the screen of the traceability totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records of its totals table (ProdTotalsForm).
using System.Windows.Forms;
using Teltavik.Slp.AppLogic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.UI.WinControls;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the traceability totals.
	/// </summary>
	public class TraceabilityProdForm : ProdTotalsForm
	{

		protected override SlpProdTableId ProdTableId
		{
			get { return SlpProdTableId.TraceabilityProd; }
		}
	}
}
