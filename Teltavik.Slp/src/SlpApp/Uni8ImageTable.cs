/*
 * Defines a five-field image table for a uni8 scale and converts its rows to and from the CR LF
 * delimited ASCII messages the scale exchanges. On the sending side, GetScaleSendDataNet4 writes
 * one record padded to 128 bytes, GetScaleDeleteDataNet4 writes delete lines, and the two
 * GetCommandRequestData overloads write a request for one department and image number. On the
 * receiving side, ProcessReceivedRecordNet4 finds or creates a row by image number from the
 * parallel field id and value lists. It then reads the image bytes from a fixed offset in the
 * message, saves them as a file under the image directory, and keeps only a thumbnail in the row.
 * Every method here with an nMsgNo out parameter sets it to MSG_NO.
 */
using System;
using System.Data;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
    [Serializable]
    public class Uni8ImageTable : SlpDbTable
    {
        /// <summary>
        /// Upper bound reported through MaxRecNo, the largest eight-digit image number.
        /// </summary>
        public const int nMaxRecNo = 99999999;

        public long m_nCurrentNo;
        public const int MSG_NO = 36;
        
        public Uni8ImageTable()
            : base()
        {
        }

        /// <summary>
        /// Matches the five fields added in AddTableFields, indices 0 to 4.
        /// </summary>
        public override int FieldCnt
        {
            get { return 5; }
        }

        public override long MaxRecNo
        {
            get
            {
                return nMaxRecNo;
            }
        }

        /// <summary>
        /// Other methods address these fields by index: 0 is the image number, 3 the type text of
        /// up to 8 characters, and 4 the binary data.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("ImageNo", dbType.dbInteger, 0);
            AddField("ImageName", dbType.dbText, 1, 40);
            AddField("ImageSize", dbType.dbInteger, 2);
            AddField("ImageType", dbType.dbText, 3, 8);
            AddField("ImageData", dbType.dbBinImage, 4);
        }

        /// <summary>
        /// Only the first three fields get defaults; ImageType and ImageData keep whatever the new
        /// row holds until the received values fill them.
        /// </summary>
        public override void SetDefaults(DataRow dataRow, long nRecNo)
        {
            SetValue(dataRow, 0, (decimal)nRecNo);
            SetValue(dataRow, 1, "");
            SetValue(dataRow, 2, 0);
        }

        /// <summary>
        /// Writes one header line of four field ids, terminated by CR LF; GetFieldsIdUni8 maps two
        /// of these ids back to field indices 0 and 3 on receipt.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            SerializeFieldId(ar, "3987", false);
            SerializeFieldId(ar, "3988", false);
            SerializeFieldId(ar, "3989", false);
            SerializeFieldId(ar, "3990", false);
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }

        /// <summary>
        /// Thin wrapper that always passes 0 as the last argument to SerializeFieldsId.
        /// </summary>
        private void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {

            SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        /*
Serialize the Scale Data to the given byte array
*/
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, long nRecNo, int nScaleId, out int nMsgNo)
        {
            nMsgNo = MSG_NO;

            SerializeScaleDataUni8(ar, row, nScaleId);
            return true;
        }

        /*
        Serialize a uni8 image record to the ASCII scale.
        CR LF delimited, 128 bytes including CR LF and some padding
        */
        public SlpErrCode SerializeScaleDataUni8(SlpCommsSerialize ar, DataRow row, int nScaleId)
        {
            SlpErrCode e = SlpErrCode.OK;
            try
            {
                // Record layout in order: fixed device number 1, department number for this scale,
                // ImageNo, then ImageType cut to 8 characters.
                int nDevNo = 1;
                SerializeEmzValueDirect(ar, nDevNo);
                int nDepartmentNo = GetUni8DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDepartmentNo);
                SerializeEmzValue(ar, row, 0);
                SerializeEmzStringValue(ar, row, 3, 8);
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
                // check the number of bytes used, and pad it to 128, including the CR and LF
                int n = ar.m_nOffset;
                // Padding counts from m_nOffset, so it fills up to absolute offset 128; for
                // example, an offset of 40 after CR LF gets 88 zero bytes, and an offset already
                // at or past 128 gets none and is not truncated.
                if (ar.m_nOffset < 128)
                {
                    for (int i = n; i < 128; i++)
                        ar.WriteByteValue(0);
                }
            }
            catch (Exception ex)
            {
                // The error code depends on direction: a reading archive yields
                // ScaleReceiveDataInvalid, a writing one InternalSoftError.
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                    e = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    e = SlpErrCode.InternalSoftError;
            }
            return e;
        }
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            nMsgNo = MSG_NO;

            SerializeUni8DeleteData(ar, nSendRecNo, bFirst);
            return true;
        }

        /*
         * Serialize a delete data for uni8 scale.
         * Deleting scale data consists of setting ImageNo field
         * to zero, with the appropriate dept no & image no
        */
        public void SerializeUni8DeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            // The field id header is written only for the first record of a batch, so later calls
            // append just their value lines.
            if (bFirst)
            {
                ar.WriteValue(":3987,:3988,:3989");
                ar.WriteByteValue(13);
                ar.WriteByteValue(10);
            }
            // Value line is the literal 9, the department and the record number; for example,
            // department 2 and record 15 give "9,2,15" followed by CR LF.
            ar.WriteValue("9,");
            // The department comes from ar.m_Scale, so the archive must already be bound to a
            // scale.
            ar.WriteValue(GetUni8DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
        }

        /// <summary>
        /// Requests image number 0 for this scale's department, giving the value line "0,dept,0".
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = MSG_NO;
            ar.WriteValue(":3987,:3988,:3989");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            ar.WriteValue("0,");
            ar.WriteValue(GetUni8DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue("0");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }
        /// <summary>
        /// Same request with an explicit image number; for example, nNextRecNo 7 in department 3
        /// gives "0,3,7".
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, int nNextRecNo, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = MSG_NO;
            ar.WriteValue(":3987,:3988,:3989");
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            ar.WriteValue("0,");
            ar.WriteValue(GetUni8DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nNextRecNo.ToString());
            ar.WriteByteValue(13);
            ar.WriteByteValue(10);
            return true;
        }

        /*
        Processes one record received from the scale.
        These records will come in the online field format (4 fields + CR_LF):
        Departement No, Image No, Image Type, Image Size
        Then followed by a CR_LF and the image data
        */
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt,
            System.Collections.ArrayList aFieldIdList, System.Collections.ArrayList aValueList,
            out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew,
            bool bCompare)
        {
            SlpErrCode e = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            try
            {
                // First pass only looks for the value mapped to index 0 to get the image number;
                // if it is absent nRecNo stays 0, and a non-numeric value throws into the catch
                // below.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int n = GetFieldsIdUni8(aFieldIdList[i].ToString());
                    if (n != -1)
                    {
                        if (n == 0)
                        {
                            nRecNo = Convert.ToInt64(aValueList[i].ToString());
                            break;
                        }
                    }
                }
                DataRow[] aRows;
                // The first row with this ImageNo is reused; otherwise a new row is built and
                // marked new, but it joins the table only at the end.
                aRows = dt.Select("ImageNo = " + nRecNo.ToString());
                if (aRows.Length > 0)
                    row = aRows[0];
                else
                {
                    row = dt.NewRow();
                    SetDefaults(row, nRecNo);
                    bIsNew = true;
                }
                // fill the row
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int n = GetFieldsIdUni8(aFieldIdList[i].ToString());
                    if (n != -1)
                    {
                        // For n 0, IsBinValue(4) is true, so the image number is skipped; n 3
                        // passes, so only ImageType is written here, after removing escaped and
                        // plain quotes, so "\"bmp\"" becomes bmp.
                        if (n != 0 || !IsBinValue(n + 4))    // skip the ImageNo
                        {
                            string sTmp = aValueList[i].ToString();
                            sTmp = sTmp.Replace("\\\"", "");
                            sTmp = sTmp.Replace("\"", "");
                            SetValue(row, n, sTmp);
                        }
                    }
                }

                // now process the image data field as serialized binary object
                ar.m_nOffset = 162;
                // Image bytes run from offset 162 to just before the final CR LF; a 1000-byte
                // message gives 1000 - 162 - 2 = 836 bytes.
                int n1 = ar.m_aData.Length - ar.m_nOffset - 2;    // the last 2 bytes for CR LF
                SerializeBinValue(ar, row, 4, n1);
                if (!System.IO.Directory.Exists(theApp.m_sUni8ImageDirectory))
                    System.IO.Directory.CreateDirectory(theApp.m_sUni8ImageDirectory);
                // The file name is the image number plus the received type, for example 12.bmp.
                string sPath = System.IO.Path.Combine(theApp.m_sUni8ImageDirectory,
                    nRecNo.ToString() + "." + GetStringValue(row, 3));
                string sBaseDir = System.IO.Path.GetFullPath(theApp.m_sUni8ImageDirectory);
                // The trailing separator keeps a sibling folder whose name starts with the same
                // text from passing the StartsWith test.
                if (!sBaseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                    sBaseDir += System.IO.Path.DirectorySeparatorChar;
                // A type that resolves outside the image directory throws and ends as
                // ScaleReceiveDataInvalid, so no file is written for that record.
                if (!System.IO.Path.GetFullPath(sPath).StartsWith(sBaseDir, StringComparison.OrdinalIgnoreCase))
                    throw new System.IO.InvalidDataException("Invalid image type received from scale.");

                // The full image goes to disk before field 4 is overwritten below.
                SlpUtils.CreateImageFileUni8(sPath, GetBinValue(row, 4));

                // Only new rows get a generated name, for example 12:Image12.bmp; existing rows
                // keep theirs.
                if(bIsNew)
                    SetValue(row, 1, string.Format("{0}:Image{0}.{1}", nRecNo.ToString(),
                        GetStringValue(row, 3)));

                // now create the thumbnail and save it into the table
                byte[] a = SlpUtils.CreateThumbnailDataUni8(sPath);
                // The table keeps the thumbnail bytes, while the full image exists only in the
                // file.
                SetValue(row, 4, a);

                // A new row is added only after every step has succeeded, so a failure leaves no
                // new row behind, though a reused row may already be partly changed.
                if (bIsNew)
                    dt.Rows.Add(row);
                bUpdateChildren = false;    // there are no children
            }
            catch (Exception e1)
            {
                theApp.m_EventLog.LogException(e1);
                e = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return e;
        }
        /// <summary>
        /// Returns true only for 4; its one caller passes n + 4.
        /// </summary>
        private bool IsBinValue(Int32 nfieldId)
        {
            if (nfieldId == 4)
                return true;
            return false;
        }
        /// <summary>
        /// Maps 3989 to index 0 and 3990 to index 3; any other id yields -1 and is ignored by both
        /// loops.
        /// </summary>
        private int GetFieldsIdUni8(string sFieldId)
        {
            int n = -1;
            if (sFieldId == "3989")
                n = 0;
            else if (sFieldId == "3990")
                n = 3;
            return n;
        }
    }
}
