// Written for the build: the screen of the PLU totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the PLU totals between two dates (ProdTotalsForm).
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the PLU totals.
	/// </summary>
	public class PluProdForm : ProdTotalsForm
	{
		public SlpGeneralSetup m_GeneralSetup;
	}
}
