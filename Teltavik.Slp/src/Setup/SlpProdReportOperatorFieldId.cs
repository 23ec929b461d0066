using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the operator report list (columns of OPPROD_FIELDS, see
	/// SlpProdReportFieldId): the six names given the unit price decimals are price columns, the
	/// four given the pack count decimals quantity columns, and the two weights the weight
	/// columns.
	/// </summary>
	public enum SlpProdReportOperatorFieldId : int
	{
		slpOperatorProdTotalPrice = OPPROD_FIELDS.PRICE,
		slpOperatorProdTotalCount = OPPROD_FIELDS.PURCHASE_PRICE,
		slpOperatorProdTransactionCount = OPPROD_FIELDS.DISCOUNT_VALUE,
		slpOperatorProdPackCount = OPPROD_FIELDS.OVERRIDE_VALUE,
		slpOperatorProdWeightedCount = OPPROD_FIELDS.SUBTRACTION_PRICE,
		slpOperatorProdOperatorTotalCount = OPPROD_FIELDS.VOID_PURCHASE_PRICE,
		slpOperatorProdIndepCount = OPPROD_FIELDS.QUANTITY,
		slpOperatorProdLabeledByHand = OPPROD_FIELDS.PURCHASE_QUANTITY,
		slpOperatorProdRecallCount = OPPROD_FIELDS.OVERRIDE_QUANTITY,
		slpOperatorProdVoidCount = OPPROD_FIELDS.VOID_QUANTITY,
		slpOperatorProdWeightedWeight = OPPROD_FIELDS.WEIGHT,
		slpOperatorProdFixedWeight = OPPROD_FIELDS.VOID_WEIGHT,
	}
}
