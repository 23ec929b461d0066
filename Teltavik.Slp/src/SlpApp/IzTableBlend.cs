/*
 * Defines the blend table for IZ scales and writes it as comma-separated text: a header line of
 * column names, then one data line per blend row. Each blend line is followed by a fixed number,
 * nDetailCount, of weighing-detail groups. The three IZ methods check that spec is
 * ScaleSpecification.Blend and otherwise return false without writing anything. The 23 names in
 * BlendFIELDSNAMELIST, the columns added by AddTableFields and the values written by
 * GetScaleSendDataIz all follow one order. The 15 detail names follow the order of the
 * IZ_BLENDDATA_FIELDS values written for each detail row. Header and data columns line up only
 * while these lists stay in step.
 */
using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Holds one blend per row, keyed by record numbers up to MaxRecNo. Its detail rows arrive
    /// separately, as the rowSub array passed to GetScaleSendDataIz.
    /// </summary>
    [Serializable]
    public class IzTableBlend : SlpDbTable
    {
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
        /// Blend column names written by GetSendFieldsIdIz. They are the same 23 strings, in the
        /// same order, as the columns added in AddTableFields.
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


        //Tag 31 “Weighing Data Send” -> weighing setting Column Index 21 to 35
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
                                                                 };

        /// <summary>
        /// Names for one detail group. GetSendFieldsIdIz repeats all 15 once per detail slot, and
        /// GetScaleSendDataIz writes each detail row's values in this same order.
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
                                                                       };


        public IzTableBlend() : base()
        {
        }

        public override int FieldCnt
        {
            get
            {
                // Column count comes from the end marker of IZ_BLEND_FIELDS.
                return (int)IZ_BLEND_FIELDS.FIELDS_END;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                // Highest accepted record number is 99999999, the largest eight-digit value.
                return 99999999;
            }
        }

        /// <summary>
        /// Registers the 23 columns with their IZ_BLEND_FIELDS indexes. The text columns carry a
        /// length: 20 for BlendCode, 10 for each sub code and 99 for BlendName. All other columns
        /// are integers.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("BlendNo",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.NO); 
            AddField("BlendCode",                dbType.dbText,    (int)IZ_BLEND_FIELDS.BLENDCODE,                20);
            AddField("BlendSubCode1",            dbType.dbText,    (int)IZ_BLEND_FIELDS.BLENDSUBCODE1,            10);
            AddField("BlendSubCode2",            dbType.dbText,    (int)IZ_BLEND_FIELDS.BLENDSUBCODE2,            10);
            AddField("BatchNo",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.BATCHNO);
            AddField("BlendMethod",              dbType.dbInteger, (int)IZ_BLEND_FIELDS.BLENDMETHOD); //HP100, HP200, HP300, UWH
            AddField("MagnificationSetting",     dbType.dbInteger, (int)IZ_BLEND_FIELDS.MAGNIFICATIONSETTING); //1X, 2X, 5X, 50X ,10X, 100X
            AddField("BlendName",                dbType.dbText,    (int)IZ_BLEND_FIELDS.BLENDNAME,                99);
            AddField("ProcessDateFlag",          dbType.dbInteger, (int)IZ_BLEND_FIELDS.PROCESSDATEFLAG);
            AddField("ProcessTimePrintFlag",     dbType.dbInteger, (int)IZ_BLEND_FIELDS.PROCESSTIMEPRINTFLAG);
            AddField("ProcessTimeFlag",          dbType.dbInteger, (int)IZ_BLEND_FIELDS.PROCESSTIMEFLAG);
            AddField("ProcessTime",              dbType.dbInteger, (int)IZ_BLEND_FIELDS.PROCESSTIME);
            AddField("UseByFlag",                dbType.dbInteger, (int)IZ_BLEND_FIELDS.USEBYFLAG);
            AddField("UseByTimePrintFlag",       dbType.dbInteger, (int)IZ_BLEND_FIELDS.USEBYTIMEPRINTFLAG);
            AddField("UseByTimeFlag",            dbType.dbInteger, (int)IZ_BLEND_FIELDS.USEBYTIMEFLAG);
            AddField("UseByPeriod",              dbType.dbInteger, (int)IZ_BLEND_FIELDS.USEBYPERIOD);
            AddField("UseByTime",                dbType.dbInteger, (int)IZ_BLEND_FIELDS.USEBYTIME);
            AddField("BlendFormatNo",            dbType.dbInteger, (int)IZ_BLEND_FIELDS.BLENDFORMATNO);
            AddField("Free1No",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.FREE1NO);
            AddField("Free2No",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.FREE2NO);
            AddField("Free3No",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.FREE3NO);
            AddField("Free4No",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.FREE4NO);
            AddField("Free5No",                  dbType.dbInteger, (int)IZ_BLEND_FIELDS.FREE5NO);


        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        #region IZ scales
        public override bool GetSendFieldsIdIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec, int nDetailCount)
        {
            // A non-blend specification gets no header and false, so the caller sees this table
            // does not apply.
            if(spec != ScaleSpecification.Blend)
            {
                return false;
            }
            

            // Blend names are joined with commas, one written before every name except the first,
            // so this part has 23 names and 22 commas.
            for(int i = 0; i < BlendFIELDSNAMELIST.Length; i++)
            {
                if(i != 0)
                {
                    ar.WriteValue(",");
                }
                ar.WriteValue(BlendFIELDSNAMELIST[i]);
            }

            // Each detail slot adds a leading comma and then the 15 detail names joined by commas.
            // For example, nDetailCount 2 gives 23 + 2 × 15 = 53 header columns. With nDetailCount
            // 0 or less, only the blend names are written.
            for (int j = 0; j < nDetailCount; j++)
            {
                ar.WriteValue(",");
                for (int i = 0; i < BlendDataFIELDSNAMELIST.Length; i++)
                {
                    if (i != 0)
                    {
                        ar.WriteValue(",");
                    }
                    ar.WriteValue(BlendDataFIELDSNAMELIST[i]);
                }
            }

            // The header ends with Environment.NewLine rather than explicit bytes, so the line
            // ending follows the platform the program runs on.
            ar.WriteValue( System.Environment.NewLine ); //windows
            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
        {
            // Non-blend specifications write nothing and return false.
            if(spec != ScaleSpecification.Blend)
            {
                return false;
            }

            // Writes the record number as text, followed by a comma unless it is 0. For example, 5
            // gives "5," and 0 gives "0". No line ending is written here.
            ar.WriteValue(nSendRecNo.ToString());
            if(nSendRecNo != 0)
            {
                ar.WriteValue(",");
            }
            
            
            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override bool GetScaleSendDataIz(SlpCommsSerialize ar, DataRow row, DataRow[] rowSub, long nRecNo, ScaleSpecification spec, int nDetailCount)
        {
            // Same specification gate as the header and delete methods.
            if(spec != ScaleSpecification.Blend)
            {
                return false;
            }
             
            try
            {
                // Every value, integer columns included, goes through GetStringValue and then
                // WriteUTF8ValueDoubleQuotes. The values follow the order of BlendFIELDSNAMELIST,
                // with a bare comma between each pair.
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BLENDCODE));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BLENDSUBCODE1));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BLENDSUBCODE2));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BATCHNO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BLENDMETHOD));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.MAGNIFICATIONSETTING));
                ar.WriteValue(",");
                // BlendName, stored with length 99, is written through the same UTF-8 quoted
                // writer as every other value.
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BLENDNAME));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.PROCESSDATEFLAG));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.PROCESSTIMEPRINTFLAG));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.PROCESSTIMEFLAG));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.PROCESSTIME));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.USEBYFLAG));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.USEBYTIMEPRINTFLAG));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.USEBYTIMEFLAG));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.USEBYPERIOD));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.USEBYTIME));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.BLENDFORMATNO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.FREE1NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.FREE2NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.FREE3NO));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.FREE4NO));
                ar.WriteValue(",");
                // This is the last blend value and has no trailing comma. Each detail group that
                // follows supplies its own leading comma, exactly as in the header.
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)IZ_BLEND_FIELDS.FREE5NO));
                // With no detail rows, one empty detail group of 15 columns is written for each
                // of the nDetailCount slots, so the line matches the header.
                if(rowSub == null)
                {
                    for (int j = 0; j < nDetailCount; j++)
                    {
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    ar.WriteValue(",");
                    }
                }
                else
                {
                    // Each detail row writes a leading comma and then its 15 values joined by
                    // commas, so one row fills one header group. Every row in rowSub is written,
                    // even when there are more rows than nDetailCount.
                    for(int i = 0; i < rowSub.Length; i++)
                    {
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.ITEMNO));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.UPPERLIMIT));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.UPPERLIMITSYMBOL));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.STANDARDVALUE));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.STANDARDVALUESYMBOL));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.LOWERLIMIT));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.LOWERLIMITSYMBOL));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SETTING1));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SETTING1SYMBOL));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SETTING2));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SETTING2SYMBOL));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SETTING3));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SETTING3SYMBOL));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.SCALENO));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)IZ_BLENDDATA_FIELDS.QTY));
                    }

                    // The slots left over are padded with empty groups. For example, nDetailCount
                    // 3 with two rows adds one group of 15 commas, giving 23 + 3 × 15 = 68 columns
                    // to match the header. When rowSub.Length is nDetailCount or more, the count
                    // is zero or negative and no padding is written.
                    for (int i = 0; i < nDetailCount - rowSub.Length; i++)
                    {
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                        ar.WriteValue(",");
                    }

                }
                // The data line ends with Environment.NewLine, just as the header does.
                ar.WriteValue(System.Environment.NewLine ); //windows
            }
            catch(Exception ex)
            {
                // Any exception is logged and reported as false. Text written to ar before the
                // failure stays there, and the caller's only signal is the false result.
                theApp.m_EventLog.LogException(ex);

                return false;
            }
            
            return true;
        }
        #endregion IZ scales

        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            // Base defaults are applied first, so the six assignments after it replace any value
            // the base call gave those columns.
            base.SetDefaults(dataRow, nRecNo);

            // ProcessDateFlag, ProcessTimePrintFlag, ProcessTimeFlag, UseByFlag and
            // UseByTimePrintFlag all default to 1.
            SetValue(dataRow, (int)IZ_BLEND_FIELDS.PROCESSDATEFLAG, 1);
            SetValue(dataRow, (int)IZ_BLEND_FIELDS.PROCESSTIMEPRINTFLAG, 1);
            SetValue(dataRow, (int)IZ_BLEND_FIELDS.PROCESSTIMEFLAG, 1);
            SetValue(dataRow, (int)IZ_BLEND_FIELDS.USEBYFLAG, 1);
            SetValue(dataRow, (int)IZ_BLEND_FIELDS.USEBYTIMEPRINTFLAG, 1);
            // UseByTimeFlag alone defaults to 2, where ProcessTimeFlag gets 1.
            SetValue(dataRow, (int)IZ_BLEND_FIELDS.USEBYTIMEFLAG, 2);
        }
    }
}
