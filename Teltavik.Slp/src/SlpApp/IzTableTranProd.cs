using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// IZ transaction data of the production database ("IzTransactionData"), keyed by read date,
    /// read time and indicator number. Columns follow IZ_TRANPROD_FIELDS; the names are the IZ7000
    /// header names that IzTranProdImportData matches, made unique for the material columns.
    /// </summary>
    [Serializable()]
    public class IzTableTranProd : SlpDbTable
    {
        public const int nMaxNameLength = 99;

        public IzTableTranProd()
        {
        }

        public override int FieldCnt
        {
            get { return (int)IZ_TRANPROD_FIELDS.FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return Int32.MaxValue; }
        }

        public override void AddTableFields()
        {
            AddField("ReadDate", dbType.dbDate, (int)IZ_TRANPROD_FIELDS.DATE);
            AddField("ReadTime", dbType.dbDate, (int)IZ_TRANPROD_FIELDS.TIME);
            AddField("IndicatorNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.INDICATORNO);
            AddField("Lot", dbType.dbText, (int)IZ_TRANPROD_FIELDS.LOT, 32);
            AddField("Lot2", dbType.dbText, (int)IZ_TRANPROD_FIELDS.LOT2, 32);
            AddField("PrintSerialNumber", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.PRINTSERIALNUMBER);
            AddField("PrintSerial", dbType.dbText, (int)IZ_TRANPROD_FIELDS.PRINTSERIAL, 32);
            AddField("ProductionTotalFlag", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.PRODUCTIONTOTALFLAG);
            AddField("Weight", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.WEIGHT);
            AddField("Unit", dbType.dbText, (int)IZ_TRANPROD_FIELDS.UNIT, 32);
            AddField("Qty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.QTY);
            AddField("NormalSubtotalWeight", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.NORMALSUBTOTALWEIGHT);
            AddField("NormalSubtotalWeightSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.NORMALSUBTOTALWEIGHTSYMBOL, 1);
            AddField("NormalSubtotalNumber", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NORMALSUBTOTALNUMBER);
            AddField("OverSubtotalWeight", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.OVERSUBTOTALWEIGHT);
            AddField("OverSubtotalWeightSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.OVERSUBTOTALWEIGHTSYMBOL, 1);
            AddField("OverSubtotalNumber", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.OVERSUBTOTALNUMBER);
            AddField("LightSubtotalWeight", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.LIGHTSUBTOTALWEIGHT);
            AddField("LightSubtotalWeightSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.LIGHTSUBTOTALWEIGHTSYMBOL, 1);
            AddField("LightSubtotalNumber", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.LIGHTSUBTOTALNUMBER);
            AddField("ItemNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.ITEMNO);
            AddField("UnitWgt", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.UNITWGT);
            AddField("UnitWgtSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.UNITWGTSYMBOL, 1);
            AddField("SafeFactor", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.SAFEFACTOR);
            AddField("TargetQty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.TARGETQTY);
            AddField("ItemCode", dbType.dbText, (int)IZ_TRANPROD_FIELDS.ITEMCODE, 32);
            AddField("Location", dbType.dbText, (int)IZ_TRANPROD_FIELDS.LOCATION, 32);
            AddField("Tare", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.TARE);
            AddField("TareSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.TARESYMBOL, 1);
            AddField("StandardValue", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.STANDARDVALUE);
            AddField("StandardValueSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.STANDARDVALUESYMBOL, 1);
            AddField("WeightUpperLimit", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.WEIGHTUPPERLIMIT);
            AddField("WeightUpperLimitSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.WEIGHTUPPERLIMITSYMBOL, 1);
            AddField("WeightLowerLimit", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.WEIGHTLOWERLIMIT);
            AddField("WeightLowerLimitSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.WEIGHTLOWERLIMITSYMBOL, 1);
            AddField("Setting1", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.SETTING1);
            AddField("Setting1Symbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SETTING1SYMBOL, 1);
            AddField("Setting2", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.SETTING2);
            AddField("Setting2Symbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SETTING2SYMBOL, 1);
            AddField("Setting3", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.SETTING3);
            AddField("Setting3Symbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SETTING3SYMBOL, 1);
            AddField("SubtotalTarget", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.SUBTOTALTARGET);
            AddField("SubtotalTargetSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SUBTOTALTARGETSYMBOL, 1);
            AddField("StockWeightQty", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.STOCKWEIGHT_QTY);
            AddField("StockWeightQtySymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.STOCKWEIGHT_QTYSYMBOL, 1);
            AddField("OrderWeightQty", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.ORDERWEIGHT_QTY);
            AddField("OrderWeightQtySymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.ORDERWEIGHT_QTYSYMBOL, 1);
            AddField("StockQty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.STOCKQTY);
            AddField("OrderQty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.ORDERQTY);
            AddField("SubCode1", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SUBCODE1, 32);
            AddField("SubCode2", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SUBCODE2, 32);
            AddField("SubtotalPreset", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.SUBTOTALPRESET);
            AddField("ItemName", dbType.dbText, (int)IZ_TRANPROD_FIELDS.ITEMNAME, nMaxNameLength);
            AddField("ManufacturerNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.MANUFACTURERNO);
            AddField("ManufacturerName", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MANUFACTURERNAME, nMaxNameLength);
            AddField("ManufacturerAddress", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MANUFACTURERADDRESS, nMaxNameLength);
            AddField("NormalSubtotalQty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NORMALSUBTOTALQTY);
            AddField("OverSubtotalQty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.OVERSUBTOTALQTY);
            AddField("LightSubtotalQty", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.LIGHTSUBTOTALQTY);
            AddField("ScaleNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.SCALENO);
            AddField("GrossWeight", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.GROSSWEIGHT);
            AddField("GrossWeightSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.GROSSWEIGHTSYMBOL, 1);
            AddField("Tare1", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.TARE1);
            AddField("Tare1Symbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.TARE1SYMBOL, 1);
            AddField("Tare2", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.TARE2);
            AddField("Tare2Symbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.TARE2SYMBOL, 1);
            AddField("Tare1No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.TARE1NO);
            AddField("Tare1Name", dbType.dbText, (int)IZ_TRANPROD_FIELDS.TARE1NAME, nMaxNameLength);
            AddField("Tare2No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.TARE2NO);
            AddField("Tare2Name", dbType.dbText, (int)IZ_TRANPROD_FIELDS.TARE2NAME, nMaxNameLength);
            AddField("NumberOfTare2", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NUMBEROFTARE2);
            AddField("OperatorNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.OPERATORNO);
            AddField("OperatorName", dbType.dbText, (int)IZ_TRANPROD_FIELDS.OPERATORNAME, nMaxNameLength);
            AddField("Free1No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.FREE1NO);
            AddField("Free1Desc", dbType.dbText, (int)IZ_TRANPROD_FIELDS.FREE1DESC, nMaxNameLength);
            AddField("Free2No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.FREE2NO);
            AddField("Free2Desc", dbType.dbText, (int)IZ_TRANPROD_FIELDS.FREE2DESC, nMaxNameLength);
            AddField("Free3No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.FREE3NO);
            AddField("Free3Desc", dbType.dbText, (int)IZ_TRANPROD_FIELDS.FREE3DESC, nMaxNameLength);
            AddField("Free4No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.FREE4NO);
            AddField("Free4Desc", dbType.dbText, (int)IZ_TRANPROD_FIELDS.FREE4DESC, nMaxNameLength);
            AddField("Free5No", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.FREE5NO);
            AddField("Free5Desc", dbType.dbText, (int)IZ_TRANPROD_FIELDS.FREE5DESC, nMaxNameLength);
            AddField("ProcessDate", dbType.dbText, (int)IZ_TRANPROD_FIELDS.PROCESSDATE, 32);
            AddField("ProcessTime", dbType.dbText, (int)IZ_TRANPROD_FIELDS.PROCESSTIME, 32);
            AddField("UseByDate", dbType.dbText, (int)IZ_TRANPROD_FIELDS.USEBYDATE, 32);
            AddField("UseByTime", dbType.dbText, (int)IZ_TRANPROD_FIELDS.USEBYTIME, 32);
            AddField("BlendNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.BLENDNO);
            AddField("BlendName", dbType.dbText, (int)IZ_TRANPROD_FIELDS.BLENDNAME, nMaxNameLength);
            AddField("BlendCode", dbType.dbText, (int)IZ_TRANPROD_FIELDS.BLENDCODE, 32);
            AddField("BlendSubCode1", dbType.dbText, (int)IZ_TRANPROD_FIELDS.BLENDSUBCODE1, 32);
            AddField("BlendSubCode2", dbType.dbText, (int)IZ_TRANPROD_FIELDS.BLENDSUBCODE2, 32);
            AddField("MaterialItemNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.MATERIALITEMNO);
            AddField("MaterialItemName", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MATERIALITEMNAME, nMaxNameLength);
            AddField("MaterialItemCode", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MATERIALITEMCODE, 32);
            AddField("MaterialSubCode1", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MATERIALSUBCODE1, 32);
            AddField("MaterialSubCode2", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MATERIALSUBCODE2, 32);
            AddField("NumberOfTotalBatch", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NUMBEROFTOTALBATCH);
            AddField("NumberOfTotalItem", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NUMBEROFTOTALITEM);
            AddField("NumberOfBatch", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NUMBEROFBATCH);
            AddField("NumberOfItem", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.NUMBEROFITEM);
            AddField("BlendWeight", dbType.dbDecimal, (int)IZ_TRANPROD_FIELDS.BLENDWEIGHT);
            AddField("BlendWeightSymbol", dbType.dbText, (int)IZ_TRANPROD_FIELDS.BLENDWEIGHTSYMBOL, 1);
            AddField("InstructionCode", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.INSTRUCTIONCODE);
            AddField("RecordNo", dbType.dbInteger, (int)IZ_TRANPROD_FIELDS.RECORDNO);
            AddField("MaterialLotNo", dbType.dbText, (int)IZ_TRANPROD_FIELDS.MATERIALLOTNO, 32);
            AddField("SSCCCodeNo", dbType.dbText, (int)IZ_TRANPROD_FIELDS.SSCCCODENO, 32);
            AddField("Lot3", dbType.dbText, (int)IZ_TRANPROD_FIELDS.LOT3, 32);
        }
    }
}
