using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the hourly report list (columns of HOURLYPROD_FIELDS, see
	/// SlpProdReportFieldId): total count is the price, preprint count the quantity, and the
	/// weight names are the weight columns (the sales-only weight for the independent weight).
	/// </summary>
	public enum SlpProdReportHourlyFieldId : int
	{
		slpHourlyProdTotalCount = HOURLYPROD_FIELDS.PRICE,
		slpHourlyProdPreprintCount = HOURLYPROD_FIELDS.QUANTITY,
		slpHourlyProdWeightSetting = HOURLYPROD_FIELDS.WEIGHT,
		slpHourlyProdMeatWeight = HOURLYPROD_FIELDS.TARGETWEIGHT,
		slpHourlyProdManualWeight = HOURLYPROD_FIELDS.UPPERWEIGHT,
		slpHourlyProdRecallWeight = HOURLYPROD_FIELDS.AVERAGEWEIGHT,
		slpHourlyProdIndepWeight = HOURLYPROD_FIELDS.WEIGHT_SALES,
	}
}
