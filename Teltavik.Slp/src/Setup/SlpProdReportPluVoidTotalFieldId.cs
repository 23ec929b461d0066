using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the PLU void report list (columns of PLUVOIDTOTAL_FIELD).
	/// </summary>
	public enum SlpProdReportPluVoidTotalFieldId : int
	{
		slpPluVoidTotalTransactionTotal = PLUVOIDTOTAL_FIELD.VOIDPRICE,
		slpPluVoidTotalTransactionCount = PLUVOIDTOTAL_FIELD.VOIDQUANTITY,
	}
}
