/*
 * Keeps a 300-entry memo list per keyboard record, stored as '#'-joined text, and exchanges it
 * with WMAI and WMMICRO scales through Net4 messages numbered 101. Each Net4 message is a header
 * line of ':'-prefixed field IDs followed by value lines, and every line ends with CR LF. The
 * department value on each line comes from GetNet4DeptNo for the scale. Sending writes one line
 * per non-zero entry. Receiving arrives one record at a time through ProcessReceivedRecordNet4,
 * which patches a single entry of the stored list chosen by the record's item number. The bFirst
 * flag ties a receive batch together: the first record resets the list to zeros, and later records
 * add to it.
 */
using System;
using System.Collections;
using System.Data;

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class MemoPresetWMAITable : SlpDbTable
    {
        /// <summary>
        /// Fixed entry count for every setup. SerializeScaleDataNet4 checks the stored list against
        /// the literal 300, so the two values must agree.
        /// </summary>
        public int NUM_OTHER = 300;
        public const string SPLIT_CHAR = "#";

        public MemoPresetWMAITable()
        {
        }

        public override int FieldCnt
        {
            get { return (4); }
        }

        public override long MaxRecNo
        {
            get { return (999); }
        }

        public override void AddTableFields()
        {
            this.AddField("Keyboard_No", dbType.dbInteger, (int)MEMOKEYWMAI_FIELDS.KEYBOARD_NO);
            this.AddField("Name", dbType.dbText, (int)MEMOKEYWMAI_FIELDS.KEYBOARD_NAME, 40);
            this.AddField("PluList", dbType.dbLongBinary, (int)MEMOKEYWMAI_FIELDS.PLULIST, 3000);
        }

        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            string sValue = "";
            // Builds 300 zeros joined by '#' (599 characters) and sets the keyboard number to the
            // record number. Unlike MemoPresetTable, there is no Country field.
            for (int i = 0; i < NUM_OTHER; i++)
            {
                sValue += "0" + MemoPresetWMAITable.SPLIT_CHAR;
            }
            sValue = sValue.Substring(0, sValue.Length - 1);
            this.SetValue(dataRow, (int)MEMOKEYWMAI_FIELDS.PLULIST, sValue);
            this.SetValue(dataRow, (int)MEMOKEYWMAI_FIELDS.KEYBOARD_NO, nRecNo);
        }

        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            //DepartmentNo
            this.SerializeFieldId(ar, "4295", false);

            //ItemNo
            this.SerializeFieldId(ar, "4296", false);

            //MemoNo
            this.SerializeFieldId(ar, "4297", true);

            //MemoString
            this.SerializeFieldId(ar, "4298", true);

            // The header line of the four field IDs ends with CR LF before any value lines follow.
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);

            return true;
        }

        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            // Passes 0 as the last SerializeFieldsId argument for every ID this table writes.
            this.SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId,
            out int nMsgNo)
        {
            nMsgNo = 0;

            // WMAI and WMMICRO both use message 101; any other model returns false with nMsgNo 0.
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 101;
                    this.SerializeScaleDataNet4(ar, row, nScaleId);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }

            return true;
        }

        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                // Every line sends 1 as the PLU number; the entry's position gives the item
                // number.
                int nPluNo = 1;
                int nDepartmentNo = this.GetNet4DeptNo(nScaleId);

                string[] sValue = GetStringValue(row, (int)MEMOKEYWMAI_FIELDS.PLULIST).Split(new char[] { '#' });

                // A list that does not split into exactly 300 entries is refused with
                // InternalSoftError, and nothing is written.
                if ((sValue == null) || (sValue.Length != 300))
                {
                    return SlpErrCode.InternalSoftError;
                }

                // Zero entries are skipped, so only keys that are set go out. If entry index 4
                // holds 17, the line carries PLU 1, the department, item 5 and 17, followed by CR
                // LF.
                for (int i = 0; i < 300; i++)
                {
                    int nItemNo = i + 1;

                    if (Convert.ToInt32(sValue[i]) != 0)
                    {
                        this.SerializeEmzValueDirect(ar, nPluNo);//PluNo
                        this.SerializeEmzValueDirect(ar, nDepartmentNo);//DepartmentNo
                        this.SerializeEmzValueDirect(ar, nItemNo);//ItemNo
                        this.SerializeEmzValueDirect(ar, Convert.ToInt32(sValue[i]));//MemoString
                        ar.WriteByteValue(SlpCommsSerialize.CR);
                        ar.WriteByteValue(SlpCommsSerialize.LF);
                    }
                }
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                err = SlpErrCode.InternalSoftError;
            }

            return err;
        }

        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    // The request names fields 4295, 4296 and 4297 and asks with the values 0, the
                    // scale's department and 0.
                    nMsgNo = 101;

                    ar.WriteValue(":4295,");
                    ar.WriteValue(":4296,");
                    ar.WriteValue(":4297");
                    ar.WriteByteValue(SlpCommsSerialize.CR);
                    ar.WriteByteValue(SlpCommsSerialize.LF);
                    ar.WriteValue("0,");
                    ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue(SlpCommsSerialize.CR);
                    ar.WriteByteValue(SlpCommsSerialize.LF);
                    break;

                default:
                    return false;
            }
            return true;
        }

        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo,
            string sDesc)
        {
            // Same request as GetCommandRequestData except that sDesc replaces the final 0, and
            // the model is not checked.
            nMsgNo = 101;

            ar.WriteValue(":4295,");
            ar.WriteValue(":4296,");
            ar.WriteValue(":4297");
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);
            ar.WriteValue("0,");
            ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);
            return true;
        }

        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, SlpScale scale, DataTable dt,
            ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo,
            ref bool bUpdateChildren, ref bool bIsNew, bool bCompare, ref bool bFirst)
        {
            //0 Plu No
            //1 Department No
            //2 Item No
            //3 Memo No
            //4 Memo String

            SlpErrCode err = SlpErrCode.OK;
            // Targets the record already linked to the scale. When none is linked (zero or less),
            // a free record is allocated and assigned to the scale as its keyboard.
            nRecNo = scale.m_nMemoPresetId;

            if (nRecNo <= 0)
            {
                nRecNo = GetUnusedRecordNo(ar.m_Table);
                SlpErrCode ss = theApp.theScales.AssignKeyboardToScale(theApp.theSetup.m_ScaleSettings, scale.m_nId, 0, (int)nRecNo);
            }

            row = null;

            try
            {
                // Keyboard_No is matched with a DataTable filter built from the record number. An
                // existing row is reset to 300 zeros only on the first record of a batch, so later
                // records add to what earlier ones set. A missing row is created with defaults and
                // the scale's name and marked as new.
                DataRow[] rows = dt.Select("Keyboard_No = " + nRecNo.ToString());
                if (rows.Length > 0)
                {
                    row = rows[0];
                    if (bFirst)
                    {
                        SetDefaults(row, nRecNo);
                    }
                }
                else
                {
                    row = dt.NewRow();
                    this.SetDefaults(row, nRecNo);
                    this.SetValue(row, (int)MEMOKEYWMAI_FIELDS.KEYBOARD_NAME, ar.m_Scale.m_sName);
                    bIsNew = true;
                }

                // Only field 4298 changes the row. 4297 maps to the keyboard-number field, but
                // that index is not acted on, and every other ID maps to -1.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nIdx = this.GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nIdx != -1)
                    {
                        if (nIdx == (int)MEMOKEYWMAI_FIELDS.PLULIST)
                        {
                            string sValue = GetStringValue(row, (int)MEMOKEYWMAI_FIELDS.PLULIST);
                            string sData = aValueList[i].ToString();
                            sData = sData.Replace("\"", "");

                            // Quotes are removed from the value, which is then stored at the
                            // 1-based position given by value 2, the item number. For example,
                            // item 5 with value '"17"' sets entry index 4 to 17. An item number
                            // outside the stored list throws and ends in ScaleReceiveDataInvalid.
                            int nIndex = Convert.ToInt32(aValueList[2]);
                            string[] aValue = sValue.Split(MemoPresetWMAITable.SPLIT_CHAR.ToCharArray());
                            aValue[nIndex - 1] = sData;
                            sData = this.BuildValue(aValue);

                            this.SetValue(row, nIdx, sData);
                        }
                    }
                }

                // The item number of this record is kept in m_sNet4RequestDesc.
                m_sNet4RequestDesc = aValueList[2].ToString();

                // Only a newly created row is added to the table, since a found row is already in
                // it. bFirst is cleared only after a record is processed without error.
                if (bIsNew)
                {
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;
                bFirst = false;
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                err = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return err;
        }

        private string BuildValue(string[] sValueList)
        {
            // Rejoins the entries with '#' and cuts the trailing one. Split always returns at
            // least one element, so there is always a separator to remove.
            string sData = "";
            for (int i = 0; i < sValueList.Length; i++)
            {
                sData = sData + sValueList[i] + MemoPresetWMAITable.SPLIT_CHAR;
            }

            sData = sData.Substring(0, sData.Length - 1);

            return sData;
        }

        private int GetFieldsIdNet4(string sFieldId)
        {
            int nFieldFieldIdx = -1;

            // Maps received field IDs to table fields; IDs 4295 and 4296 return -1 and are
            // ignored.
            if (sFieldId == "4297")
            {
                nFieldFieldIdx = (int)MEMOKEYWMAI_FIELDS.KEYBOARD_NO;
            }

            if (sFieldId == "4298")
            {
                nFieldFieldIdx = (int)MEMOKEYWMAI_FIELDS.PLULIST;
            }

            return nFieldFieldIdx;
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            switch (ar.Model)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 101;
                    this.SerializeNetDeleteData(ar, nSendRecNo, bFirst);
                    break;

                default:
                    nMsgNo = 0;
                    return false;
            }

            return true;
        }

        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // The header line of field IDs is written only for the first delete in a batch, so
            // later deletes add just a value line.
            if (bFirst)
            {
                ar.WriteValue(":4295,:4296,:4297");
                ar.WriteByteValue(SlpCommsSerialize.CR);
                ar.WriteByteValue(SlpCommsSerialize.LF);
            }
            // Each delete line is 9, the department and 0; nSendRecNo does not appear in it.
            ar.WriteValue("9,");
            ar.WriteValue(this.GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue("0");
            ar.WriteByteValue(SlpCommsSerialize.CR);
            ar.WriteByteValue(SlpCommsSerialize.LF);
        }
    }


}
