/*
 * Stores production transaction records received from scales and turns them into export files.
 * Records arrive in one of two ways. The SerializeScaleData methods read them as positional items
 * for IPEMZ and UNI7 models, and ProcessReceivedRecordNet4 reads them as id/value lists, matching
 * each id against TRANPRODFIELDSIDLIST to find its column. For export, ExportToTextNet4 or
 * CreateBIZERBAFormatNet4 fill a StringBuilder with one line per record plus three parallel lists:
 * date-time, label serial number and record number. GetStringBuliderEndNet4 then writes those
 * lines to files under the work directory's TransactionData folder, where entry i of each list
 * describes line i. Compact removes rows older than the configured keep days by copying newer row
 * contents down onto lower record numbers.
 */
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Table definition for production transaction rows. The 37 columns registered in
    /// AddTableFields match the 37 entries of TRANPRODFIELDSIDLIST, and a position in that array is
    /// used as the TRANPROD_FIELDS value whenever GetFieldIndex or GetFieldsIdNet4 translate
    /// between scale field ids and columns.
    /// </summary>
    [Serializable()]
    public class TableTranProd : SlpDbTable
    {
        /// <summary>
        /// Ids of the CSV export items that follow the 37 table columns (ids below 37 are
        /// TRANPROD_FIELDS): traceability values taken from the matching traceability row.
        /// </summary>
        public static class SlpDef
        {
            /// <summary>
            /// The four values run consecutively from 37, so they never collide with a table field
            /// id. ExportToTextNet4 switches on them and writes any other id of 37 or more as an
            /// empty cell.
            /// </summary>
            public enum ExtCsvItemNo
            {
                TRACEABILITY_INTERNAL_COMPANY_CODE = 37,
                TRACEABILITY_COMPANY_CODE,
                TRACEABILITY_SALE_LOCATION_CODE,
                TRACEABILITY_SET_TEMPERATURE
            }
        }

        /// <summary>
        /// Inputs for UpdateTransProdExist and UpdateTransProd, set only through the write-only
        /// properties below. They keep their defaults (0, or DateTime.MinValue for the date) until
        /// a setter is called.
        /// </summary>
        private int nRecNo;
        private DateTime datetime;
        private int nPluNo;
        private int nScaleId;
        private int nPrice;
        private int nWeight;
        private int nQty;
        /// <summary>
        /// Filter template whose placeholders are {0} read date, {1} scale id and {2} the record
        /// field. AddTableFields rebuilds it from the registered column names.
        /// </summary>
        private string m_sSelectFilter = "ReadDate='{0}' AND ScaleId={1} AND Record_No={2}";

        public TableTranProd()
        {
        }

        /// <summary>
        /// Must equal the number of AddField calls in AddTableFields and the length of
        /// TRANPRODFIELDSIDLIST, which are both 37. ExportToTextNet4 also treats ids below 37 as
        /// table fields.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return 37;
            }
        }

        /// <summary>
        /// Record-number bound reported to the base table: 99999999, the largest value with eight
        /// decimal digits.
        /// </summary>
        public override long MaxRecNo
        {
            get
            {
                return 99999999;
            }
        }

        /// <summary>
        /// Registers each column with its TRANPROD_FIELDS index, its type and, for text and binary
        /// columns, a maximum length. The widths 30 for LotNo and 14 for Gtin are the same widths
        /// that the receive, export and version-conversion code left-pad those values to with
        /// zeros.
        /// </summary>
        public override void AddTableFields()
        {
            this.AddField("Record_No", dbType.dbInteger, (int)TRANPROD_FIELDS.RECORD_NO);
            this.AddField("ReadDate", dbType.dbDate, (int)TRANPROD_FIELDS.READDATE);
            this.AddField("ScaleId", dbType.dbInteger, (int)TRANPROD_FIELDS.SCALEID);
            this.AddField("RecordNo", dbType.dbInteger, (int)TRANPROD_FIELDS.RECORDNO);
            this.AddField("PluNo", dbType.dbInteger, (int)TRANPROD_FIELDS.PLUNO);
            this.AddField("DataType", dbType.dbByte, (int)TRANPROD_FIELDS.DATATYPE);
            this.AddField("AddFlag", dbType.dbByte, (int)TRANPROD_FIELDS.ADDFLAG);
            this.AddField("WrappingMode", dbType.dbByte, (int)TRANPROD_FIELDS.WRAPPINGMODE);
            this.AddField("TrayNo", dbType.dbInteger, (int)TRANPROD_FIELDS.TRAYNO);
            this.AddField("SalesMode", dbType.dbByte, (int)TRANPROD_FIELDS.SALESMODE);
            this.AddField("UnitPrice", dbType.dbInteger, (int)TRANPROD_FIELDS.UNITPRICE);
            this.AddField("FixedPrice", dbType.dbInteger, (int)TRANPROD_FIELDS.FIXEDPRICE);
            this.AddField("MarkFlag", dbType.dbByte, (int)TRANPROD_FIELDS.MARKFLAG);
            this.AddField("MarkAmount", dbType.dbInteger, (int)TRANPROD_FIELDS.MARKAMOUNT);
            this.AddField("PackQuant", dbType.dbInteger, (int)TRANPROD_FIELDS.PACKQUANT);
            this.AddField("Weight", dbType.dbInteger, (int)TRANPROD_FIELDS.WEIGHT);
            this.AddField("Price", dbType.dbInteger, (int)TRANPROD_FIELDS.PRICE);
            this.AddField("MarkPrice", dbType.dbInteger, (int)TRANPROD_FIELDS.MARKPRICE);
            this.AddField("CreateDate", dbType.dbDate, (int)TRANPROD_FIELDS.CREATEDATA);
            this.AddField("CreateTime", dbType.dbDate, (int)TRANPROD_FIELDS.CREATTIME);
            this.AddField("SeqenceNo", dbType.dbInteger, (int)TRANPROD_FIELDS.SEQNO);
            this.AddField("SchemeNo", dbType.dbInteger, (int)TRANPROD_FIELDS.SCHEMENO);
            this.AddField("LotNo", dbType.dbText, (int)TRANPROD_FIELDS.LOTNO, 30);
            this.AddField("Gtin", dbType.dbText, (int)TRANPROD_FIELDS.GTIN, 14);
            this.AddField("OperatorNo", dbType.dbInteger, (int)TRANPROD_FIELDS.OPERATORNO);
            this.AddField("MeatCutTestNo", dbType.dbInteger, (int)TRANPROD_FIELDS.MEATCUTTESTNO);
            this.AddField("MachineNo", dbType.dbInteger, (int)TRANPROD_FIELDS.MACHINENO);
            this.AddField("LabelSerialNo", dbType.dbInteger, (int)TRANPROD_FIELDS.LABELSERIALNO);
            this.AddField("CostPrice", dbType.dbInteger, (int)TRANPROD_FIELDS.COSTPRICE);
            this.AddField("Status", dbType.dbByte, (int)TRANPROD_FIELDS.STATUS);
            this.AddField("TransactionDeleteFlag", dbType.dbByte, (int)TRANPROD_FIELDS.TRANSACTIONDELETEFLAG);
            this.AddField("CoolLotNo", dbType.dbText, (int)TRANPROD_FIELDS.COOLLOTNO, 24);
            this.AddField("CoolText", dbType.dbLongBinary, (int)TRANPROD_FIELDS.COOLTEXT, 1024);
            this.AddField("DataCreatedTimeWithSecond", dbType.dbDate, (int)TRANPROD_FIELDS.DATACREATEDWITHSECOND);
            this.AddField("MTSerialNo", dbType.dbText, (int)TRANPROD_FIELDS.MTSERIALNO, 64);
            this.AddField("TargetCount1", dbType.dbInteger, (int)TRANPROD_FIELDS.TARGETCOUNT1);
            this.AddField("TargetCount2", dbType.dbInteger, (int)TRANPROD_FIELDS.TARGETCOUNT2);
            
            // These lookups only work after the AddField calls above, so the filter has to be
            // built last.
            SlpDbField fieldDate = GetField((int)TRANPROD_FIELDS.READDATE);
            SlpDbField fieldScaleId = GetField((int)TRANPROD_FIELDS.SCALEID);
            SlpDbField fieldRecNo = GetField((int)TRANPROD_FIELDS.RECORD);
            m_sSelectFilter = fieldDate.m_sName + "='{0}' AND ";
            m_sSelectFilter += fieldScaleId.m_sName + "={1} AND ";
            m_sSelectFilter += fieldRecNo.m_sName + "={2}";
        }


        /// <summary>
        /// Builds a fresh row for a received record without reading aRcvData. The record number is
        /// the current row count plus one, so 12 rows give 13. The row is only defaulted and is not
        /// added to the table, leaving the caller to fill and add it; bNew is always true.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out long nRecNo, out DataRow row, out bool bNew)
        {
            nRecNo = 0;
            row = null;
            bNew = true;
            DataTable dt = table.GetDataTable();
            nRecNo = dt.Rows.Count + 1;
            row = dt.NewRow();
            this.SetDefaults(row, nRecNo);
            return SlpErrCode.OK;
        }

        /// <summary>
        /// Only an IPEMZ scale under the Hong Kong country version gets delete data: message 42,
        /// carrying nSendRecNo through SerializeEmzValueDirect. Every other model or country writes
        /// nothing and returns false.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            bool bRet = false;
            nMsgNo = 0;
            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)
                {
                    nMsgNo = 42;
                    this.SerializeEmzValueDirect(ar, nSendRecNo);
                    bRet = true;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Writes the request body and picks the message number per model; a false return means
        /// this model has no request for the table. IPEMZ and UNI7 send the single item "0," with
        /// messages 2042 and 2089. WMAI and WMMICRO use the Net4 layout, and only when
        /// SlpUtils.IsTaiwanAlrezaMeatCutTest is set: a CRLF-ended header line listing three field
        /// ids, then a CRLF-ended data line of 0, the department number and 0.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    nMsgNo = 2042;
                    ar.WriteValue("0,");
                    break;
                case SlpScaleModel.UNI7:
                    nMsgNo =  2089;
                    ar.WriteValue("0,");
                    break;
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    if (!SlpUtils.IsTaiwanAlrezaMeatCutTest)
                    {
                        return false;
                    }              
                    nMsgNo = 89;
                    ar.WriteValue(":4188,:4189,:4190");
                    ar.WriteByteValue((byte)0x0d);
                    ar.WriteByteValue((byte)0x0a);
                    ar.WriteValue("0,");
                    // The department number comes from GetNet4DeptNo for the id of the scale on
                    // this connection.
                    ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
                    ar.WriteValue("0");
                    ar.WriteByteValue((byte)0x0d);
                    ar.WriteByteValue((byte)0x0a);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Follow-up request for Net4 scales. It writes the same header and data line as the WMAI
        /// branch of GetCommandRequestData, except that the last item is sDesc instead of 0. Unlike
        /// that branch it checks neither the model nor the meat-cut setting, and it always returns
        /// true.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 89;
            ar.WriteValue(":4188,:4189,:4190");
            ar.WriteByteValue((byte)0x0d);
            ar.WriteByteValue((byte)0x0a);
            ar.WriteValue("0,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue((byte)0x0d);
            ar.WriteByteValue((byte)0x0a);

            return true;
        }

        /// <summary>
        /// Linear search of TRANPRODFIELDSIDLIST for an exact string match, returning the position
        /// as a TRANPROD_FIELDS value or -1. Example: "0603" sits at position 4 and returns 4.
        /// Positions 0 to 2 all hold "0000", so an incoming "0000" always maps to position 0. Ids
        /// are compared as text, so "603" without its leading zero does not match.
        /// </summary>
        private static int GetFieldsIdNet4(string sFieldId)
        {
            int iFieldsId = -1;

            for (int i = 0; i < TRANPRODFIELDSIDLIST.Length; i++)
            {
                if (sFieldId == TRANPRODFIELDSIDLIST[i].ToString())
                {
                    iFieldsId = i;
                    break;
                }
            }
            return iFieldsId;
        }

        /// <summary>
        /// Turns one Net4 record, given as parallel lists of field ids and values, into a new row
        /// that is appended to dt. The record number is one above the largest value in column 0. On
        /// an empty table the maximum is null, which Convert.ToInt32 turns into 0, so the first
        /// record gets 1. Any exception is logged and reported as ScaleReceiveDataInvalid; the row
        /// may already be assigned to the out parameter by then.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, System.Data.DataTable dt, ArrayList aFieldIdList, ArrayList aValueList, out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew, bool bCompare)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            bIsNew = true;
            try
            {
                // Taking the maximum rather than the row count keeps the new number above every
                // existing one, even when the numbers have gaps.
                var maxValue = dt.AsEnumerable().Select(x => x[0]).Max();
                nRecNo = Convert.ToInt32(maxValue) + 1;
                row = dt.NewRow();
                SetDefaults(row, nRecNo);

                SetValue(row, (int)TRANPROD_FIELDS.READDATE, DateTime.Now.Date);
                SetValue(row, (int)TRANPROD_FIELDS.SCALEID, ar.m_Scale.m_nId);

                string sValCreateDate = string.Empty;
                string sValCreateTime = string.Empty;
                string sValCreateTimeWithSecond = string.Empty;

                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    // Values may arrive wrapped in quotes, escaped or not. Backslash-quote pairs
                    // are removed first, so no lone backslash is left behind when the plain quotes
                    // go.
                    string sValue = aValueList[i].ToString();
                    sValue = sValue.Replace("\\\"", "");
                    sValue = sValue.Replace("\"", "");
                    // Ids not found in TRANPRODFIELDSIDLIST give -1, and their values are dropped.
                    int nFields = GetFieldsIdNet4(aFieldIdList[i].ToString());
                    if (nFields != -1)
                    {
                        // Lot number and GTIN are left-padded with zeros to widths 30 and 14. This
                        // is the same form ExportToTextNet4 uses to look up traceability rows and
                        // ConvertRowVersion gives older data.
                        if (nFields == (int)TRANPROD_FIELDS.LOTNO)
                        {
                            SetValue(row, nFields, sValue.PadLeft(30, '0'));
                        }
                        else if (nFields == (int)TRANPROD_FIELDS.GTIN)
                        {
                            SetValue(row, nFields, sValue.PadLeft(14, '0'));
                        }
                        else if (nFields == (int)TRANPROD_FIELDS.CREATEDATA)
                        {
                            // Create date and times are collected here and combined after the
                            // loop, because they can come in any order among the fields.
                            sValCreateDate = sValue;
                        }
                        else if (nFields == (int)TRANPROD_FIELDS.CREATTIME)
                        {
                            // Leading zeros may be missing, so "905" becomes "0905", which is read
                            // below as 09:05.
                            sValCreateTime = sValue.PadLeft(4, '0');
                        }
                        else if (nFields == (int)TRANPROD_FIELDS.DATACREATEDWITHSECOND)
                        {
                            // With seconds the width is six, so "93005" becomes "093005", meaning
                            // 09:30:05.
                            sValCreateTimeWithSecond = sValue.PadLeft(6, '0');
                        }                        
                        else
                        {
                            SetValue(row, nFields, sValue);
                        }
                    }

                }

                // The date needs four year digits, two month digits and two day digits in that
                // order, and the time needs two hour digits then two minute digits. An empty date
                // or time makes Substring throw, which the catch reports as
                // ScaleReceiveDataInvalid.
                DateTime dtCreate = new DateTime(Convert.ToInt32(sValCreateDate.Substring(0, 4)), Convert.ToInt32(sValCreateDate.Substring(4, 2)), Convert.ToInt32(sValCreateDate.Substring(6, 2)), Convert.ToInt32(sValCreateTime.Substring(0, 2)), Convert.ToInt32(sValCreateTime.Substring(2, 2)), 0);

                // CreateDate keeps only the day, while CreateTime keeps the full value with zero
                // seconds.
                SetValue(row, (int)TRANPROD_FIELDS.CREATEDATA, dtCreate.Date);
                SetValue(row, (int)TRANPROD_FIELDS.CREATTIME, dtCreate);

                // Without a seconds value the with-second column falls back to the minute-precise
                // create time. Otherwise its time of day comes from the six-digit value and its
                // date from the create date.
                if (string.IsNullOrEmpty(sValCreateTimeWithSecond))
                {
                    SetValue(row, (int)TRANPROD_FIELDS.DATACREATEDWITHSECOND, dtCreate);
                }
                else
                {
                    DateTime dtCreateTimeWithSecond = new DateTime(dtCreate.Year, dtCreate.Month, dtCreate.Day,
                        Convert.ToInt32(sValCreateTimeWithSecond.Substring(0, 2)), Convert.ToInt32(sValCreateTimeWithSecond.Substring(2, 2)), Convert.ToInt32(sValCreateTimeWithSecond.Substring(4, 2)));

                    SetValue(row, (int)TRANPROD_FIELDS.DATACREATEDWITHSECOND, dtCreateTimeWithSecond);
                }
                // bIsNew is set true at the top and nothing in between clears it, so every
                // processed record is added.
                if (bIsNew)
                {
                    dt.Rows.Add(row);
                }

                bUpdateChildren = false;
                // The third received value is stored whatever its field id is, so its meaning
                // depends on the field order of the scale's reply.
                m_sNet4RequestDesc = aValueList[2].ToString();
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                nRet = SlpErrCode.ScaleReceiveDataInvalid;
            }
            return nRet;
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            bool bRet = false;
            nMsgNo = 0;
            SlpScaleModel nModel = ar.Model;
            switch (nModel)
            {
                case SlpScaleModel.WMAI:
                case SlpScaleModel.WMMICRO:
                    break;
                default:
                    return false;
            }
            return bRet;
        }

        /// <summary>
        /// Writes one Net4 delete line for record nSendRecNo: "9,", the department number and the
        /// record number, ending in CRLF. The field-id header line is written only when bFirst is
        /// true, so a message carrying several deletes passes true only for the first.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":4188,:4189,:4190");
                ar.WriteByteValue((byte)0x0d);
                ar.WriteByteValue((byte)0x0a);
            }
            ar.WriteValue("9,");
            ar.WriteValue(GetNet4DeptNo(ar.m_Scale.m_nId).ToString() + ",");
            ar.WriteValue(nSendRecNo.ToString());
            ar.WriteByteValue((byte)0x0d);
            ar.WriteByteValue((byte)0x0a);
        }

        /// <summary>
        /// Stamps the read date and scale id before decoding, then picks the positional layout by
        /// model and country: IPEMZ in Hong Kong or Taiwan, or any UNI7. IPEMZ under another
        /// country version, and every other model, get OperationNotSupported with the two stamped
        /// values still set on the row.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            this.SetValue(row, (int)TRANPROD_FIELDS.READDATE, DateTime.Now.Date);
            this.SetValue(row, (int)TRANPROD_FIELDS.SCALEID, ar.m_Scale.m_nId);
            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.HongKong)
                    {
                        return this.SerializeScaleDataEmzHK(ar, row);
                    }
                    if (theApp.theSetup.m_GeneralSettings.m_nCountryVersion == SlpCountryVersion.Taiwan)
                    {
                        return this.SerializeScaleDataEmzTW(ar, row);
                    }
                    break;
                case SlpScaleModel.UNI7:
                    return this.SerializeScaleDataUni7(ar, row);
            }
            return SlpErrCode.OperationNotSupported;
        }

        /// <summary>
        /// Reads or writes the IPEMZ Hong Kong record layout item by item in a fixed order; moving
        /// or dropping a call shifts every later field. For pack quantity, weight and price, the
        /// number returned by SerializeEmzValueDirect is added to the value already in the row
        /// rather than replacing it, so a row holding 0 and a return of 250 stores 250. Exceptions
        /// are logged and mapped to ScaleReceiveDataInvalid when ar is reading and
        /// InternalSoftError otherwise.
        /// </summary>
        public SlpErrCode SerializeScaleDataEmzHK(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                int nkeepValue = 0;
                int nTemp = 0;
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.RECORDNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.PLUNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.DATATYPE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.ADDFLAG);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.WRAPPINGMODE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.TRAYNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.SALESMODE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.UNITPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.FIXEDPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKFLAG);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKAMOUNT);

                // Each call receives the previous call's result as its argument, and the first
                // call receives 0.
                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.PACKQUANT);
                this.SetValue(row, (int)TRANPROD_FIELDS.PACKQUANT, nkeepValue + nTemp);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.WEIGHT);
                this.SetValue(row, (int)TRANPROD_FIELDS.WEIGHT, nkeepValue + nTemp);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.PRICE);
                this.SetValue(row, (int)TRANPROD_FIELDS.PRICE, nkeepValue + nTemp);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKPRICE);

                // The create date and time come after a SkipEmzValue call with count 3. Changing
                // that count shifts which items they are taken from.
                SkipEmzValue(ar, 3);

                SerializeEmzNumDateValue(ar, row, (int)TRANPROD_FIELDS.CREATEDATA);
                SerializeEmzNumTimeValue(ar, row, (int)TRANPROD_FIELDS.CREATTIME);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.SEQNO);

            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            return nRet;
        }

        /// <summary>
        /// Convert the Transaction Data from Scale Machine for Taiwan
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="row"></param>
        /// <returns></returns>
        public SlpErrCode SerializeScaleDataEmzTW(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                // Same sequence as the Hong Kong layout up to mark price. There is no SkipEmzValue
                // before the create date and time, and the record ends with the meat-cut test
                // number instead of the sequence number.
                int nkeepValue = 0;
                int nTemp = 0;
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.RECORDNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.PLUNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.DATATYPE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.ADDFLAG);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.WRAPPINGMODE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.TRAYNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.SALESMODE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.UNITPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.FIXEDPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKFLAG);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKAMOUNT);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.PACKQUANT);
                this.SetValue(row, (int)TRANPROD_FIELDS.PACKQUANT, nkeepValue + nTemp);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.WEIGHT);
                this.SetValue(row, (int)TRANPROD_FIELDS.WEIGHT, nkeepValue + nTemp);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.PRICE);
                this.SetValue(row, (int)TRANPROD_FIELDS.PRICE, nkeepValue + nTemp);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKPRICE);
                
                SerializeEmzNumDateValue(ar, row, (int)TRANPROD_FIELDS.CREATEDATA);
                SerializeEmzNumTimeValue(ar, row, (int)TRANPROD_FIELDS.CREATTIME);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MEATCUTTESTNO);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            return nRet;
        }


        /// <summary>
        /// UNI7 layout. The items up to mark price match the IPEMZ layouts, including the summing
        /// of pack quantity, weight and price. Scheme number, lot number (30 characters) and GTIN
        /// (14) come before the create date and time, followed by the sequence and operator numbers
        /// and a closing SkipEmzValue of 4. Errors are mapped the same way as for IPEMZ.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                int nkeepValue = 0;
                int nTemp = 0;
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.RECORDNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.PLUNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.DATATYPE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.ADDFLAG);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.WRAPPINGMODE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.TRAYNO);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.SALESMODE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.UNITPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.FIXEDPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKFLAG);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKAMOUNT);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.PACKQUANT);
                this.SetValue(row, (int)TRANPROD_FIELDS.PACKQUANT, nkeepValue + nTemp);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.WEIGHT);
                this.SetValue(row, (int)TRANPROD_FIELDS.WEIGHT, nkeepValue + nTemp);

                nkeepValue = SerializeEmzValueDirect(ar, nkeepValue);
                nTemp = GetNumericValue(row, (int)TRANPROD_FIELDS.PRICE);
                this.SetValue(row, (int)TRANPROD_FIELDS.PRICE, nkeepValue + nTemp);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.MARKPRICE);
                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.SCHEMENO);
                SerializeEmzStringValue(ar, row, (int)TRANPROD_FIELDS.LOTNO, 30);
                SerializeEmzStringValue(ar, row, (int)TRANPROD_FIELDS.GTIN, 14);

                SerializeEmzNumDateValue(ar, row, (int)TRANPROD_FIELDS.CREATEDATA);
                SerializeEmzNumTimeValue(ar, row, (int)TRANPROD_FIELDS.CREATTIME);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.SEQNO);

                SerializeEmzValue(ar, row, (int)TRANPROD_FIELDS.OPERATORNO);

                SkipEmzValue(ar, 4);
            }
            catch (Exception ex)
            {
                theApp.m_EventLog.LogException(ex);
                if (ar.IsReading)
                {
                    nRet = SlpErrCode.ScaleReceiveDataInvalid;
                }
                else
                {
                    nRet = SlpErrCode.InternalSoftError;
                }
            }
            return nRet;
        }


        
        /// <summary>
        /// Deletes all out of date transaction Production Records
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public override SlpErrCode Compact(SlpDbServerTable table)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            try
            {
                // Rows dated before today minus the keep days are removed by compaction rather
                // than plain deletion. The contents of the rows still in range are copied down
                // onto the lowest record numbers, and the surplus rows at the end are deleted, so
                // column 0 of each surviving row keeps its original value. Example: old rows 1 to
                // 3 and recent rows 4 and 5 leave rows 1 and 2 holding the data of 4 and 5, with
                // three deletions.
                int nDays = theApp.theSetup.m_GeneralSettings.m_nTransactionDataKeepDays;
                // With 30 keep days the cutoff is today minus 30 days. Rows dated on the cutoff
                // day itself stay, because the second select uses >=.
                DateTime dtOldestDate = DateTime.Now.Date - new TimeSpan(nDays, 0, 0, 0);
                DataTable dt = table.GetDataTable();
                SlpDbField fields = GetField((int)TRANPROD_FIELDS.READDATE);
                SlpDbField fieldsRecNo = GetField((int)TRANPROD_FIELDS.RECORD);
                //if more than target nDays-old 
                string sCondition = string.Format("{0} < '{1}'", fields.m_sName, dtOldestDate.ToShortDateString());
                // The condition embeds the cutoff formatted with the current culture's short date
                // pattern, and this is the text the DataTable filter has to parse.
                theApp.m_EventLog.LogMessage(string.Format("[Compact {0}] Condition = {1}", table.m_sName, sCondition));
                string sort = fieldsRecNo.m_sName + " " + "ASC";
                // Both selects sort by the record field ascending, so the i-th old row and the
                // i-th recent row pair up by position.
                DataRow[] oldestRows = dt.Select(sCondition, sort);
                // When nothing is older than the cutoff, no row is touched and no update is made.
                if (oldestRows.Length == 0)
                {
                    return SlpErrCode.OK;
                }
                sCondition = string.Format("{0} >= '{1}'", fields.m_sName, dtOldestDate.ToShortDateString());
                sort = fieldsRecNo.m_sName + " " + "ASC";
                DataRow[] latestRows = dt.Select(sCondition, sort);
                //copy over oldest -> start position recent
                int nOldest = 0;
                // Phase one: for each pair, every column except index 0 is copied from the recent
                // row onto the old row. It stops at the shorter list, so nOldest ends at the
                // smaller of the two counts.
                for (; nOldest < latestRows.Length && nOldest < oldestRows.Length; nOldest++)
                {
                    foreach (SlpDbField field in m_aFields)
                    {
                        if (field.m_nColumnIdx != (int)0)//skip autoincrement filed
                        {
                            oldestRows[nOldest][field.m_nColumnIdx] = latestRows[nOldest][field.m_nColumnIdx];
                        }
                    }
                }

                // nIndex counts the old rows that received recent data; old rows from there on
                // have nothing to hold and are deleted.
                int nIndex = nOldest;
                int iDeleteCnt = 0;
                //delete some rows as difference rows exists latest more
                for (nOldest = nIndex; nOldest < oldestRows.Length; nOldest++)
                {
                    oldestRows[nOldest].Delete();
                    iDeleteCnt++;
                }
                //move up latest overwritten to send account    
                nOldest = nIndex;
                // Phase three shifts the recent rows beyond nIndex down to the start of the recent
                // list. The source index is always ahead of the target, so no row is read after
                // being overwritten. Example: one old row and recent rows 2 to 4 leave row 1 with
                // row 2's data, rows 2 and 3 with the data of rows 3 and 4, and row 4 deleted.
                int nLatest = 0;
                for (; nOldest < latestRows.Length; nOldest++)
                {
                    foreach (SlpDbField field in m_aFields)
                    {
                        if (field.m_nColumnIdx != (int)0)//skip autoincrement filed
                        {
                            latestRows[nLatest][field.m_nColumnIdx] = latestRows[nOldest][field.m_nColumnIdx];
                        }
                    }
                    nLatest++;
                }
                //delete some rows as difference rows exists oldest more
                for (; nLatest < latestRows.Length; nLatest++)
                {
                    latestRows[nLatest].Delete();
                    iDeleteCnt++;
                }
                theApp.m_EventLog.LogMessage(string.Format("Target rows count: {0}", iDeleteCnt.ToString()));
                // All edits and deletions are made on the DataTable and handed to
                // table.UpdateChanges in this single call at the end.
                table.UpdateChanges(false, "", 0);
                string sMsg = string.Format(Resource.ResourceManage.GetString("MsgLogCompactProdData"), m_sName);
                theApp.m_EventLog.LogMessage(sMsg);
            }
            catch (Exception e)
            {
                // Any failure is logged and reported as InternalSoftError.
                theApp.m_EventLog.LogException(e);
                nRet = SlpErrCode.InternalSoftError;
            }
            return nRet;
        }

        /// <summary>
        /// Write-only setters feeding the fields used by UpdateTransProdExist and UpdateTransProd.
        /// PRICE ends up in the MarkPrice column and QUANTITY in PackQuant.
        /// </summary>
        public int RECNO
        {
            set { this.nRecNo = value; }
        }

        public DateTime DATETIME
        {
            set { this.datetime = value; }
        }

        public int PLUNO
        {
            set { this.nPluNo = value; }
        }

        public int SCALEID
        {
            set { this.nScaleId = value; }
        }

        public int PRICE
        {
            set { this.nPrice = value; }
        }

        public int WEIGHT
        {
            set { this.nWeight = value; }
        }

        public int QUANTITY
        {
            set { this.nQty = value; }
        }

        /// <summary>
        /// Finds the first row whose PLU number, read date and scale id equal the values set
        /// through the properties, and overwrites its pack quantity, weight and mark price. The
        /// read date must match exactly, time of day included. When no row matches, the table is
        /// left unchanged.
        /// </summary>
        public void UpdateTransProdExist(ref DataTable dt)
        {
            foreach (DataRow row in dt.Rows)
            {
                if ((Convert.ToInt32(row[(int)TRANPROD_FIELDS.PLUNO]) == nPluNo)
                    && (Convert.ToDateTime(row[(int)TRANPROD_FIELDS.READDATE]) == datetime)
                    && (Convert.ToInt32(row[(int)TRANPROD_FIELDS.SCALEID]) == nScaleId))
                {
                    row[(int)TRANPROD_FIELDS.PACKQUANT] = this.nQty;
                    row[(int)TRANPROD_FIELDS.WEIGHT] = this.nWeight;
                    row[(int)TRANPROD_FIELDS.MARKPRICE] = this.nPrice;

                    return; 
                }
            }
            
        }
        /// <summary>
        /// Appends a new row built from the property values plus fixed defaults. The record-number
        /// field is 1, wrapping mode 4, data type 1 and add flag 1; the remaining price, mark,
        /// tray, scheme, lot and GTIN fields are zero, and the create columns get the current time.
        /// The set price goes to MarkPrice while Price is 0. RECORD_NO is nRecNo, so RECNO has to
        /// be set to a free number first, because nothing here checks for duplicates.
        /// </summary>
        public void UpdateTransProd(ref DataTable dt)
        {
            DataRow row = dt.NewRow();
            SetDefaults(row, (long)this.nRecNo);
            DateTime dtNow = DateTime.Now;

            row[(int)TRANPROD_FIELDS.RECORD_NO] = this.nRecNo;
            row[(int)TRANPROD_FIELDS.READDATE] = this.datetime;
            row[(int)TRANPROD_FIELDS.PLUNO] = this.nPluNo;
            row[(int)TRANPROD_FIELDS.MARKPRICE] = this.nPrice;
            row[(int)TRANPROD_FIELDS.PACKQUANT] = this.nQty;
            row[(int)TRANPROD_FIELDS.WEIGHT] = this.nWeight;
            row[(int)TRANPROD_FIELDS.SCALEID] = this.nScaleId;
            row[(int)TRANPROD_FIELDS.CREATEDATA] = dtNow.Date;
            row[(int)TRANPROD_FIELDS.CREATTIME] = dtNow;
            row[(int)TRANPROD_FIELDS.SEQNO] = 0;
            row[(int)TRANPROD_FIELDS.RECORDNO] = 1;
            row[(int)TRANPROD_FIELDS.WRAPPINGMODE] = 4;
            row[(int)TRANPROD_FIELDS.DATATYPE] = 1;
            row[(int)TRANPROD_FIELDS.ADDFLAG] = 1;
            row[(int)TRANPROD_FIELDS.GTIN] = 0;
            row[(int)TRANPROD_FIELDS.LOTNO] = 0;
            row[(int)TRANPROD_FIELDS.SCHEMENO] = 0;
            row[(int)TRANPROD_FIELDS.PRICE] = 0;
            row[(int)TRANPROD_FIELDS.MARKFLAG] = 0;
            row[(int)TRANPROD_FIELDS.MARKAMOUNT] = 0;
            row[(int)TRANPROD_FIELDS.FIXEDPRICE] = 0;
            row[(int)TRANPROD_FIELDS.UNITPRICE] = 0;
            row[(int)TRANPROD_FIELDS.SALESMODE] = 0;
            row[(int)TRANPROD_FIELDS.TRAYNO] = 0;
            row[(int)TRANPROD_FIELDS.DATACREATEDWITHSECOND] = dtNow;
            dt.Rows.Add(row);
        }

        /// <summary>
        /// Shared across all calls, so exports running through GetStringBuliderEndNet4 pick file
        /// names and write one at a time.
        /// </summary>
        private static object m_SyncObjectForExport = new object();
        
        /// <summary>
        /// Appends one CSV line per record in aValueList; each record is an ArrayList of values
        /// parallel to aFieldIdList. Columns follow the configured print sequence: table fields
        /// come from the record, and traceability fields from the traceability row matching the
        /// record's lot and scheme numbers. Each record also adds one entry to each list (date-time
        /// as ddMMyyyyHHmm, six-digit label serial number, record number), so entry i of each list
        /// describes line i, which GetStringBuliderEndNet4 relies on.
        /// </summary>
        public static void ExportToTextNet4(ArrayList aFieldIdList, ArrayList aValueList, ref StringBuilder sb, ArrayList aLabelSerialNoList, ArrayList sReceiveLabelRecNoforCSV, ArrayList sReceiveDateTimeforCSV, SlpDbServerTable tablePlu, SlpDbServerTable tableTraceability)
        {
            int nCnt = 0;
            foreach (ArrayList aValues in aValueList)
            {
                string sRecNo = string.Empty;
                string sDate = string.Empty;
                string sSeqNo = string.Empty;
                int nIndex = -1;
                int indexCreateDate = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.CREATEDATA);
                int indexTime = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.CREATTIME);
                int indexSeqNo = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.LABELSERIALNO);
                int indexRecNo = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.RECORD);

                // The create date, stored year first, is rearranged to ddMMyyyy, so "YYYYMMDD"
                // becomes "DDMMYYYY". The create time, padded to four digits ("905" to "0905"), is
                // appended. An empty date or time is replaced by the current one.
                if ((0 <= indexCreateDate) && (sDate == string.Empty))
                {
                    if (aValues[indexCreateDate].ToString() == "")
                    {
                        sDate = DateTime.Now.ToString("ddMMyyyy");
                    }
                    else
                    {
                        sDate = aValues[indexCreateDate].ToString().Substring(6, 2) + aValues[indexCreateDate].ToString().Substring(4, 2) + aValues[indexCreateDate].ToString().Substring(0, 4);
                    }
                    
                    if (aValues[indexTime].ToString() == "")
                    {
                        sDate += DateTime.Now.ToString("HHmm");
                    }
                    else
                    {
                        sDate += aValues[indexTime].ToString().PadLeft(4, '0');
                    }
                }
                // Label serial numbers are padded to six digits, so "42" becomes "000042"; the
                // result is later used in file names.
                if ((0 <= indexSeqNo) && (sSeqNo == string.Empty))
                {
                    sSeqNo = aValues[indexSeqNo].ToString().PadLeft(6, '0');
                }
                if ((0 <= indexRecNo) && (sRecNo == string.Empty))
                {
                    sRecNo = aValues[indexRecNo].ToString();
                }
                // Builds the column order by insertion: each printable field goes before the first
                // field with a larger print sequence number, so equal numbers keep configuration
                // order. GetProdTransactionDataTitleHeader repeats this exact logic for the
                // header, and both must stay identical for header and values to line up.
                ArrayList aPrintField = new ArrayList();
                foreach (SlpField field in theApp.theSetup.m_SlpSetupProdTransactionDataForCSV.m_aTranProdCsvFields.m_aFields)
                {
                    if (SlpUtils.IsAvailableProductionTransactionField(field) && field.m_bIsPrint)
                    {
                        bool isInserted = false;
                        for (int i = 0; i < aPrintField.Count && !isInserted; i++)
                        {
                            SlpField tempField = (SlpField)aPrintField[i];
                            if (field.m_nPrintSeqNo < tempField.m_nPrintSeqNo)
                            {
                                aPrintField.Insert(i, field);
                                isInserted = true;
                            }
                        }

                        if (isInserted == false)
                        {
                            aPrintField.Add(field);
                        }
                    }
                }

                // Extension fields are merged into the same order by the same rule, without the
                // availability check applied to the regular fields.
                foreach (SlpField extField in theApp.theSetup.m_SlpSetupProdTransactionDataForCSV.m_aTranProdCsvExtensionFields.m_aFields)
                {
                    if (extField.m_bIsPrint)
                    {
                        bool isInserted = false;
                        for (int i = 0; i < aPrintField.Count && !isInserted; i++)
                        {
                            SlpField tempField = (SlpField)aPrintField[i];
                            if (extField.m_nPrintSeqNo < tempField.m_nPrintSeqNo)
                            {
                                aPrintField.Insert(i, extField);
                                isInserted = true;
                            }
                        }

                        if (isInserted == false)
                        {
                            aPrintField.Add(extField);
                        }
                    }
                }

                nIndex = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.PLUNO);
                long lPluNo = Convert.ToInt64(aValues[nIndex]);

                // Lot number and GTIN default to all zeros when the record lacks them and are
                // otherwise padded to 30 and 14 characters. This way the traceability lookup
                // compares the same zero-padded form that ProcessReceivedRecordNet4 stores.
                string sLotNo = new string('0', 30);
                nIndex = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.LOTNO);
                if (nIndex >= 0)
                {
                    sLotNo = aValues[nIndex].ToString().PadLeft(30, '0');
                }
                string sGtin = new string('0', 14);
                nIndex = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.GTIN);
                if (nIndex >= 0)
                {
                    sGtin = aValues[nIndex].ToString().PadLeft(14, '0');
                }
                int nSchemeNo = 0;
                nIndex = GetFieldIndex(aFieldIdList, TRANPROD_FIELDS.SCHEMENO);
                if (nIndex >= 0)
                {
                    nSchemeNo = Convert.ToInt32(aValues[nIndex]);
                }
                DataTable dtTraceability = null;
                DataRow drTraceability = null;
                // Traceability rows are fetched again for every record. A row matches when column
                // 0 equals the padded lot number and column 2 equals the scheme number; among
                // several matches, the one with the largest column 1 value is used.
                tableTraceability.Get((SlpBatch)null, out dtTraceability);
                if (dtTraceability != null)
                {
                    var query = from x
                                in dtTraceability.AsEnumerable()
                                where x[0].ToString() == sLotNo && Convert.ToInt32(x[2]) == nSchemeNo
                                orderby x[1] descending
                                select x;
                    if (query.Count() > 0)
                    {
                        drTraceability = query.ToList()[0];
                    }
                }
                
                
                bool bIsFieldValueString = false;
                // Each printed field yields exactly one cell followed by a comma, even when its
                // value is missing. Every line therefore ends with a trailing comma, and cell
                // positions match the header.
                foreach (SlpField field in aPrintField)
                {
                    if (field.m_bIsPrint)
                    {
                        //PLUマスタ変更によって項目変更されたので、Transactionデータ作成する時、出力する項目を動的にするために対応
                        if (field.m_nId < 37)
                        {
                            // Text fields, as chosen by IsStringValue, are wrapped in double
                            // quotes; values are written as received, without escaping.
                            bIsFieldValueString = IsStringValue(field.m_nId);
                            nIndex = GetFieldIndex(aFieldIdList, (TRANPROD_FIELDS)field.m_nId);
                            if (nIndex >= 0)
                            {
                                if (bIsFieldValueString)
                                {
                                    sb.Append("\"");
                                }
                                sb.Append(aValues[nIndex].ToString());
                                if (bIsFieldValueString)
                                {
                                    sb.Append("\"");
                                }
                                sb.Append(",");
                            }
                            else
                            {
                                // A field that is absent from the record still takes a cell:
                                // empty, or 0 for the cost price.
                                ComplementTheValue(field.m_nId, ref sb);
                            }
                        }
                        else
                        {
                            // Traceability columns are read by position: 15, 18 and 1 as quoted
                            // strings, and 3 as an unquoted number. Without a matching
                            // traceability row each becomes an empty cell, which stays quoted for
                            // the string ones.
                            switch (field.m_nId)
                            {
                                case (int)SlpDef.ExtCsvItemNo.TRACEABILITY_INTERNAL_COMPANY_CODE:
                                    if (drTraceability != null)
                                    {
                                        sb.Append("\"");
                                        sb.Append(tableTraceability.m_clientTable.GetStringValue(drTraceability, 15));
                                        sb.Append("\",");
                                    }
                                    else
                                    {
                                        sb.Append("\"\",");
                                    }
                                    break;
                                case (int)SlpDef.ExtCsvItemNo.TRACEABILITY_COMPANY_CODE:
                                    if (drTraceability != null)
                                    {
                                        sb.Append("\"");
                                        sb.Append(tableTraceability.m_clientTable.GetStringValue(drTraceability, 18));
                                        sb.Append("\",");
                                    }
                                    else
                                    {
                                        sb.Append("\"\",");
                                    }
                                    break;
                                case (int)SlpDef.ExtCsvItemNo.TRACEABILITY_SALE_LOCATION_CODE:
                                    if (drTraceability != null)
                                    {
                                        sb.Append("\"");
                                        sb.Append(tableTraceability.m_clientTable.GetStringValue(drTraceability, 1));
                                        sb.Append("\",");
                                    }
                                    else
                                    {
                                        sb.Append("\"\",");
                                    }
                                    break;
                                case (int)SlpDef.ExtCsvItemNo.TRACEABILITY_SET_TEMPERATURE:
                                    if (drTraceability != null)
                                    {
                                        sb.Append(tableTraceability.m_clientTable.GetNumericValue(drTraceability, 3));
                                        sb.Append(",");
                                    }
                                    else
                                    {
                                        sb.Append(",");
                                    }
                                    break;
                                // Any other extension id has no source and gets an empty cell.
                                default:
                                    ComplementTheValue(field.m_nId, ref sb);
                                    break;
                            }
                        }
                    }
                }
                // A newline goes between records but not after the last one. The final newline is
                // appended after the loop, so sb ends with exactly one newline, and an empty
                // aValueList leaves only that newline.
                nCnt++;
                if (aValueList.Count > nCnt)
                    sb.Append("\n");
                // These defaults keep the three lists as long as the number of lines: current time
                // for the date, "000000" for the serial number and "1" for the record number.
                if (sDate == string.Empty)
                {
                    sDate = DateTime.Now.ToString("ddMMyyyyHHmm");
                }
                sReceiveDateTimeforCSV.Add(sDate); // export file date and time

                if (sSeqNo == string.Empty)
                {
                    sSeqNo = "0".PadLeft(6, '0');
                }
                aLabelSerialNoList.Add(sSeqNo);

                if (sRecNo == string.Empty)
                {
                    sRecNo = "1";
                }
                sReceiveLabelRecNoforCSV.Add(sRecNo);
            }
            sb.Append("\n");

        }
        /// <summary>
        /// Writes the cell for a field with no value: "0," for the cost price and "," for
        /// everything else, so even an empty field keeps its column.
        /// </summary>
        private static void ComplementTheValue(int nId, ref StringBuilder sb)
        {
            if ((int)TRANPROD_FIELDS.COSTPRICE == nId)
            {
                sb.Append("0");
            }
            sb.Append(",");
        }

        /// <summary>
        /// Returns where a field appears in a received field-id list, looked up through its id
        /// string in TRANPRODFIELDSIDLIST, or -1 if absent. The first three positions all hold
        /// "0000", so any field at those positions finds the same first "0000" entry.
        /// </summary>
        public static int GetFieldIndex(ArrayList aFieldIdList, TRANPROD_FIELDS field)
        {
            return aFieldIdList.IndexOf(TRANPRODFIELDSIDLIST[(int)field]);
        }


        /// <summary>
        /// Appends the CSV header, but only for Net4 scale models: the names of the regular and
        /// extension fields in print order, each followed by a comma, then "\n". Other models leave
        /// sb as it is. The return value is the whole of sb, so callers pass a new StringBuilder to
        /// get just the header.
        /// </summary>
        public static string GetProdTransactionDataTitleHeader(SlpScaleModel nModel, ref StringBuilder sb)
        {

            if (SlpUtils.IsNet4Scale(nModel))
            {
                ArrayList aPrintField = new ArrayList();
                foreach (SlpField field in theApp.theSetup.m_SlpSetupProdTransactionDataForCSV.m_aTranProdCsvFields.m_aFields)
                {
                    if (SlpUtils.IsAvailableProductionTransactionField(field) && field.m_bIsPrint)
                    {
                        bool isInserted = false;
                        for (int i = 0; i < aPrintField.Count && !isInserted; i++)
                        {
                            SlpField tempField = (SlpField)aPrintField[i];
                            if (field.m_nPrintSeqNo < tempField.m_nPrintSeqNo)
                            {
                                aPrintField.Insert(i, field);
                                isInserted = true;
                            }
                        }

                        if (isInserted == false)
                        {
                            aPrintField.Add(field);
                        }
                    }
                }

                foreach (SlpField extField in theApp.theSetup.m_SlpSetupProdTransactionDataForCSV.m_aTranProdCsvExtensionFields.m_aFields)
                {
                    if (extField.m_bIsPrint)
                    {
                        bool isInserted = false;
                        for (int i = 0; i < aPrintField.Count && !isInserted; i++)
                        {
                            SlpField tempField = (SlpField)aPrintField[i];
                            if (extField.m_nPrintSeqNo < tempField.m_nPrintSeqNo)
                            {
                                aPrintField.Insert(i, extField);
                                isInserted = true;
                            }
                        }

                        if (isInserted == false)
                        {
                            aPrintField.Add(extField);
                        }
                    }
                }
                foreach (SlpField field in aPrintField)
                {
                    sb.Append(field.m_sName + ",");
                }
                sb.Append("\n");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes one fixed-width line per record, ending in "\r\n", taking items by position in
        /// the record rather than by field id, and fills the three output lists as ExportToTextNet4
        /// does. GetItemValue pads each item with leading zeros to its width. When the item number
        /// or weight is wider than allowed, the method stops with NoRecordNumber, and the lines and
        /// list entries of earlier records stay in place.
        /// </summary>
        public static SlpErrCode CreateBIZERBAFormatNet4(SlpDbServerTable pluTable, ArrayList aValueList, ref StringBuilder sb, ArrayList aLabelSerialNoList, ArrayList aRecvRecNoforCSV, ArrayList aRecvDateTimeforCSV)
        {
            SlpErrCode nRet = SlpErrCode.OK;

            foreach (ArrayList aValues in aValueList)
            {
                string sRecNo = "0";
                string sDate = string.Empty;
                string sArray = null;
                Int32 nPluNo = -1;

                // machine No.
                sArray = GetItemValue(26, aValues, 6);
                // The six-digit machine number item also serves as the label serial number that is
                // used in file names.
                sb.Append(sArray);
                aLabelSerialNoList.Add(sArray);

                // tran date
                sb.Append(GetItemValue(1, aValues, 4));
                // Time
                sb.Append(GetItemValue(23, aValues, 3));
                // scale ID
                sb.Append(GetItemValue(25, aValues, 2));
                // dept.
                sb.Append("000");
                // item No.
                sArray = GetItemValue(3, aValues, 6);
                // Item 3 is the PLU number used to look up the name and kind; a value longer than
                // six digits stops the whole export.
                if (sArray == null)
                {
                    return SlpErrCode.NoRecordNumber;
                }
                sb.Append(sArray);
                nPluNo = Convert.ToInt32(sArray);
                //item name
                DataTable dt = null;
                // Only the first row for the PLU number is used. Without a row the name is blank
                // and the kind is 0.
                pluTable.Get(nPluNo, nPluNo, (SlpBatch)null, out dt);
                DataRow row = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    row = dt.Rows[0];
                }
                // Qty
                sb.Append(GetItemValue(10, aValues, 8));
                // weight
                sArray = GetItemValue(13, aValues, 5);
                if (sArray == null)
                {
                    return SlpErrCode.NoRecordNumber;
                }
                // When item 8 is "0", the weight is written as five zeros. The width check on item
                // 13 has already run, so an over-long weight still stops the export in that case.
                if (GetItemValue(8, aValues, 1) == "0")
                {
                    sArray = "00000";
                }
                sb.Append(sArray);
                // unit price
                sb.Append(GetItemValue(9, aValues, 8));
                // price
                sb.Append(GetItemValue(14, aValues, 8));
                // amount
                sb.Append(GetItemValue(15, aValues, 10));
                // Eighteen zero characters fill a fixed gap in the line.
                sb.Append("0".PadLeft(18, '0'));
                sArray = GetItemValue(20, aValues, 8);
                // Item 20 is taken as eight characters in year-month-day order and written as day,
                // month and two-digit year, so "YYYYMMDD" becomes "DDMMYY". Item 21 is written as
                // hours and minutes with a colon, so "1405" becomes "14:05".
                sb.Append(sArray.Substring(6, 2) + sArray.Substring(4, 2) + sArray.Substring(2, 2));
                string sTime = GetItemValue(21, aValues, 4);
                sb.Append(sTime.Substring(0, 2) + ":" + sTime.Substring(2, 2));
                // The list entry uses the full four-digit year, ddMMyyyy followed by HHmm. This is
                // the layout ExportToTextNet4 produces, and GetStringBuliderEndNet4 slices it for
                // folder and file names.
                sDate = sArray.Substring(6, 2) + sArray.Substring(4, 2) + sArray.Substring(0, 4) + sTime;
                aRecvDateTimeforCSV.Add(sDate);
                // Name 
                string sSalesName = string.Empty;
                if (row != null)
                {
                    // Column 94 of the PLU row is converted by SlpDescTextUtils.GetAsText. Line
                    // breaks are then removed, and the result is cut or padded with spaces to
                    // exactly 20 characters.
                    sSalesName = row[94].ToString();
                    sSalesName = SlpDescTextUtils.GetAsText((string)sSalesName);
                }
                sSalesName = sSalesName.Replace("\r\n", "");

                if (sSalesName.Length > 20)
                {
                    sSalesName = sSalesName.Remove(20);
                }
                sb.Append(sSalesName.PadRight(20, ' '));
                string sKind = "0";
                if (row != null)
                {
                    sKind = row[48].ToString();
                }
                sb.Append(sKind);
                sb.Append("\r\n");
                // Converting to int removes the leading zeros added by GetItemValue, so "00000012"
                // gives "12".
                sRecNo = Convert.ToInt32(GetItemValue(2, aValues, 8)).ToString();
                aRecvRecNoforCSV.Add(sRecNo);
            }
            return nRet;
        }

        /// <summary>
        /// Returns the item at position nItemIndex, left-padded with zeros to nItemLength. When the
        /// position is 0 or past the end of the record, it returns "0" padded the same way. It
        /// returns null when the value is longer than nItemLength. Example: "57" with width 6 gives
        /// "000057", while "1234567" with width 6 gives null.
        /// </summary>
        private static string GetItemValue(int nItemIndex, ArrayList aValues, int nItemLength)
        {
            string itemValue = "0";

            for (int i = 1; i < aValues.Count; i++)
            {
                if (nItemIndex == i)
                {
                    itemValue = aValues[i].ToString();
                    break;
                }
            }

            if (nItemLength < itemValue.Length)
            {
                return null;
            }
            else
            {
                return itemValue.PadLeft(nItemLength, '0');
            }
        }

        /// <summary>
        /// Returns the first row for a PLU number, or null when the table is null or has no row for
        /// that number.
        /// </summary>
        private static DataRow GetPluDataRow(PluTable table, int nPluNo)
        {
            DataTable dt = null;

            if (table == null)
            {
                return null;
            }
            else
            {
                table.Get((long)nPluNo, out dt);

                if (dt == null || dt.Rows.Count == 0)
                {
                    return null;
                }
                else
                {
                    return dt.Rows[0];
                }
            }
        }
        
        /// <summary>
        /// Writes the lines in sb to files under TransactionData in the work directory, using the
        /// three lists entry by entry. In per-record mode each line gets its own file name; for the
        /// .dat and .sco formats that name may be an existing file, which is appended to. Otherwise
        /// all lines are appended to one CSV named after sReceiveDateTime. That string is passed by
        /// ref, so later calls keep writing to the same file until a batch starts with record
        /// number 1 or the string is empty.
        /// </summary>
        public static void GetStringBuliderEndNet4(int nScaleId, SlpScaleModel nModel, StringBuilder sb, ArrayList aLabelSerialNoList, ArrayList aRecvRecNoforCSV, ArrayList aRecvDateTimeforCSV, int deptNo, ref string sReceiveDateTime)
        {
            SlpScaleDef scaleDef = theApp.theSetup.m_ScaleSettings.GetScaleDef(nScaleId);

            if (!Directory.Exists(theApp.m_sWorkDirectory + @"\TransactionData"))
            {
                Directory.CreateDirectory(theApp.m_sWorkDirectory + @"\TransactionData");
            }
            // The name prefix is the scale id with its host name in parentheses. The cast requires
            // the scale definition to be a SlpStreamScaleDef.
            string topName = string.Format("Scale{0}({1})", nScaleId, ((SlpStreamScaleDef)scaleDef).m_sHostName);
            string workName = "Tran";
       
            // Attention: dual thread read & write these values
            lock (m_SyncObjectForExport)
            {
                string sLabelRecNo;
                if (aRecvRecNoforCSV.Count > 0)
                {
                    sLabelRecNo = aRecvRecNoforCSV[0].ToString();
                }
                else
                {
                    sLabelRecNo = "1";
                }
                // Record number 1 at the head of the batch starts a new single-file export with a
                // fresh ddMMyyyyHHmmss stamp.
                if (string.IsNullOrEmpty(sReceiveDateTime) || sLabelRecNo == "1") // means beginning of input
                {
                    sReceiveDateTime = DateTime.Now.ToString("ddMMyyyyHHmmss");
                }
                string saveFolder = string.Empty;

                // Per-record mode. The single-file branch below runs only for
                // YYYYMMDDLLLLLLNNNN_csv with EnableToExportProdTranByEachLabel off.
                if ((theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat == SlpTranFileNameFormat.YYYYMMDDLLLLLLNNNN_csv && SlpUtils.GetSetting(SlpSettingId.EnableToExportProdTranByEachLabel))
                    || theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat != SlpTranFileNameFormat.YYYYMMDDLLLLLLNNNN_csv)
                {
                    string[] sRecordArray;
                    // Lines are split on the terminator their builder used: "\n" from
                    // ExportToTextNet4 and "\r\n" from CreateBIZERBAFormatNet4. Because sb ends
                    // with a terminator, the last piece is empty. The first empty piece ends the
                    // method, so an empty line in the middle also stops all remaining records.
                    if (!SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat))
                    {
                        sRecordArray = sb.ToString().Split('\n');
                    }
                    else
                    {
                        string[] strsep = new string[] { "\r\n" };
                        sRecordArray = sb.ToString().Split(strsep, StringSplitOptions.None);
                    }

                    StringBuilder internalSb = new StringBuilder();
                    string sTitleHeader = GetProdTransactionDataTitleHeader(nModel, ref internalSb);
                    int nSeqNo = 0;
                    int serialIndex = 0;
              
                    foreach (string data in sRecordArray)
                    {
                        // serialIndex - 1 is the record's position and picks its entries from the
                        // three lists, which need at least as many entries as there are lines.
                        serialIndex++;

                        if (data == string.Empty)
                        {
                            return;
                        }

                        // each day Create the folder
                        if (SlpUtils.GetSetting(SlpSettingId.ExportTranToSeparatedFolerByDate))
                        {
                            // The date folder takes the ddMMyyyy start of the list entry,
                            // rearranges it to yyyyMMdd and adds a trailing backslash.
                            saveFolder = aRecvDateTimeforCSV[serialIndex - 1].ToString().Substring(4, 4) + aRecvDateTimeforCSV[serialIndex - 1].ToString().Substring(2, 2) + aRecvDateTimeforCSV[serialIndex - 1].ToString().Substring(0, 2) + "\\";
                        }

                        string dataPath = theApp.m_sWorkDirectory + @"\TransactionData\" + saveFolder;
                        if (!Directory.Exists(dataPath))
                        {
                            Directory.CreateDirectory(dataPath);
                        }

                        // Tries the suffixes 00, 01 and so on after the scale prefix, "Tran" and
                        // the record's date-time, until no file in the folder starts with that
                        // name. Two records from the same minute therefore get 00 and 01.
                        nSeqNo = 0;
                        string savefileName;
                        string[] csvFileList;
                        do
                        {
                            savefileName = topName + workName;
                            savefileName += aRecvDateTimeforCSV[serialIndex - 1].ToString() + string.Format("{0:D2}", nSeqNo);
                            csvFileList = Directory.GetFiles(dataPath, savefileName + "*");
                            nSeqNo++;
                        } while (csvFileList.Length > 0);
        
                        // When enabled for this format, the six-digit label serial number goes
                        // after the sequence suffix; the existence check above already covered
                        // this name through its prefix.
                        if ((theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat == SlpTranFileNameFormat.YYYYMMDDLLLLLLNNNN_csv) && SlpUtils.GetSetting(SlpSettingId.IncludeLabelSeqNoInExportedFileNameForProdTran))
                        {
                            savefileName += aLabelSerialNoList[serialIndex - 1].ToString();
                        }
                        
                        savefileName += ".csv";
                        bool isFileExist = false;
                        // For the .dat and .sco formats the CSV name is replaced entirely. A
                        // serial number longer than the format's digits becomes 0, and a
                        // department number of two or more digits becomes 0. Example: department 2
                        // and serial 57 give Scon20057.dat, and serial 12345 gives Scon20000.dat.
                        // deptNo is the parameter itself, so once reset it stays 0 for the
                        // remaining records.
                        if (theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat != SlpTranFileNameFormat.YYYYMMDDLLLLLLNNNN_csv)
                        {
                            int nSEQNo = int.Parse(aLabelSerialNoList[serialIndex - 1].ToString());
                        
                            switch (theApp.theSetup.m_GeneralSettings.m_nTranFileNameFormat)
                            {
                                case SlpTranFileNameFormat.SconNxxxx_dat:
                                    if (nSEQNo.ToString().Length > 4)
                                    {
                                        nSEQNo = 0;
                                    }

                                    if (deptNo.ToString().Length > 1)
                                    {
                                        deptNo = 0;
                                    }
                                    savefileName = string.Format("Scon{0}{1:D4}.dat", deptNo, nSEQNo);
                                    break;
                                case SlpTranFileNameFormat.ScoNxxxx_dat:
                                    if (nSEQNo.ToString().Length > 4)
                                    {
                                        nSEQNo = 0;
                                    }

                                    if (deptNo.ToString().Length > 1)
                                    {
                                        deptNo = 0;
                                    }
                                    savefileName = string.Format("Sco{0}{1:D4}.dat", deptNo, nSEQNo);
                                    break;
                                case SlpTranFileNameFormat.SconNxxx_dat:
                                    if (nSEQNo.ToString().Length > 3)
                                    {
                                        nSEQNo = 0;
                                    }

                                    if (deptNo.ToString().Length > 1)
                                    {
                                        deptNo = 0;
                                    }
                                    savefileName = string.Format("Scon{0}{1:D3}.dat", deptNo, nSEQNo);
                                    break;
                                case SlpTranFileNameFormat.YYMMDDNSSxxxxxx_sco:
                                    if (nSEQNo.ToString().Length > 6)
                                    {
                                        nSEQNo = 0;
                                    }
                                    if (deptNo.ToString().Length > 1)
                                    {
                                        deptNo = 0;
                                    }
                                    // The .sco name is the yy, MM and dd parts of the ddMMyyyy
                                    // date-time entry, then the one-digit department, the scale's
                                    // machine number as two digits and the serial as six.
                                    savefileName = string.Format("{0}{1}{2}{3}{4:D2}{5:D6}.sco", aRecvDateTimeforCSV[serialIndex - 1].ToString().Substring(6, 2), aRecvDateTimeforCSV[serialIndex - 1].ToString().Substring(2, 2), aRecvDateTimeforCSV[serialIndex - 1].ToString().Substring(0, 2), deptNo, scaleDef.m_nMachineNo, nSEQNo);
                                    break;
                            }
                            // These names can repeat across calls, so existence is checked to
                            // avoid writing the header again into an existing file. The CSV names
                            // above are always new, so they always get a header.
                            isFileExist = System.IO.File.Exists(Path.Combine(dataPath, savefileName));
                        }

                        dataPath += savefileName;

                        // Files are opened for append and written with the system default
                        // encoding, Encoding.Default.
                        using (FileStream fs = new FileStream(dataPath, FileMode.Append, FileAccess.Write))
                        {
                            using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                            {
                                // CSV output gets the header when the file is new and a "\n" after
                                // each line. Bizerba lines get "\r\n" and never a header.
                                if (!SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat))
                                {
                                    if (!isFileExist)
                                    {
                                        sw.Write(sTitleHeader);
                                    }
                                    sw.Write(data);
                                    sw.Write("\n");
                                }
                                else
                                {
                                    sw.Write(data);
                                    sw.Write("\r\n");
                                }
                            }
                        }
                    }
                    return;
                }

                // Single-file mode: the date folder comes from the first record only, so every
                // line of the batch lands in that folder.
                if (SlpUtils.GetSetting(SlpSettingId.ExportTranToSeparatedFolerByDate))
                {
                    saveFolder = aRecvDateTimeforCSV[0].ToString().Substring(4, 4) + aRecvDateTimeforCSV[0].ToString().Substring(2, 2) + aRecvDateTimeforCSV[0].ToString().Substring(0, 2) + "\\";
                }
                
                string dataPath2 = theApp.m_sWorkDirectory + @"\TransactionData\" + saveFolder;
                if (!Directory.Exists(dataPath2))
                {
                    Directory.CreateDirectory(dataPath2);
                }

                dataPath2 += topName + workName + sReceiveDateTime + ".csv";

                // The header is only built when the file does not exist yet, and only written for
                // CSV, never for the Bizerba layout. sb already carries its line terminators, so
                // it is written unchanged.
                string prodTitle = string.Empty;
                if (!System.IO.File.Exists(dataPath2))
                {
                    StringBuilder internalSb = new StringBuilder();
                    prodTitle = GetProdTransactionDataTitleHeader(nModel, ref internalSb);
                }
                using (FileStream fs = new FileStream(dataPath2, FileMode.Append, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default))
                    {
                        if (!SlpUtils.GetSetting(SlpSettingId.ExportTranForBizerbaFormat))
                        {
                            if (!string.IsNullOrEmpty(prodTitle))
                            {
                                sw.Write(prodTitle);
                            }
                        }
                        sw.Write(sb.ToString());
                    }
                }
            }

        }


        /// <summary>
        /// Upgrades rows from table versions below 468 by zero-padding LotNo to 30 characters and
        /// Gtin to 14, the form ProcessReceivedRecordNet4 stores, and logs the old and new value of
        /// each. This method writes no other column.
        /// </summary>
        public override void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
        {
            string sUpdatedValueTrace = string.Empty;

            if ((nOldVersion < 468))
            {
                dest[(int)TRANPROD_FIELDS.LOTNO] = src[(int)TRANPROD_FIELDS.LOTNO].ToString().PadLeft(30, '0');
                sUpdatedValueTrace = string.Format("Special convert: [Table]= TransactionProd, [Column]=LotNo, [Value]= {0} -> {1}", src[(int)TRANPROD_FIELDS.LOTNO].ToString(), dest[(int)TRANPROD_FIELDS.LOTNO].ToString());
                theApp.m_EventLog.LogMessage(sUpdatedValueTrace);

                dest[(int)TRANPROD_FIELDS.GTIN] = src[(int)TRANPROD_FIELDS.GTIN].ToString().PadLeft(14, '0');
                sUpdatedValueTrace = string.Format("Special convert: [Table]= TransactionProd, [Column]=Gtin, [Value]= {0} -> {1}", src[(int)TRANPROD_FIELDS.GTIN].ToString(), dest[(int)TRANPROD_FIELDS.GTIN].ToString());
                theApp.m_EventLog.LogMessage(sUpdatedValueTrace);
            }
        }

        /// <summary>
        /// The five text fields that ExportToTextNet4 wraps in quotes; all other fields are written
        /// bare.
        /// </summary>
        private static bool IsStringValue(int nfieldId)
        {
            if (nfieldId == (int)TRANPROD_FIELDS.LOTNO
                || nfieldId == (int)TRANPROD_FIELDS.GTIN
                || nfieldId == (int)TRANPROD_FIELDS.COOLLOTNO
                || nfieldId == (int)TRANPROD_FIELDS.COOLTEXT
                || nfieldId == (int)TRANPROD_FIELDS.MTSERIALNO)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Scale field id for each TRANPROD_FIELDS position, 37 entries matching FieldCnt.
        /// GetFieldsIdNet4 and GetFieldIndex translate through it by position, so inserting or
        /// reordering entries changes the column every later id maps to. The first three are "0000"
        /// placeholders; ProcessReceivedRecordNet4 fills the record number, read date and scale id
        /// itself.
        /// </summary>
        public static string[] TRANPRODFIELDSIDLIST = {
        "0000",                                                 //RECORDID
        "0000",                                                 //READDATE
        "0000",                                                 //SCALEID

        "4190",                                                     //record number
        "0603",                                                     //PLU number
        "0607",                                                     //data type
        "4191",                                                     //add table flag
        "0627",                                                     //wrapping mode
        "0628",                                                     //tray number
        "0613",                                                     //sales mode
        "0615",                                                     //unit price
        "0674",                                                     //fixed price
        "0618",                                                     //mark flag
        "0619",                                                     //mark quantity
        "0620",                                                     //pack quantity
        "0614",                                                     //weight
        "0616",                                                     //amount
        "0617",                                                     //mark amount
        "2794",                                                     //scheme number
        "4192",                                                     //lot number
        "4193",                                                     //GTIN number
        "0609",                                                     //created date
        "0610",                                                     //created time
        "0606",                                                     //sequence number

        "0605",
        "4008",
        "4432",
        "4431",
        "4438",
        "30204",
        "2678",
        "30218",
        "30220",
        "30224",
        "30302",
        "30306",
        "30307"
    };
    }
}
