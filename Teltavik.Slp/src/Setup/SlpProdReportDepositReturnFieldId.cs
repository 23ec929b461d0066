using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the deposit return report list (columns of DEPOSITRETURNEDTOTAL_FIELD, see
	/// SlpProdReportFieldId).
	/// </summary>
	public enum SlpProdReportDepositReturnFieldId : int
	{
		slpDepositReturnedTotalTotalCount = DEPOSITRETURNEDTOTAL_FIELD.PRICE,
		slpDepositReturnedTotalTotalPacks = DEPOSITRETURNEDTOTAL_FIELD.QUANTITY,
		slpDepositReturnedTotalTotalWeight = DEPOSITRETURNEDTOTAL_FIELD.WEIGHT,
	}
}
