/*
 * Defines a 70-column nutrition record keyed by Nutrition_No and moves it between the database and
 * scales in two wire formats. For IPEMZ and UNI7 models, GetScaleSendData and
 * ProcessReceivedRecord both run the same positional serializers (SerializeScaleDataWM4000,
 * SerializeScaleDataUni7), so one field order defines the layout in both directions. For the NET4
 * models, a send is a header line of numeric field ids from GetSendFieldsIdNet4 followed by value
 * lines in the same order from SerializeScaleDataNet4. Replies are parsed by
 * ProcessReceivedRecordNet4, which maps each field id back to a column index through
 * NUTRITIONUSAFIELDSIDLIST. The Canada country setting changes each layout: NET4 lines gain two
 * sugar percentage columns, while the EMZ layout fills or skips one slot, and these checks must
 * stay in step.
 */
using System;
using System.Data;
using System.Collections;
using System.Windows.Forms;

using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;



namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Serializable table definition. The column indexes fixed in AddTableFields are used as
    /// literal numbers by every serializer below, so reordering or inserting a column shifts wire
    /// positions everywhere.
    /// </summary>
    [Serializable()]
    public class NutritionUSATable : SlpDbTable
    {
        /// <summary>
        /// Upper bound on Nutrition_No values, reported through MaxRecNo: at most six decimal
        /// digits.
        /// </summary>
        public const int nMaxNo = 999999;

        public NutritionUSATable()
            : base()
        {
        }

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields, which declare columns 0
        /// through 69.
        /// </summary>
        public override int FieldCnt
        {
            get { return 70; }
        }

        /// <summary>
        /// Returns nMaxNo, so changing that constant changes the record-number limit reported for
        /// this table.
        /// </summary>
        public override long MaxRecNo
        {
            get { return nMaxNo; }
        }

        /// <summary>
        /// Equals the longest text width declared in AddTableFields: ServingSize, ServingSize2,
        /// Form1 and Form2 are 40. The value is fixed here rather than derived from those
        /// declarations, so it has to be kept in step by hand.
        /// </summary>
        public static int MaxTextLength
        {
            get { return 40; }
        }

        //-------------------------------------------------------------------------------
        // Add the fields details
        //-------------------------------------------------------------------------------
        public override void AddTableFields()
        {
            // Column 0 is the integer record key. ProcessReceivedRecordNet4 looks rows up with a
            // filter on this name, and every serializer writes it first as a numeric value. The
            // trailing comments on the text columns give each column's NET4 field id, which is
            // always 30227 plus the column index; for example, Calories at index 5 is 30232.
            AddField("Nutrition_No", dbType.dbInteger, 0);
                                                                  //incflag
            AddField("ServingPerContainer", dbType.dbText, 1, 10);//30228      true
            AddField("ServingSize", dbType.dbText, 2, 40);        //30229      true
            AddField("ServingSize2", dbType.dbText, 3, 40);       //30230      true

            // Columns 4 to 30 hold the first set of values: Form1 is 40 wide, amounts are 8 and
            // percentages are 5. The serializers repeat these widths as their last argument, so a
            // width changed here must be changed there too.
            AddField("Form1", dbType.dbText, 4, 40); //30231      true
            AddField("Calories", dbType.dbText, 5, 8); //30232      true
            AddField("TotalFat", dbType.dbText, 6, 8); //30233      true
            AddField("TotalFatPer", dbType.dbText, 7, 5); //30234      true
            AddField("SaturatedFat", dbType.dbText, 8, 8); //30235      true
            AddField("SaturatedFatPer", dbType.dbText, 9, 5); //30236      true
            AddField("TransFat", dbType.dbText, 10, 8); //30237      true
            AddField("Cholesterol", dbType.dbText, 11, 8); //30238      true
            AddField("CholesterolPer", dbType.dbText, 12, 5); //30239      true
            AddField("Sodium", dbType.dbText, 13, 8); //30240      true
            AddField("SodiumPer", dbType.dbText, 14, 5); //30241      true
            AddField("TotalCarbohydrate", dbType.dbText, 15, 8); //30242      true
            AddField("TotalCarbohydratePer", dbType.dbText, 16, 5); //30243      true
            AddField("DietaryFiber", dbType.dbText, 17, 8); //30244      true
            AddField("DietaryFiberPer", dbType.dbText, 18, 5); //30245      true
            AddField("TotalSugar", dbType.dbText, 19, 8); //30246      true
            AddField("AddedSugar", dbType.dbText, 20, 8); //30247      true
            AddField("AddedSugarPer", dbType.dbText, 21, 5); //30248      true
            AddField("Protein", dbType.dbText, 22, 8); //30249      true
            AddField("VitaminD", dbType.dbText, 23, 8); //30250      true
            AddField("VitaminDPer", dbType.dbText, 24, 5); //30251      true
            AddField("Calcium", dbType.dbText, 25, 8); //30252      true
            AddField("CalciumPer", dbType.dbText, 26, 5); //30253      true
            AddField("Iron", dbType.dbText, 27, 8); //30254      true
            AddField("IronPer", dbType.dbText, 28, 5); //30255      true
            AddField("Potassium", dbType.dbText, 29, 8); //30256      true
            AddField("PotassiumPer", dbType.dbText, 30, 5); //30257      true
            // Form2 starts the second set, columns 31 to 57, which mirrors columns 4 to 30 with a
            // 2 suffix. Only SerializeScaleDataNet4 sends this set.
            AddField("Form2", dbType.dbText, 31, 40); //30258      true

            AddField("Calories2", dbType.dbText, 32, 8); //30259      true
            AddField("TotalFat2", dbType.dbText, 33, 8); //30260      true
            AddField("TotalFat2Per", dbType.dbText, 34, 5); //30261      true
            AddField("SaturatedFat2", dbType.dbText, 35, 8); //30262      true
            AddField("SaturatedFat2Per", dbType.dbText, 36, 5); //30263      true
            AddField("TransFat2", dbType.dbText, 37, 8); //30264      true
            AddField("Cholesterol2", dbType.dbText, 38, 8); //30265      true
            AddField("Cholesterol2Per", dbType.dbText, 39, 5); //30266      true
            AddField("Sodium2", dbType.dbText, 40, 8); //30267      true
            AddField("Sodium2Per", dbType.dbText, 41, 5); //30268      true
            AddField("TotalCarbohydrate2", dbType.dbText, 42, 8); //30269      true
            AddField("TotalCarbohydrate2Per", dbType.dbText, 43, 5); //30270      true
            AddField("DietaryFiber2", dbType.dbText, 44, 8); //30271      true
            AddField("DietaryFiber2Per", dbType.dbText, 45, 5); //30272      true
            AddField("TotalSugar2", dbType.dbText, 46, 8); //30273      true
            AddField("AddedSugar2", dbType.dbText, 47, 8); //30274      true
            AddField("AddedSugar2Per", dbType.dbText, 48, 5); //30275      true
            AddField("Protein2", dbType.dbText, 49, 8); //30276      true
            AddField("VitaminD2", dbType.dbText, 50, 8); //30277      true
            AddField("VitaminD2Per", dbType.dbText, 51, 5); //30278      true
            AddField("Calcium2", dbType.dbText, 52, 8); //30279      true
            AddField("Calcium2Per", dbType.dbText, 53, 5); //30280      true
            AddField("Iron2", dbType.dbText, 54, 8); //30281      true
            AddField("Iron2Per", dbType.dbText, 55, 5); //30282      true
            AddField("Potassium2", dbType.dbText, 56, 8); //30283      true
            AddField("Potassium2Per", dbType.dbText, 57, 5); //30284      true

            // Columns 58 to 67 are five free amount/percentage pairs, written by every serializer
            // after the fixed nutrients.
            AddField("NutritionFree1", dbType.dbText, 58, 8); //30285      true
            AddField("NutritionFree1Per", dbType.dbText, 59, 5); //30286      true
            AddField("NutritionFree2", dbType.dbText, 60, 8); //30287      true
            AddField("NutritionFree2Per", dbType.dbText, 61, 5); //30288      true
            AddField("NutritionFree3", dbType.dbText, 62, 8); //30289      true
            AddField("NutritionFree3Per", dbType.dbText, 63, 5); //30290      true
            AddField("NutritionFree4", dbType.dbText, 64, 8); //30291      true
            AddField("NutritionFree4Per", dbType.dbText, 65, 5); //30292      true
            AddField("NutritionFree5", dbType.dbText, 66, 8); //30293      true
            AddField("NutritionFree5Per", dbType.dbText, 67, 5); //30294      true
            // The total sugar percentages are appended as columns 68 and 69, leaving earlier
            // indexes unchanged. On the NET4 wire they follow TotalSugar and TotalSugar2 and
            // appear only for Canada. The EMZ layouts carry column 68 alone, in the slot after
            // TotalSugar.
            AddField("TotalSugarPer", dbType.dbText, 68, 5); //30295      true
            AddField("TotalSugar2Per", dbType.dbText, 69, 5); //30296      true
        }

        /// <summary>
        /// A nutrition record is active when server table 1 holds a row with the same record number
        /// and that table's client definition reports the row active. A missing matching row makes
        /// the record inactive.
        /// </summary>
        public override bool IsActive(DataRow row)
        {
            // Without a server table there is nothing to look the record up in, so every row
            // counts as active.
            if (m_serverTable == null)
                return true;

            // Server table 1 is reached through m_slpDb of this table's own server table. Its
            // DataTable is fetched and searched on every call.
            SlpDbServerTable table = m_serverTable.m_slpDb.GetServerTable(1);
            DataTable dt = table.GetDataTable();
            DataRow pluItemRow = table.FindRow(dt, GetRecordNo(row));
            if (pluItemRow == null)
                return false;

            return table.m_clientTable.IsActive(pluItemRow);
        }

        /// <summary>
        /// Only IPEMZ and UNI7 frames are understood, and both use the base record-number parsing.
        /// Any other model returns ScaleReceiveDataInvalid with nRecNo left at 0.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo)
        {
            SlpErrCode rc = SlpErrCode.OK;
            nRecNo = 0;

            switch ((SlpScaleModel)scale.m_nModel)
            {
                case SlpScaleModel.IPEMZ:
                    rc = base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    break;

                case SlpScaleModel.UNI7:
                    rc = base.ReadReceiveRecNo(scale, table, aRcvData, out nRecNo);
                    break;

                default:
                    rc = SlpErrCode.ScaleReceiveDataInvalid;
                    break;
            }
            return rc;
        }

        /// <summary>
        /// Sends use message number 1053 for both IPEMZ and UNI7, and return true only when the
        /// serializer returns OK. Other models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    nMsgNo = 1053;
                    return (SerializeScaleDataWM4000(ar, row) == SlpErrCode.OK);
                case SlpScaleModel.UNI7:
                    nMsgNo = 1053;
                    return (SerializeScaleDataUni7(ar, row) == SlpErrCode.OK);
            }
            return false;
        }

        /// <summary>
        /// Deletes for IPEMZ and UNI7 use message number 53 and carry only the record number. Other
        /// models return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    nMsgNo = 53;
                    // The record number is written directly rather than read from a row, because
                    // no row data is needed for a delete.
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;

                case SlpScaleModel.UNI7:
                    nMsgNo = 53;
                    SerializeEmzValueDirect(ar, nSendRecNo);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the opening request for a command. The cmd argument is not examined: every IPEMZ
        /// or UNI7 request is message 2053 with body 0 and a comma, and every listed NET4 model
        /// gets message 110 with a field-id line and a value line. Any other model returns false.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                // The EMZ Commn Start message is the same for all commands.
                case SlpScaleModel.IPEMZ:
                    nMsgNo = 2053;
                    ar.WriteValue("0,");                    
                    break;

                case SlpScaleModel.UNI7:
                    nMsgNo = 2053;
                    ar.WriteValue("0,");                    
                    break;

                // The NET4 request message is ($N110) $N specific
                // however, it is similar for all commands.
                case SlpScaleModel.WMAI:  // WM4000
                              
                // The stacked labels share the body below, so WMAI, UNI9, UNI8, UNI10 and WMMICRO
                // all build the same request.
                case SlpScaleModel.UNI9:  // 9000
                case SlpScaleModel.UNI8:  // 8000  

                case SlpScaleModel.UNI10:
               
                case SlpScaleModel.WMMICRO:
                    // Request layout: a header naming field ids 30225, 30226 and 30227, then CR
                    // LF. Next come the matching values: 0, GetNet4DeptNo for this scale's id, and
                    // 0, followed by CR LF. With 3 from GetNet4DeptNo, the second line reads
                    // 0,3,0.
                    nMsgNo = 110;
                    ar.WriteValue(":30225,");
                    ar.WriteValue(":30226,");
                    ar.WriteValue(":30227");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    ar.WriteValue("0,");
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(13);
                    ar.WriteByteValue(10);
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the same two-line request as the NET4 branch of GetCommandRequestData, for any
        /// model, except that the third value is the caller's sDesc instead of 0. sDesc is written
        /// exactly as given, with no quoting or trailing separator.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 110;
            ar.WriteValue(":30225,");
            ar.WriteValue(":30226,");
            ar.WriteValue(":30227");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);

            return true;
        }


        /// <summary>
        /// Receiving counterpart of GetScaleSendData: the same serializers run on the received data
        /// and row, so the field order here is exactly the send order. nRecNo is not used and
        /// bUpdateChildren is left unchanged. Other models report OperationNotSupported.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    return SerializeScaleDataWM4000(ar, row);
                case SlpScaleModel.UNI7:
                    return SerializeScaleDataUni7(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        //-------------------------------------------------------------------------
        // Functions for NET4
        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public static string[] NUTRITIONUSAFIELDSIDLIST ={"30227", "30228", "30229", "30230", "30231", "30232", "30233",
            "30234", "30235", "30236", "30237", "30238", "30239", "30240", "30241", "30242", "30243", "30244", "30245",
            "30246", "30247", "30248", "30249", "30250", "30251", "30252", "30253", "30254", "30255", "30256", "30257",
            "30258", "30259", "30260", "30261", "30262", "30263", "30264", "30265", "30266", "30267", "30268", "30269",
            "30270", "30271", "30272", "30273", "30274", "30275", "30276", "30277", "30278", "30279", "30280", "30281",
            "30282", "30283", "30284", "30285", "30286", "30287", "30288", "30289", "30290", "30291", "30292", "30293",
            "30294", "30295", "30296"};
        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        private int GetFieldsIdNet4(string sFieldId)
        {
            // Maps a NET4 field id to its column index by linear search through
            // NUTRITIONUSAFIELDSIDLIST, whose position i holds the id for column i (70 entries,
            // 30227 to 30296). For example, "30232" returns 5 (Calories). Ids outside the list,
            // such as 30225 and 30226, return -1, and callers skip those.
            int nRecNo = -1;
            for (int i = 0; i < NUTRITIONUSAFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == NUTRITIONUSAFIELDSIDLIST[i].ToString())
                {
                    nRecNo = i;
                    break;
                }
            }
            return nRecNo;
        }
        //-------------------------------------------------------------------------
        //-------------------------------------------------------------------------
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList,
            ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            // Parses one NET4 record from two parallel lists, where value i belongs to field id i.
            // The first pass only extracts the key; the second writes every recognised column into
            // the chosen row.
            SlpErrCode rc = SlpErrCode.OK;
            nRecNo = 0;
           

            row = null;

            try
            {
                // First pass: look for field id 30227 (index 0) and parse its value as the record
                // number. Setting i to Count ends the loop after the first match. Without that id
                // nRecNo stays 0, and a non-numeric value throws into the catch below.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nfieldId != -1)
                    {                        
                        switch (nfieldId)
                        {
                            case 0:
                                nRecNo = System.Convert.ToInt64(aValueList[i].ToString());
                                i = aFieldIdList.Count;
                                break;
                        }
                    }
                }

              
                // Looks up the stored record with that key. The filter text is built from a long,
                // so it is always a plain number.
                DataRow[] rows = dt.Select("Nutrition_No = " + nRecNo.ToString());
                if (rows.Length > 0)
                {
                    // In compare mode the stored row is not written to. A detached row from
                    // dt.NewRow is given defaults, passed to CopyRowData together with the stored
                    // row, and receives the incoming values instead. That row is never added to
                    // dt.
                    if (bCompare)
                    {
                        DataRow tblRow = dt.NewRow();
                        SetDefaults(tblRow, nRecNo);
                        SlpDbServerTable.CopyRowData(tblRow, rows[0]);
                        row = tblRow;
                    }
                    else
                        row = rows[0];
                }
                else
                {
                    // Unknown key: start a new row with defaults for nRecNo and flag it as new.
                    // bIsNew is only ever set to true, so on the other paths it keeps the caller's
                    // value.
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo);
                    bIsNew = true;
                }                

                
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    // Second pass: every value whose id maps to a column is stored at that index,
                    // including the key itself at column 0. Unrecognised ids are ignored.
                    int nfieldId = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nfieldId != -1)
                    {
                        if(!IsStringValue(nfieldId))
                        {
                            string sValue = aValueList[i].ToString();
                            // Escaped quotes are removed before plain ones, so no stray backslash
                            // is left behind. A value received as 5g wrapped in escaped quotes, or
                            // in plain quotes, is stored as 5g.
                            sValue = sValue.Replace("\\\"", "");
                            sValue = sValue.Replace("\"", "");                            
                            SetValue(row, nfieldId, sValue);
                        }
                        else
                        {
                            string sValue = aValueList[i].ToString();
                            sValue = SlpConvert.ReadNet4Description(sValue);
                            sValue = sValue.Substring(8, sValue.Length - 8);                                                      
                            SetValue(row, nfieldId, sValue);
                        }
                    }
                }

                // Keeps the third received value in m_sNet4RequestDesc. With fewer than three
                // values this throws before a new row is added to dt.
                m_sNet4RequestDesc = aValueList[2].ToString();
                // New rows join dt only outside compare mode. When bCompare is false and the key
                // already existed, the stored row was edited in place above.
                if (bIsNew && !bCompare)
                    dt.Rows.Add(row);

                bUpdateChildren = false;
            }
            catch (Exception e)
            {
                // Any parse or lookup failure is logged and reported as invalid received data. row
                // may already be assigned when this happens.
                theApp.m_EventLog.LogException(e);
                rc = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return rc;
        }

        //-------------------------------------------------------------------------
        private bool IsStringValue(int nfieldId)
        {
            return false;
        }
        //-------------------------------------------------------------------------
        // nScaleID - comventional scale ID
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            // NET4 sends use message 110 for UNI8, UNI9, WMAI, JAUNI8 and JAUNI9. For these models
            // true is returned whatever code SerializeScaleDataNet4 produces; other models return
            // false with nMsgNo 0.
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:                                                           
                case SlpScaleModel.UNI9:
                    nMsgNo = 110;
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;
                case SlpScaleModel.WMAI:                    
               
                case SlpScaleModel.JAUNI8:
                case SlpScaleModel.JAUNI9:
                    nMsgNo = 110;
                    SerializeScaleDataNet4(ar, row, nScaleId);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }

            return true;
        }
       
        //--------------------------------------------------------------
        // nScaleId - concentional scale ID
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            // Writes one NET4 value line whose positions must match the header from
            // GetSendFieldsIdNet4. The constant nProdCode and the GetNet4DeptNo value fill the
            // 30225 and 30226 slots. Then come column 0 and columns 1 to 67 in order, with the
            // Canada-only columns 68 and 69 inserted.
            SlpErrCode rc = SlpErrCode.OK;

            try
            {
                int nProdCode = 1;
                SerializeEmzValueDirect(ar, nProdCode);                
                int nDeptNo = GetNet4DeptNo(nScaleId);                
                SerializeEmzValueDirect(ar, nDeptNo);               
                // The key goes out as a numeric value. Every other column goes out as a string
                // limited to the given width, which repeats the width declared in AddTableFields.
                SerializeEmzValue(ar, row, 0);
                SerializeEmzStringValue(ar, row, 1, 10); //ServingPerContainer
                SerializeEmzStringValue(ar, row, 2, 40); //ServingSize
                SerializeEmzStringValue(ar, row, 3, 40); //ServingSize2

                // Form1 is sent here, and so are Form2 and the whole second set further on,
                // although the EMZ serializers leave them out.
                SerializeEmzStringValue(ar, row, 4, 40);
                SerializeEmzStringValue(ar, row, 5, 8);
                SerializeEmzStringValue(ar, row, 6, 8);
                SerializeEmzStringValue(ar, row, 7, 5);
                SerializeEmzStringValue(ar, row, 8, 8);
                SerializeEmzStringValue(ar, row, 9, 5);
                SerializeEmzStringValue(ar, row, 10, 8);
                SerializeEmzStringValue(ar, row, 11, 8);
                SerializeEmzStringValue(ar, row, 12, 5);
                SerializeEmzStringValue(ar, row, 13, 8);
                SerializeEmzStringValue(ar, row, 14, 5);
                SerializeEmzStringValue(ar, row, 15, 8);
                SerializeEmzStringValue(ar, row, 16, 5);
                SerializeEmzStringValue(ar, row, 17, 8);
                SerializeEmzStringValue(ar, row, 18, 5);
                SerializeEmzStringValue(ar, row, 19, 8);                
                // Canada only: TotalSugarPer (column 68) follows TotalSugar. GetSendFieldsIdNet4
                // adds 30295 under the same test, so both lines have 72 entries instead of 70.
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada) SerializeEmzStringValue(ar, row, 68, 5);
                SerializeEmzStringValue(ar, row, 20, 8);
                SerializeEmzStringValue(ar, row, 21, 5);
                SerializeEmzStringValue(ar, row, 22, 8);
                SerializeEmzStringValue(ar, row, 23, 8);
                SerializeEmzStringValue(ar, row, 24, 5);
                SerializeEmzStringValue(ar, row, 25, 8);
                SerializeEmzStringValue(ar, row, 26, 5);
                SerializeEmzStringValue(ar, row, 27, 8);
                SerializeEmzStringValue(ar, row, 28, 5);
                SerializeEmzStringValue(ar, row, 29, 8);
                SerializeEmzStringValue(ar, row, 30, 5);
                SerializeEmzStringValue(ar, row, 31, 40);
                SerializeEmzStringValue(ar, row, 32, 8);
                SerializeEmzStringValue(ar, row, 33, 8);
                SerializeEmzStringValue(ar, row, 34, 5);
                SerializeEmzStringValue(ar, row, 35, 8);
                SerializeEmzStringValue(ar, row, 36, 5);
                SerializeEmzStringValue(ar, row, 37, 8);
                SerializeEmzStringValue(ar, row, 38, 8);
                SerializeEmzStringValue(ar, row, 39, 5);
                SerializeEmzStringValue(ar, row, 40, 8);
                SerializeEmzStringValue(ar, row, 41, 5);
                SerializeEmzStringValue(ar, row, 42, 8);
                SerializeEmzStringValue(ar, row, 43, 5);
                SerializeEmzStringValue(ar, row, 44, 8);
                SerializeEmzStringValue(ar, row, 45, 5);
                SerializeEmzStringValue(ar, row, 46, 8);
                // Canada only: TotalSugar2Per (column 69) follows TotalSugar2, matching 30296 in
                // the header.
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada) SerializeEmzStringValue(ar, row, 69, 5);
                SerializeEmzStringValue(ar, row, 47, 8);
                SerializeEmzStringValue(ar, row, 48, 5);
                SerializeEmzStringValue(ar, row, 49, 8);
                SerializeEmzStringValue(ar, row, 50, 8);
                SerializeEmzStringValue(ar, row, 51, 5);
                SerializeEmzStringValue(ar, row, 52, 8);
                SerializeEmzStringValue(ar, row, 53, 5);
                SerializeEmzStringValue(ar, row, 54, 8);
                SerializeEmzStringValue(ar, row, 55, 5);
                SerializeEmzStringValue(ar, row, 56, 8);
                SerializeEmzStringValue(ar, row, 57, 5);
                SerializeEmzStringValue(ar, row, 58, 8); //NutritionFree1
                SerializeEmzStringValue(ar, row, 59, 5); //NutritionFree1Per
                SerializeEmzStringValue(ar, row, 60, 8); //NutritionFree2
                SerializeEmzStringValue(ar, row, 61, 5); //NutritionFree2Per
                SerializeEmzStringValue(ar, row, 62, 8); //NutritionFree3
                SerializeEmzStringValue(ar, row, 63, 5); //NutritionFree3Per
                SerializeEmzStringValue(ar, row, 64, 8); //NutritionFree4
                SerializeEmzStringValue(ar, row, 65, 5); //NutritionFree4Per
                SerializeEmzStringValue(ar, row, 66, 8); //NutritionFree5
                SerializeEmzStringValue(ar, row, 67, 5); //NutritionFree5Per

                // CR LF closes the value line, just as it closes the header line.
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);

            }
            catch (Exception e)
            {
                // The direction flag picks the error code: a failure while reading means invalid
                // scale data, and a failure while writing is an internal error.
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                    rc = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    rc = SlpErrCode.InternalSoftError;
            }

            return rc;
        }

        
        //--------------------------------------------------------------
        //--------------------------------------------------------------
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            
            // Header line for NET4 sends: 30225 and 30226 go out with bIncFlag false, and every
            // column id with true. The order here is the order in which SerializeScaleDataNet4
            // writes values, so any change must be made in both.
            SerializeFieldId(ar, "30225", false);           //  Start of $N110
            SerializeFieldId(ar, "30226", false);

            SerializeFieldId(ar, "30227", true); //Nutrition_No
            SerializeFieldId(ar, "30228", true); //ServingPerContainer
            SerializeFieldId(ar, "30229", true); //ServingSize
            SerializeFieldId(ar, "30230", true); //ServingSize2

            SerializeFieldId(ar, "30231", true); //Form1
            SerializeFieldId(ar, "30232", true); //Calories
            SerializeFieldId(ar, "30233", true); //TotalFat
            SerializeFieldId(ar, "30234", true); //TotalFatPer
            SerializeFieldId(ar, "30235", true); //SaturatedFat
            SerializeFieldId(ar, "30236", true); //SaturatedFatPer
            SerializeFieldId(ar, "30237", true); //TransFat
            SerializeFieldId(ar, "30238", true); //Cholesterol
            SerializeFieldId(ar, "30239", true); //CholesterolPer
            SerializeFieldId(ar, "30240", true); //Sodium
            SerializeFieldId(ar, "30241", true); //SodiumPer
            SerializeFieldId(ar, "30242", true); //TotalCarbohydrate
            SerializeFieldId(ar, "30243", true); //TotalCarbohydratePer
            SerializeFieldId(ar, "30244", true); //DietaryFiber
            SerializeFieldId(ar, "30245", true); //DietaryFiberPer
            SerializeFieldId(ar, "30246", true); //TotalSugar
            // Canada inserts 30295 after TotalSugar, matching column 68 in SerializeScaleDataNet4.
            // For other countries neither line has this entry.
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)SerializeFieldId(ar, "30295", true);//TotalSugarPer
            SerializeFieldId(ar, "30247", true); //AddedSugar
            SerializeFieldId(ar, "30248", true); //AddedSugarPer
            SerializeFieldId(ar, "30249", true); //Protein
            SerializeFieldId(ar, "30250", true); //VitaminD
            SerializeFieldId(ar, "30251", true); //VitaminDPer
            SerializeFieldId(ar, "30252", true); //Calcium
            SerializeFieldId(ar, "30253", true); //CalciumPer
            SerializeFieldId(ar, "30254", true); //Iron
            SerializeFieldId(ar, "30255", true); //IronPer
            SerializeFieldId(ar, "30256", true); //Potassium
            SerializeFieldId(ar, "30257", true); //PotassiumPer
            SerializeFieldId(ar, "30258", true); //Form2

            SerializeFieldId(ar, "30259", true); //Calories2
            SerializeFieldId(ar, "30260", true); //TotalFat2
            SerializeFieldId(ar, "30261", true); //TotalFat2Per
            SerializeFieldId(ar, "30262", true); //SaturatedFat2
            SerializeFieldId(ar, "30263", true); //SaturatedFat2Per
            SerializeFieldId(ar, "30264", true); //TransFat2
            SerializeFieldId(ar, "30265", true); //Cholesterol2
            SerializeFieldId(ar, "30266", true); //Cholesterol2Per
            SerializeFieldId(ar, "30267", true); //Sodium2
            SerializeFieldId(ar, "30268", true); //Sodium2Per
            SerializeFieldId(ar, "30269", true); //TotalCarbohydrate2
            SerializeFieldId(ar, "30270", true); //TotalCarbohydrate2Per
            SerializeFieldId(ar, "30271", true); //DietaryFiber2
            SerializeFieldId(ar, "30272", true); //DietaryFiber2Per
            SerializeFieldId(ar, "30273", true); //TotalSugar2
            // The same rule applies to 30296 (column 69) after TotalSugar2.
            if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada)SerializeFieldId(ar, "30296", true); //TotalSugar2Per
            SerializeFieldId(ar, "30274", true); //AddedSugar2
            SerializeFieldId(ar, "30275", true); //AddedSugar2Per
            SerializeFieldId(ar, "30276", true); //Protein2
            SerializeFieldId(ar, "30277", true); //VitaminD2
            SerializeFieldId(ar, "30278", true); //VitaminD2Per
            SerializeFieldId(ar, "30279", true); //Calcium2
            SerializeFieldId(ar, "30280", true); //Calcium2Per
            SerializeFieldId(ar, "30281", true); //Iron2
            SerializeFieldId(ar, "30282", true); //Iron2Per
            SerializeFieldId(ar, "30283", true); //Potassium2
            SerializeFieldId(ar, "30284", true); //Potassium2Per


            SerializeFieldId(ar, "30285", true); //NutritionFree1
            SerializeFieldId(ar, "30286", true); //NutritionFree1Per
            SerializeFieldId(ar, "30287", true); //NutritionFree2
            SerializeFieldId(ar, "30288", true); //NutritionFree2Per
            SerializeFieldId(ar, "30289", true); //NutritionFree3
            SerializeFieldId(ar, "30290", true); //NutritionFree3Per
            SerializeFieldId(ar, "30291", true); //NutritionFree4
            SerializeFieldId(ar, "30292", true); //NutritionFree4Per
            SerializeFieldId(ar, "30293", true); //NutritionFree5
            SerializeFieldId(ar, "30294", true); //NutritionFree5Per

            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
          
            return true;
        }

        //-----------------------------------------------------------------------
        

        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            // Forwards each id to SerializeFieldsId with 0 as its last argument.
            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        //-------------------------------------------------------------------------
        
        //--------------------------------------------------------------
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            // Deletes for UNI8, UNI9, WMAI, JAUNI8 and JAUNI9 use message 110. nMsgNo is assigned
            // on every path because it is an out parameter, and other models return false.
            switch (ar.Model)
            {
                case SlpScaleModel.UNI8:                                                           
                case SlpScaleModel.UNI9:
                    nMsgNo = 110;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;
                case SlpScaleModel.WMAI:                   
               
                case SlpScaleModel.JAUNI8:
                case SlpScaleModel.JAUNI9:
                    nMsgNo = 110;
                    SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }

            return true;
        }

        //-------------------------------------------------------------------------
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // Don't need the surrounding needed for send, just delete command and plu number
            // Note: dept and plu are always in the request for deletes, even with NT4D
            // FYI: $N110 is theoretically not required!
            if (bFirst)
            {
                // Only the first delete in a batch writes the field-id header; later calls append
                // just their value lines. A caller deleting records 5 and 6 passes bFirst true and
                // then false, and gets one header followed by two lines.
                ar.WriteValue(":30225,:30226,:30227");
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            // Each delete line holds 9, the scale's GetNet4DeptNo value and the record number. For
            // record 42 with 3 from GetNet4DeptNo, the line is 9,3,42 followed by CR LF.
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
        }

        //--------------------------------------------------------------

        public SlpErrCode SerializeScaleDataWM4000(SlpCommsSerialize ar, DataRow row)
        {
            // Positional EMZ layout shared by sending and receiving: the key, serving fields 1 to
            // 3, columns 5 to 30, then the free pairs 58 to 67. Form1 (4), Form2 with the second
            // set (31 to 57), and column 69 are not part of it.
            SlpErrCode rc = SlpErrCode.OK;

            try
            {
                // The key is read or written as a numeric value before any string field.
                SerializeEmzValue(ar, row, 0);
                SerializeEmzStringValue(ar, row, 1, 10); //ServingPerContainer
                SerializeEmzStringValue(ar, row, 2, 40); //ServingSize
                SerializeEmzStringValue(ar, row, 3, 40); //ServingSize2

                SerializeEmzStringValue(ar, row, 5, 8);
                SerializeEmzStringValue(ar, row, 6, 8);
                SerializeEmzStringValue(ar, row, 7, 5);
                SerializeEmzStringValue(ar, row, 8, 8);
                SerializeEmzStringValue(ar, row, 9, 5);
                SerializeEmzStringValue(ar, row, 10, 8);
                SerializeEmzStringValue(ar, row, 11, 8);
                SerializeEmzStringValue(ar, row, 12, 5);
                SerializeEmzStringValue(ar, row, 13, 8);
                SerializeEmzStringValue(ar, row, 14, 5);
                SerializeEmzStringValue(ar, row, 15, 8);
                SerializeEmzStringValue(ar, row, 16, 5);
                SerializeEmzStringValue(ar, row, 17, 8);
                SerializeEmzStringValue(ar, row, 18, 5);
                SerializeEmzStringValue(ar, row, 19, 8);
                // The slot after TotalSugar is always present. Canada fills it with TotalSugarPer,
                // while other countries skip one value with SkipEmzValue, so later fields keep the
                // same positions in both country versions.
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada) SerializeEmzStringValue(ar, row, 68, 5);
                else SkipEmzValue(ar, 1);
                SerializeEmzStringValue(ar, row, 20, 8);
                SerializeEmzStringValue(ar, row, 21, 5);
                SerializeEmzStringValue(ar, row, 22, 8);
                SerializeEmzStringValue(ar, row, 23, 8);
                SerializeEmzStringValue(ar, row, 24, 5);
                SerializeEmzStringValue(ar, row, 25, 8);
                SerializeEmzStringValue(ar, row, 26, 5);
                SerializeEmzStringValue(ar, row, 27, 8);
                SerializeEmzStringValue(ar, row, 28, 5);
                SerializeEmzStringValue(ar, row, 29, 8);
                SerializeEmzStringValue(ar, row, 30, 5);
                // The free pairs follow PotassiumPer directly in this layout.
                SerializeEmzStringValue(ar, row, 58, 8); //NutritionFree1
                SerializeEmzStringValue(ar, row, 59, 5); //NutritionFree1Per
                SerializeEmzStringValue(ar, row, 60, 8); //NutritionFree2
                SerializeEmzStringValue(ar, row, 61, 5); //NutritionFree2Per
                SerializeEmzStringValue(ar, row, 62, 8); //NutritionFree3
                SerializeEmzStringValue(ar, row, 63, 5); //NutritionFree3Per
                SerializeEmzStringValue(ar, row, 64, 8); //NutritionFree4
                SerializeEmzStringValue(ar, row, 65, 5); //NutritionFree4Per
                SerializeEmzStringValue(ar, row, 66, 8); //NutritionFree5
                SerializeEmzStringValue(ar, row, 67, 5); //NutritionFree5Per

            }
            catch (Exception e)
            {
                // An exception stops the record at the failing field; fields handled before it
                // stay written or read.
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                    rc = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    rc = SlpErrCode.InternalSoftError;
            }

            return rc;
        }

        /// <summary>
        /// Uses the same field order, widths and country handling as SerializeScaleDataWM4000. The
        /// two are separate methods, so a change to the UNI7 layout does not reach the IPEMZ one,
        /// and the reverse.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode rc = SlpErrCode.OK;

            try
            {
                SerializeEmzValue(ar, row, 0);
                SerializeEmzStringValue(ar, row, 1, 10); //ServingPerContainer
                SerializeEmzStringValue(ar, row, 2, 40); //ServingSize
                SerializeEmzStringValue(ar, row, 3, 40); //ServingSize2

                SerializeEmzStringValue(ar, row, 5, 8);
                SerializeEmzStringValue(ar, row, 6, 8);
                SerializeEmzStringValue(ar, row, 7, 5);
                SerializeEmzStringValue(ar, row, 8, 8);
                SerializeEmzStringValue(ar, row, 9, 5);
                SerializeEmzStringValue(ar, row, 10, 8);
                SerializeEmzStringValue(ar, row, 11, 8);
                SerializeEmzStringValue(ar, row, 12, 5);
                SerializeEmzStringValue(ar, row, 13, 8);
                SerializeEmzStringValue(ar, row, 14, 5);
                SerializeEmzStringValue(ar, row, 15, 8);
                SerializeEmzStringValue(ar, row, 16, 5);
                SerializeEmzStringValue(ar, row, 17, 8);
                SerializeEmzStringValue(ar, row, 18, 5);
                SerializeEmzStringValue(ar, row, 19, 8);
                // The same fill-or-skip slot keeps later positions fixed for both country
                // versions.
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Canada) SerializeEmzStringValue(ar, row, 68, 5);
                else SkipEmzValue(ar, 1);
                SerializeEmzStringValue(ar, row, 20, 8);
                SerializeEmzStringValue(ar, row, 21, 5);
                SerializeEmzStringValue(ar, row, 22, 8);
                SerializeEmzStringValue(ar, row, 23, 8);
                SerializeEmzStringValue(ar, row, 24, 5);
                SerializeEmzStringValue(ar, row, 25, 8);
                SerializeEmzStringValue(ar, row, 26, 5);
                SerializeEmzStringValue(ar, row, 27, 8);
                SerializeEmzStringValue(ar, row, 28, 5);
                SerializeEmzStringValue(ar, row, 29, 8);
                SerializeEmzStringValue(ar, row, 30, 5);
                SerializeEmzStringValue(ar, row, 58, 8); //NutritionFree1
                SerializeEmzStringValue(ar, row, 59, 5); //NutritionFree1Per
                SerializeEmzStringValue(ar, row, 60, 8); //NutritionFree2
                SerializeEmzStringValue(ar, row, 61, 5); //NutritionFree2Per
                SerializeEmzStringValue(ar, row, 62, 8); //NutritionFree3
                SerializeEmzStringValue(ar, row, 63, 5); //NutritionFree3Per
                SerializeEmzStringValue(ar, row, 64, 8); //NutritionFree4
                SerializeEmzStringValue(ar, row, 65, 5); //NutritionFree4Per
                SerializeEmzStringValue(ar, row, 66, 8); //NutritionFree5
                SerializeEmzStringValue(ar, row, 67, 5); //NutritionFree5Per
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                    rc = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    rc = SlpErrCode.InternalSoftError;
            }

            return rc;
        }
    }
}
