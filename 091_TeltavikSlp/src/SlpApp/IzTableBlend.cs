using System;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Blend header table. Each row is sent to IZ scales as one CSV line, followed by up to
    /// nDetailCount groups of weighing details taken from the blend data rows.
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
        /// The names are written as header columns in exactly this order. It must match the value
        /// order in GetScaleSendDataIz, or the values land under the wrong headers.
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
        /// Per-detail header names, repeated once for each detail slot. There are 15 names here,
        /// matching the 15 values written per detail row and the 15 empty commas written per
        /// missing slot.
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
                // Only the blend header fields are in this table; the weighing details live in
                // IzTableBlendData.
                return (int)FieldIdRangeIzBlendGroup.FIELD_IZ_BLEND_GROUP_0_COUNT;
            }
        }

        public override long MaxRecNo
        {
            get
            {
                // Record numbers are limited to 8 decimal digits, so the highest is 99999999.
                return 99999999;
            }
        }

        public override void AddTableFields()
        {
            // The text lengths here (20, 10, 10, 99) set the column sizes. A value longer than its
            // size may not fit the record.
            AddField("BlendNo",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdBlendNo); 
            AddField("BlendCode",                dbType.dbText,    (int)FieldIdBlend.FieldIdBlendCode,                20);
            AddField("BlendSubCode1",            dbType.dbText,    (int)FieldIdBlend.FieldIdBlendSubCode1,            10);
            AddField("BlendSubCode2",            dbType.dbText,    (int)FieldIdBlend.FieldIdBlendSubCode2,            10);
            AddField("BatchNo",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdBatchNo);
            AddField("BlendMethod",              dbType.dbInteger, (int)FieldIdBlend.FieldIdBlendMethod); //HP100, HP200, HP300, UWH
            AddField("MagnificationSetting",     dbType.dbInteger, (int)FieldIdBlend.FieldIdMagnificationSetting); //1X, 2X, 5X, 50X ,10X, 100X
            AddField("BlendName",                dbType.dbText,    (int)FieldIdBlend.FieldIdBlendName,                99);
            AddField("ProcessDateFlag",          dbType.dbInteger, (int)FieldIdBlend.FieldIdProcessDateFlag);
            AddField("ProcessTimePrintFlag",     dbType.dbInteger, (int)FieldIdBlend.FieldIdProcessTimePrintFlag);
            AddField("ProcessTimeFlag",          dbType.dbInteger, (int)FieldIdBlend.FieldIdProcessTimeFlag);
            AddField("ProcessTime",              dbType.dbInteger, (int)FieldIdBlend.FieldIdProcessTime);
            AddField("UseByFlag",                dbType.dbInteger, (int)FieldIdBlend.FieldIdUseByFlag);
            AddField("UseByTimePrintFlag",       dbType.dbInteger, (int)FieldIdBlend.FieldIdUseByTimePrintFlag);
            AddField("UseByTimeFlag",            dbType.dbInteger, (int)FieldIdBlend.FieldIdUseByTimeFlag);
            AddField("UseByPeriod",              dbType.dbInteger, (int)FieldIdBlend.FieldIdUseByPeriod);
            AddField("UseByTime",                dbType.dbInteger, (int)FieldIdBlend.FieldIdUseByTime);
            AddField("BlendFormatNo",            dbType.dbInteger, (int)FieldIdBlend.FieldIdBlendFormatNo);
            AddField("Free1No",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdFree1No);
            AddField("Free2No",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdFree2No);
            AddField("Free3No",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdFree3No);
            AddField("Free4No",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdFree4No);
            AddField("Free5No",                  dbType.dbInteger, (int)FieldIdBlend.FieldIdFree5No);


        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        #region IZ scales
        public override bool GetSendFieldsIdIz(SlpCommsSerialize ar, SlpScaleCmd cmd, ScaleSpecification spec, int nDetailCount)
        {
            // Only the Blend specification is handled; any other spec writes nothing and returns
            // false.
            if(spec != ScaleSpecification.Blend)
            {
                return false;
            }
            

            for(int i = 0; i < BlendFIELDSNAMELIST.Length; i++)
            {
                if(i != 0)
                {
                    ar.WriteValue(",");
                }
                ar.WriteValue(BlendFIELDSNAMELIST[i]);
            }

            // Each detail group is preceded by a comma, so the header has 23 + 15 × nDetailCount
            // columns. For example, nDetailCount 2 gives 53 columns.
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

            ar.WriteValue( System.Environment.NewLine ); //windows
            return true;
        }

        /////////////////////////////////////////////////////////////////////////////////////////////
        public override bool GetScaleDeleteDataIz(SlpCommsSerialize ar, int nSendRecNo, ScaleSpecification spec)
        {
            // Record numbers are written as a comma-separated list. A comma follows every number
            // except 0, so 0 ends the list without a trailing comma.
            if(spec != ScaleSpecification.Blend)
            {
                return false;
            }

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
            // Writes one CSV line for the Blend spec. Every value is quoted UTF-8, and the column
            // count must equal the header from GetSendFieldsIdIz for the same nDetailCount.
            if(spec != ScaleSpecification.Blend)
            {
                return false;
            }
             
            try
            {
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendNo));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendCode));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendSubCode1));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendSubCode2));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBatchNo));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendMethod));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdMagnificationSetting));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendName));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdProcessDateFlag));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdProcessTimePrintFlag));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdProcessTimeFlag));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdProcessTime));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdUseByFlag));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdUseByTimePrintFlag));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdUseByTimeFlag));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdUseByPeriod));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdUseByTime));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdBlendFormatNo));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdFree1No));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdFree2No));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdFree3No));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdFree4No));
                ar.WriteValue(",");
                ar.WriteUTF8ValueDoubleQuotes(GetStringValue(row, (int)FieldIdBlend.FieldIdFree5No));
                // With no detail rows, only one empty detail group of 15 columns is written,
                // whatever nDetailCount is. The line then matches a header only when nDetailCount
                // is 1.
                if(rowSub == null)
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
                else
                {
                    // Each detail row adds a leading comma and then its 15 values, in the order of
                    // BlendDataFIELDSNAMELIST.
                    for(int i = 0; i < rowSub.Length; i++)
                    {
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdItemNo));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdUpperLimit));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdUpperLimitSymbol));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdStandardValue));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdStandardValueSymbol));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdLowerLimit));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdLowerLimitSymbol));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdSetting1));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdSetting1Symbol));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdSetting2));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdSetting2Symbol));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdSetting3));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdSetting3Symbol));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdScaleNo));
                        ar.WriteValue(",");
                        ar.WriteUTF8ValueDoubleQuotes(GetStringValue(rowSub[i], (int)FieldIdBlendData.FieldIdQty));
                    }

                    // Pads the missing slots with empty groups of 15 commas, so that 3 rows with
                    // nDetailCount 5 still give 5 groups. If there are more rows than
                    // nDetailCount, the loop does not run and nothing is trimmed.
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
                ar.WriteValue(System.Environment.NewLine ); //windows
            }
            catch(Exception ex)
            {
                // On any failure the exception is logged and false is returned. Part of the line
                // may already be written to ar by then.
                theApp.m_EventLog.LogException(ex);

                return false;
            }
            
            return true;
        }
        #endregion IZ scales

        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            // New blends start with the process and use-by flags set to 1, except UseByTimeFlag,
            // which is set to 2.
            base.SetDefaults(dataRow, nRecNo);

            SetValue(dataRow, (int)FieldIdBlend.FieldIdProcessDateFlag, 1);
            SetValue(dataRow, (int)FieldIdBlend.FieldIdProcessTimePrintFlag, 1);
            SetValue(dataRow, (int)FieldIdBlend.FieldIdProcessTimeFlag, 1);
            SetValue(dataRow, (int)FieldIdBlend.FieldIdUseByFlag, 1);
            SetValue(dataRow, (int)FieldIdBlend.FieldIdUseByTimePrintFlag, 1);
            SetValue(dataRow, (int)FieldIdBlend.FieldIdUseByTimeFlag, 2);
        }
    }
}
