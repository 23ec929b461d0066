using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the returned PLU report list (columns of RETURNEDPLUTOTAL_FIELD, see
	/// SlpProdReportFieldId).
	/// </summary>
	public enum SlpProdReportReturnedPluFieldId : int
	{
		slpReturnedPluTotalTotalPacks = RETURNEDPLUTOTAL_FIELD.PRICE,
		slpReturnedPluTotalCount = RETURNEDPLUTOTAL_FIELD.QUANTITY,
		slpReturnedPluTotalTotalWeight = RETURNEDPLUTOTAL_FIELD.WEIGHT,
	}
}
