using Teltavik.Slp.SlpApp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Field ids of the batch, VAT, coupon, (-)PLU and operator void report lists of
	/// SlpSetupProdReport. A report field's id is its column in the table enum (Initialization
	/// passes the column as the id), so each name points at the column SetProdRptFieldsDecPtDigit
	/// gives the decimals of: a "TotalCount"/"Total" name gets the unit price decimals and so is
	/// the price column, a "Count" name the pack count decimals (quantity column), a weight name
	/// the weight decimals (weight column). The VAT names follow the same kinds: the three price
	/// columns, and the tax value, given decimals of its own, is the rate.
	/// </summary>
	public enum SlpProdReportFieldId : int
	{
		slpBatchProdTotalCount = BATCHPROD_FIELDS.PRICE,
		slpBatchProdPreprintCount = BATCHPROD_FIELDS.QUANTITY,
		slpBatchProdWeightSetting = BATCHPROD_FIELDS.WEIGHT,

		slpVatTaxPluTaxValue = VATTOTAL_FIELD.VATRATE,
		slpVatTaxPluIndexNumber = VATTOTAL_FIELD.SALESWITHOUTVAT,
		slpVatTaxPluTaxCount = VATTOTAL_FIELD.VATAMOUNT,
		slpVatTaxPluTaxTotal = VATTOTAL_FIELD.SALESWITHVAT,

		slpCouponPriceCouponPrice = COUPONPRICETOTAL_FIELD.PRICE,
		slpCouponPriceCouponCount = COUPONPRICETOTAL_FIELD.QUANTITY,

		slpMinusPluTotalCount = MINUSPLUTOTAL_FIELD.PRICE,
		slpMinusPluCount = MINUSPLUTOTAL_FIELD.QUANTITY,
		slpMinusPluTotalWeight = MINUSPLUTOTAL_FIELD.WEIGHT,

		slpOperatorVoidTotalTransactionTotal = OPERATORVOIDTOTAL_FIELD.VOIDPRICE,
		slpOperatorVoidTotalTransactionCount = OPERATORVOIDTOTAL_FIELD.VOIDQUANTITY,
	}
}
