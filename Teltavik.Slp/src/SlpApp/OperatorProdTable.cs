using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Operator production totals of the production database, one row per read date, scale and
    /// operator. Columns follow OPPROD_FIELDS.
    /// </summary>
    [Serializable()]
    public class OperatorProdTable : SlpDbTable
    {
        public OperatorProdTable()
        {
        }

        public override int FieldCnt
        {
            get { return (int)OPPROD_FIELDS.OPPROD_END; }
        }

        public override long MaxRecNo
        {
            get { return Int32.MaxValue; }
        }

        public override void AddTableFields()
        {
            AddField("Record_No", dbType.dbInteger, (int)OPPROD_FIELDS.RECORD_NO);
            AddField("ReadDate", dbType.dbDate, (int)OPPROD_FIELDS.DATE);
            AddField("ScaleId", dbType.dbInteger, (int)OPPROD_FIELDS.SCALE_ID);
            AddField("Operator_No", dbType.dbInteger, (int)OPPROD_FIELDS.OPERATOR);
            AddField("Quantity", dbType.dbInteger, (int)OPPROD_FIELDS.QUANTITY);
            AddField("Weight", dbType.dbInteger, (int)OPPROD_FIELDS.WEIGHT);
            AddField("Price", dbType.dbInteger, (int)OPPROD_FIELDS.PRICE);
            AddField("DiscountValue", dbType.dbInteger, (int)OPPROD_FIELDS.DISCOUNT_VALUE);
            AddField("DiscountQuantity", dbType.dbInteger, (int)OPPROD_FIELDS.DISCOUNT_QUANTITY);
            AddField("OverrideValue", dbType.dbInteger, (int)OPPROD_FIELDS.OVERRIDE_VALUE);
            AddField("OverrideQuantity", dbType.dbInteger, (int)OPPROD_FIELDS.OVERRIDE_QUANTITY);
            AddField("PurchaseQuantity", dbType.dbInteger, (int)OPPROD_FIELDS.PURCHASE_QUANTITY);
            AddField("PurchaseTransactions", dbType.dbInteger, (int)OPPROD_FIELDS.PURCHASE_TRANSACTIONS);
            AddField("PurchasePrice", dbType.dbInteger, (int)OPPROD_FIELDS.PURCHASE_PRICE);
            AddField("VoidQuantity", dbType.dbInteger, (int)OPPROD_FIELDS.VOID_QUANTITY);
            AddField("VoidWeight", dbType.dbInteger, (int)OPPROD_FIELDS.VOID_WEIGHT);
            AddField("VoidPrice", dbType.dbInteger, (int)OPPROD_FIELDS.VOID_PRICE);
            AddField("VoidPurchaseQuantity", dbType.dbInteger, (int)OPPROD_FIELDS.VOID_PURCHASE_QUANTITY);
            AddField("VoidPurchaseTransactions", dbType.dbInteger, (int)OPPROD_FIELDS.VOID_PURCHASE_TRANSACTIONS);
            AddField("VoidPurchasePrice", dbType.dbInteger, (int)OPPROD_FIELDS.VOID_PURCHASE_PRICE);
            AddField("SubtotalDiscount", dbType.dbInteger, (int)OPPROD_FIELDS.SUBTOTAL_DISCOUNT);
            AddField("NumberOfSubtraction", dbType.dbInteger, (int)OPPROD_FIELDS.NUMBER_OF_SUBTRACTION);
            AddField("SubtractionPrice", dbType.dbInteger, (int)OPPROD_FIELDS.SUBTRACTION_PRICE);
            AddField("Tax", dbType.dbInteger, (int)OPPROD_FIELDS.TAX);
        }
    }
}
