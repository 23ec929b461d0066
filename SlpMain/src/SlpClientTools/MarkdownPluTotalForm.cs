// Written for the build: the screen of the discounted PLU totals that SlpMain's menu opens. Its own screen is
// not in this tree: this one lists the records of the production table between two dates (ProdTotalsForm).
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpClientTools
{
	/// <summary>
	/// Screen of the discounted PLU totals.
	/// </summary>
	public class MarkdownPluTotalForm : ProdTotalsForm
	{
		public override SlpProdTableId ProdTableId
		{
			get { return SlpProdTableId.MarkdownPlu; }
		}
	}
}
