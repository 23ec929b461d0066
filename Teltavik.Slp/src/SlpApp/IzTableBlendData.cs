/*
 * Describes the detail rows of a blend: their column layout, the record number limit, how rows
 * from an older database get an OrderNo, and the defaults for a new row. AddTableFields gives each
 * column an IZ_BLENDDATA_FIELDS index, with BlendNo the exception. ConvertRowVersion and
 * SetDefaults write through those same indexes, and IzTableBlend.GetScaleSendDataIz reads them
 * when it adds a blend's details to its CSV line. The static id and name lists sit beside these
 * methods, and no method in this class reads them.
 */
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Weighing detail rows of a blend, keyed by BlendNo, with one row per ingredient item. OrderNo
    /// records the send and receive order.
    /// </summary>
    [Serializable]
    public class IzTableBlendData : SlpDbTable
    {
        /// <summary>
        /// Database versions at which this table changed: 3.0.46.9 added OrderNo.
        /// </summary>
        public enum SlpDbServerVer
        {
            /// <summary>
            /// ConvertRowVersion casts this member to int and compares it with nOldVersion, so its
            /// value must stay on the same numbering that callers use for the saved database
            /// version.
            /// </summary>
            SLPDB_SERVER_VER_3_0_46_9 = SlpDbVersion.Version469
        }

        // tag, FieldIdVal, DB colId
        // FieldIdVal is the value in the ScaleSend.xsd (grid maintained by SLP\FESA)
        public static string[] BlendFIELDSIDLIST = new string[] {
                                                                 "40501", //tag 1
                                                                 "40502", //tag 2
                                                                 "40522", //tag 3
                                                                 "40523", //tag 4
                                                                 "40550", //tag 5
                                                                 "40551", //tag 6
                                                                 "40552", //tag 7
                                                                 "40530", //tag 8
                                                                 "40220", //tag 9
                                                                 "40221", //tag 10
                                                                 "40222", //tag 11
                                                                 "40224", //tag 12
                                                                 "40225", //tag 13
                                                                 "40226", //tag 14
                                                                 "40227", //tag 15
                                                                 "40016", //tag 16
                                                                 "40229", //tag 17
                                                                 "40231", //tag 18
                                                                 "40244", //tag 19
                                                                 "40245", //tag 20
                                                                 "40246", //tag 21
                                                                 "40247", //tag 22
                                                                 "40248", //tag 23
                                                               };

        /// <summary>
        /// This holds the same 23 names, in the same order, as IzTableBlend.BlendFIELDSNAMELIST.
        /// The blend header line is written from that list, so a change made here alone does not
        /// alter what is sent.
        /// </summary>
        public static string[] BlendFIELDSNAMELIST = new string[] {
                                                                    "BlendNo",
                                                                    "BlendCode",
                                                                    "BlendSubCode1",
                                                                    "BlendSubCode2",
                                                                    "BatchNo",
                                                                    "BlendMethod",
                                                                    "MagnificationSetting",
                                                                    "BlendName",
                                                                    "ProcessDateFlag",
                                                                    "ProcessTimePrintFlag",
                                                                    "ProcessTimeFlag",
                                                                    "ProcessTime",
                                                                    "UseByFlag",
                                                                    "UseByTimePrintFlag",
                                                                    "UseByTimeFlag",
                                                                    "UseByPeriod",
                                                                    "UseByTime",
                                                                    "BlendFormatNo",
                                                                    "Free1No",
                                                                    "Free2No",
                                                                    "Free3No",
                                                                    "Free4No",
                                                                    "Free5No",

                                                                  };


        //Tag 31 “Weighing Data Send” -> Using of raw ingredient weighing setting, Column Index 21 to 34
        public static string[] BlendDataFIELDSIDLIST = new string[] { 
                                                                 "40001", //tag 21 column index 0 BlendDataFields
                                                                 "40009", //tag 22 column index 1
                                                                 "40010", //tag 23 column index 2
                                                                 "40011", //tag 24 column index 3
                                                                 "40012", //tag 25 column index 4
                                                                 "40013", //tag 26 column index 5
                                                                 "40014", //tag 27 column index 6
                                                                 "40015", //tag 28 column index 7
                                                                 "40016", //tag 29 column index 8
                                                                 "40017", //tag 30 column index 9
                                                                 "40018", //tag 31 column index 10
                                                                 "40019", //tag 32 column index 11
                                                                 "40020", //tag 33 column index 12
                                                                 "40560", //tag 34 column index 13
                                                                 "40561", //tag 35 column index 14
                                                                 "00000"  //tag 36 column index 15
                                                                 };

        /// <summary>
        /// There are 16 names here, including OrderNo. IzTableBlend writes only the first 15 values
        /// per detail and uses its own 15-name list.
        /// </summary>
        public static string[] BlendDataFIELDSNAMELIST = new string[] {
                                                                        "ItemNo",
                                                                        "UpperLimit",
                                                                        "UpperLimitSymbol",
                                                                        "StandardValue",
                                                                        "StandardValueSymbol",
                                                                        "LowerLimit",
                                                                        "LowerLimitSymbol",
                                                                        "Setting1",
                                                                        "Setting1Symbol",
                                                                        "Setting2",
                                                                        "Setting2Symbol",
                                                                        "Setting3",
                                                                        "Setting3Symbol",
                                                                        "ScaleNo",
                                                                        "Qty",
                                                                        "OrderNo",
                                                                       };


        public IzTableBlendData() : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                // The field count comes from the blend data group, not the blend header group.
                return (int)IZ_BLENDDATA_FIELDS.FIELDS_END;
            }
        }

        /// <summary>
        /// Detail rows share the blend table's limit of 99999999, the largest eight-digit number.
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                return 99999999;
            }
        }

        /// <summary>
        /// Columns are listed in the same order as BlendDataFIELDSNAMELIST. The one extra is
        /// BlendNo, which comes first and takes its index from IZ_BLEND_FIELDS.NO rather than from
        /// IZ_BLENDDATA_FIELDS, like the header table's BlendNo. Every other column uses the
        /// IZ_BLENDDATA_FIELDS index that the blend send line, ConvertRowVersion and SetDefaults
        /// address.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("BlendNo",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.NO); 

            AddField("ItemNo",                   dbType.dbInteger,  (int)IZ_BLENDDATA_FIELDS.ITEMNO);
            // Each of the five weight values (upper limit, standard value, lower limit and three
            // settings) is a decimal column. Each is followed by a 2-character text column for its
            // unit symbol, and SetDefaults fills that symbol column.
            AddField("UpperLimit",               dbType.dbDecimal,  (int)IZ_BLENDDATA_FIELDS.UPPERLIMIT);
            AddField("UpperLimitSymbol",         dbType.dbText,     (int)IZ_BLENDDATA_FIELDS.UPPERLIMITSYMBOL,     2);
            AddField("StandardValue",            dbType.dbDecimal,  (int)IZ_BLENDDATA_FIELDS.STANDARDVALUE);
            AddField("StandardValueSymbol",      dbType.dbText,     (int)IZ_BLENDDATA_FIELDS.STANDARDVALUESYMBOL,  2);
            AddField("LowerLimit",               dbType.dbDecimal,  (int)IZ_BLENDDATA_FIELDS.LOWERLIMIT);
            AddField("LowerLimitSymbol",         dbType.dbText,     (int)IZ_BLENDDATA_FIELDS.LOWERLIMITSYMBOL,     2);
            AddField("Setting1",                 dbType.dbDecimal,  (int)IZ_BLENDDATA_FIELDS.SETTING1);
            AddField("Setting1Symbol",           dbType.dbText,     (int)IZ_BLENDDATA_FIELDS.SETTING1SYMBOL,       2);
            AddField("Setting2",                 dbType.dbDecimal,  (int)IZ_BLENDDATA_FIELDS.SETTING2);
            AddField("Setting2Symbol",           dbType.dbText,     (int)IZ_BLENDDATA_FIELDS.SETTING2SYMBOL,       2);
            AddField("Setting3",                 dbType.dbDecimal,  (int)IZ_BLENDDATA_FIELDS.SETTING3);
            AddField("Setting3Symbol",           dbType.dbText,     (int)IZ_BLENDDATA_FIELDS.SETTING3SYMBOL,       2);
            // ScaleNo and Qty are the last two values the blend send line writes for each detail.
            // Any column added after them is stored but not sent unless that line is extended as
            // well.
            AddField("ScaleNo",                  dbType.dbInteger,  (int)IZ_BLENDDATA_FIELDS.SCALENO);
            AddField("Qty",                      dbType.dbInteger,  (int)IZ_BLENDDATA_FIELDS.QTY);
            // OrderNo is the 16th name in BlendDataFIELDSNAMELIST and pairs with the last entry of
            // BlendDataFIELDSIDLIST. It is the only column that ConvertRowVersion writes.
            AddField("OrderNo",                  dbType.dbInteger,  (int)IZ_BLENDDATA_FIELDS.ORDERNO); //keeps track of send/receive order
        }

        /// <summary>
        /// For rows from a database older than SLPDB_SERVER_VER_3_0_46_9, which had no OrderNo,
        /// OrderNo is filled from nCount. This keeps the converted rows in their existing sequence.
        /// </summary>
        public override void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
        {
            // src is not read in either branch. Rows saved at SLPDB_SERVER_VER_3_0_46_9 or later
            // skip this block, and this override writes nothing to dest for them. For older rows,
            // if the caller passes nCount 1, 2 and 3 for three rows, they get OrderNo 1, 2 and 3
            // in that order.
            if(nOldVersion < (int)SlpDbServerVer.SLPDB_SERVER_VER_3_0_46_9)
            {
                // OrderNo is addressed by the same IZ_BLENDDATA_FIELDS index that AddTableFields
                // registered for it. Because of that, the converted value lands in the OrderNo
                // column even though the old row had none.
                dest[(int)IZ_BLENDDATA_FIELDS.ORDERNO] = nCount;
            }
        }

        /// <summary>
        /// The base defaults are applied first and the symbol columns are set afterwards. The "g"
        /// values therefore replace anything the base step put in those six columns.
        /// </summary>
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            base.SetDefaults(dataRow, nRecNo);

            // All unit symbols default to "g". The symbol columns are 2 characters wide.
            SetValue(dataRow, (int)IZ_BLENDDATA_FIELDS.UPPERLIMITSYMBOL,     "g");
            SetValue(dataRow, (int)IZ_BLENDDATA_FIELDS.STANDARDVALUESYMBOL,  "g");
            SetValue(dataRow, (int)IZ_BLENDDATA_FIELDS.LOWERLIMITSYMBOL,     "g");
            SetValue(dataRow, (int)IZ_BLENDDATA_FIELDS.SETTING1SYMBOL,       "g");
            SetValue(dataRow, (int)IZ_BLENDDATA_FIELDS.SETTING2SYMBOL,       "g");
            // Only the six symbol columns are set here. Numeric columns such as the limits,
            // ScaleNo, Qty and OrderNo keep whatever base.SetDefaults gave them.
            SetValue(dataRow, (int)IZ_BLENDDATA_FIELDS.SETTING3SYMBOL,       "g");
        }
    }
}
