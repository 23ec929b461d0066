using System;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// IZ item master ("IzItem"), keyed by item number. Columns follow IZ_ITEM_FIELDS; the names
    /// are the IZ7000 header names used by the blend and transaction tables.
    /// </summary>
    [Serializable]
    public class IzItemTable : SlpDbTable
    {
        public const int nMaxNameLength = 99;

        public IzItemTable() : base()
        {
        }

        public override int FieldCnt
        {
            get { return (int)IZ_ITEM_FIELDS.FIELDS_END; }
        }

        public override long MaxRecNo
        {
            get { return 99999999; }
        }

        public override void AddTableFields()
        {
            AddField("ItemNo", dbType.dbInteger, (int)IZ_ITEM_FIELDS.ITEM_NO);
            AddField("ItemCode", dbType.dbText, (int)IZ_ITEM_FIELDS.ITEMCODE, 20);
            AddField("UnitWeight", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.UNITWEIGHT);
            AddField("UnitWeightSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.UNITWEIGHTSYMBOL, 2);
            AddField("SafeFactor", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.SAFEFACTOR);
            AddField("TargetQty", dbType.dbInteger, (int)IZ_ITEM_FIELDS.TARGETQTY);
            AddField("Tare", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.TARE);
            AddField("TareSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.TARESYMBOL, 2);
            AddField("UpperLimit", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.UPPERLIMIT);
            AddField("UpperLimitSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.UPPERLIMITSYMBOL, 2);
            AddField("StandardValue", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.STANDARDVALUE);
            AddField("StandardValueSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.STANDARDVALUESYMBOL, 2);
            AddField("LowerLimit", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.LOWERLIMIT);
            AddField("LowerLimitSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.LOWERLIMITSYMBOL, 2);
            AddField("Setting1", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.SETTING1);
            AddField("Setting1Symbol", dbType.dbText, (int)IZ_ITEM_FIELDS.SETTING1SYMBOL, 2);
            AddField("Setting2", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.SETTING2);
            AddField("Setting2Symbol", dbType.dbText, (int)IZ_ITEM_FIELDS.SETTING2SYMBOL, 2);
            AddField("Setting3", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.SETTING3);
            AddField("Setting3Symbol", dbType.dbText, (int)IZ_ITEM_FIELDS.SETTING3SYMBOL, 2);
            AddField("Location", dbType.dbText, (int)IZ_ITEM_FIELDS.LOCATION, 20);
            AddField("SubCode1", dbType.dbText, (int)IZ_ITEM_FIELDS.SUBCODE1, 10);
            AddField("SubCode2", dbType.dbText, (int)IZ_ITEM_FIELDS.SUBCODE2, 10);
            AddField("StockWeightQty", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.STOCKWEIGHTQTY);
            AddField("StockWeightQtySymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.STOCKWEIGHTQTYSYMBOL, 2);
            AddField("OrderWeightQty", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.ORDERWEIGHTQTY);
            AddField("OrderWeightQtySymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.ORDERWEIGHTQTYSYMBOL, 2);
            AddField("SubTotalTarget", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.SUBTOTALTARGET);
            AddField("SubTotalTargetSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.SUBTOTALTARGETSYMBOL, 2);
            AddField("SubTotalTargetFrequency", dbType.dbInteger, (int)IZ_ITEM_FIELDS.SUBTOTALTARGETFREQUENCY);
            AddField("ItemName", dbType.dbText, (int)IZ_ITEM_FIELDS.ITEMNAME, nMaxNameLength);
            AddField("MaterialLot", dbType.dbText, (int)IZ_ITEM_FIELDS.MATERIALLOT, 32);
            AddField("WeightUpperLimit", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.WEIGHTUPPERLIMIT);
            AddField("WeightUpperLimitSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.WEIGHTUPPERLIMITSYMBOL, 2);
            AddField("WeightLowerLimit", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.WEIGHTLOWERLIMIT);
            AddField("WeightLowerLimitSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.WEIGHTLOWERLIMITSYMBOL, 2);
            AddField("FinishedWeightUpperLimit", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.FINISHEDWEIGHTUPPERLIMIT);
            AddField("FinishedWeightUpperLimitSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.FINISHEDWEIGHTUPPERLIMITSYMBOL, 2);
            AddField("FinishedWeightLowerLimit", dbType.dbDecimal, (int)IZ_ITEM_FIELDS.FINISHEDWEIGHTLOWERLIMIT);
            AddField("FinishedWeightLowerLimitSymbol", dbType.dbText, (int)IZ_ITEM_FIELDS.FINISHEDWEIGHTLOWERLIMITSYMBOL, 2);
            AddField("ProcessDateFlag", dbType.dbInteger, (int)IZ_ITEM_FIELDS.PROCESSDATEFLAG);
            AddField("ProcessTimePrintFlag", dbType.dbInteger, (int)IZ_ITEM_FIELDS.PROCESSTIMEPRINTFLAG);
            AddField("ProcessTimeFlag", dbType.dbInteger, (int)IZ_ITEM_FIELDS.PROCESSTIMEFLAG);
            AddField("ProcessTime", dbType.dbInteger, (int)IZ_ITEM_FIELDS.PROCESSTIME);
            AddField("UseByFlag", dbType.dbInteger, (int)IZ_ITEM_FIELDS.USEBYFLAG);
            AddField("UserByTimePrintFlag", dbType.dbInteger, (int)IZ_ITEM_FIELDS.USERBYTIMEPRINTFLAG);
            AddField("UserByTimeFlag", dbType.dbInteger, (int)IZ_ITEM_FIELDS.USERBYTIMEFLAG);
            AddField("UseByPeriod", dbType.dbInteger, (int)IZ_ITEM_FIELDS.USEBYPERIOD);
            AddField("UseByTime", dbType.dbInteger, (int)IZ_ITEM_FIELDS.USEBYTIME);
            AddField("FormatNo", dbType.dbInteger, (int)IZ_ITEM_FIELDS.FORMATNO);
            AddField("SubTotalFormatNo", dbType.dbInteger, (int)IZ_ITEM_FIELDS.SUBTOTALFORMATNO);
            AddField("Tare1No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.TARE1NO);
            AddField("Tare2No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.TARE2NO);
            AddField("NumberOfTare2", dbType.dbInteger, (int)IZ_ITEM_FIELDS.NUMBEROFTARE2);
            AddField("Barcode", dbType.dbText, (int)IZ_ITEM_FIELDS.BARCODE, 32);
            AddField("Free1No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.FREE1NO);
            AddField("Free2No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.FREE2NO);
            AddField("Free3No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.FREE3NO);
            AddField("Free4No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.FREE4NO);
            AddField("Free5No", dbType.dbInteger, (int)IZ_ITEM_FIELDS.FREE5NO);
            AddField("LogoNo", dbType.dbInteger, (int)IZ_ITEM_FIELDS.LOGONO);
            AddField("ScaleNo", dbType.dbInteger, (int)IZ_ITEM_FIELDS.SCALENO);
            AddField("LabelQty", dbType.dbInteger, (int)IZ_ITEM_FIELDS.LABELQTY);
            AddField("SubTotalLabelQty", dbType.dbInteger, (int)IZ_ITEM_FIELDS.SUBTOTALLABELQTY);
            AddField("Lot", dbType.dbText, (int)IZ_ITEM_FIELDS.LOT, 32);
            AddField("Lot2", dbType.dbText, (int)IZ_ITEM_FIELDS.LOT2, 32);
        }
    }
}
