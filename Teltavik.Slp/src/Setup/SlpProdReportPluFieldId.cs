using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the PLU report list (columns of PLUPROD_FIELDS, see SlpProdReportFieldId) and
	/// of its unit price extension list (ids 901 to 905, IniPluProdExtensionField). The table has
	/// no average price column: slpPluProdAPrice is no field id, so GetSlpField finds none and
	/// the caller skips it, as it does for a missing field.
	/// </summary>
	public enum SlpProdReportPluFieldId : int
	{
		slpPluProdTotalCount = PLUPROD_FIELDS.PRICE,
		slpPluProdPreprintCount = PLUPROD_FIELDS.QUANTITY,
		slpPluProdWeighedWeight = PLUPROD_FIELDS.WEIGHT,
		slpPluProdFixedWeight = PLUPROD_FIELDS.TARGETWEIGHT,
		slpPluProdAWeight = PLUPROD_FIELDS.AVERAGEWEIGHT,
		slpPluProdIndepWeight = PLUPROD_FIELDS.WEIGHT_SALES,
		slpPluProdAPrice = -1,
		slpPluProdExtensionPrice1 = 901,
		slpPluProdExtensionPrice5 = 905,
	}
}
