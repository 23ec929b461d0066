/*
 * Maps traceability master records and their child key rows to the wire formats of several scale
 * models, in both directions. A master row is keyed by lot number, GTIN and scheme number. Each
 * master owns up to 24 child rows in the first child table, and each child row is numbered by its
 * KEYNO. Send paths (GetScaleSendData, GetScaleSendDataNet4) serialize a master row followed by
 * its child rows. Receive paths (GetReceiveRow, ProcessReceivedRecord, ProcessReceivedRecordNet4)
 * find or create the master row, fill it from the stream, then merge the child rows into the child
 * DataTable. The EMZ and UNI7 serializers run in both directions, with ar.IsReading choosing
 * which, so their field order must match the scale format exactly. Delete and request builders
 * write fixed key header lines and key value lines with zero-filled placeholders.
 */
#region Using Directives
using System;
using System.Data;
using System.Linq;
using System.Text;
using Teltavik.Slp.Utils;
using System.Collections.Generic;
using System.Collections;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using System.Globalization;
#endregion

namespace Teltavik.Slp.SlpApp
{
    /// <summary>
    /// Master-table adapter. Its column indices come from TRACEABILITY_FIELDS and its child-table
    /// indices from TRACEABILITYDATA_FIELDS. Several methods depend on the child table being the
    /// first entry of the owning server table's m_aChildTables.
    /// </summary>
    [Serializable()]
    public class TraceabilityTable : SlpDbTable
    {
        /// <summary>
        /// Returned as MaxRecNo, so record numbers are limited to nine decimal digits.
        /// </summary>
        public const int nMaxUnitNo = 999999999;

        /// <summary>
        /// Child-table helper used to set and serialize child-row fields. SerializeScaleDataEMZ,
        /// GetScaleSendDataNet4, SerializeScaleDataNet4, SerializeScaleDataUni7 and
        /// ConvertRowVersion all dereference it, so it must be non-null before any of them runs.
        /// </summary>
        public TraceabilityDataTable m_tabletraceabilitydata;
        /// <summary>
        /// Net4 field ids for master columns. GetFieldsIdNet4 returns an id's position in this
        /// array and callers use that position directly as the TRACEABILITY_FIELDS column index, so
        /// the order must match AddTableFields. It has 19 entries, one per column. Ids "4124" to
        /// "4126" also appear in the child list, but this list is searched first, so those ids
        /// always resolve as master fields.
        /// </summary>
        public static string[] TRACEABILITY_FIELDSLIST = { "4124", "4125", "4126", "4128", "4129", "4130", "4131", "4132", "4133", "4134", "4135", "4136", "4137", "4138", "4139", "4140", "4141", "4142", "0000" };
        /// <summary>
        /// Net4 field ids for child columns, where position equals the TRACEABILITYDATA_FIELDS
        /// index. It has 37 entries. Only ids absent from the master list, such as "4127" at
        /// position 3, can actually resolve here.
        /// </summary>
        public static string[] TRACEABILITYDATA_FIELDSLIST = { "4124", "4125", "4126", "4127", "4143", "4144", "4145", "4146", "4147", "4148", "4149", "4150", "4151", "4152", "4153", "4154", "4155", "4156", "4157", "4158", "4159", "4160", "4161", "4162", "4163", "4164", "4165", "4166", "4167", "4168", "4169", "4170", "4171", "4172", "4173", "4174", "4175" };
        /// <summary>
        /// Number of child slots per master record. Child rows are placed into slot KEYNO - 1, so
        /// KEYNO must be between 1 and 24.
        /// </summary>
        public const int nNumKeys = 24;

        /// <summary>
        /// Maximum characters of trace text serialized. The TraceText column is declared 6 wider
        /// than this.
        /// </summary>
        public const int nMaxTraceTextLength = 1024;
        /// <summary>
        /// Lot-number width: received Net4 lot numbers are left-padded with '0' to this length, and
        /// text columns are declared with 2 extra.
        /// </summary>
        public const int nMaxStringKeyLength = 30;
        /// <summary>
        /// GTIN width. Zero GTINs on the Net4 send and delete paths are written as this many '0'
        /// characters.
        /// </summary>
        public const int nMaxGtinLength = 14;

        public TraceabilityTable()
            : base()
        {
        }

        /// <summary>
        /// Relies on LOTNOFORTRAN being the last TRACEABILITY_FIELDS value. Adding a column after
        /// it requires changing this count as well as the field id list.
        /// </summary>
        public override int FieldCnt
        {
            get
            {
                return (int)TRACEABILITY_FIELDS.LOTNOFORTRAN + 1;
            }
        }


        public override long MaxRecNo
        {
            get
            {
                return nMaxUnitNo;
            }
        }


        /// <summary>
        /// The third argument of each AddField call is the column index that SetValue and GetValue
        /// use throughout this class. The registration order therefore has to follow
        /// TRACEABILITY_FIELDS and the position order of TRACEABILITY_FIELDSLIST.
        /// </summary>
        public override void AddTableFields()
        {
            AddField("LotNo", dbType.dbText, (int)TRACEABILITY_FIELDS.LOTNO, (nMaxStringKeyLength + 2));
            AddField("Gtin", dbType.dbText, (int)TRACEABILITY_FIELDS.GTIN, (nMaxGtinLength + 2));
            AddField("SchemeNo", dbType.dbInteger, (int)TRACEABILITY_FIELDS.SCHEMENO);
            AddField("CarcassWeight", dbType.dbInteger, (int)TRACEABILITY_FIELDS.CARCASSWEIGHT);
            AddField("Loss", dbType.dbInteger, (int)TRACEABILITY_FIELDS.LOSS);
            AddField("TotalPack", dbType.dbInteger, (int)TRACEABILITY_FIELDS.TOTALPACK);
            AddField("TotalWeight", dbType.dbInteger, (int)TRACEABILITY_FIELDS.TOTALWEIGHT);
            AddField("TotalPrice", dbType.dbInteger, (int)TRACEABILITY_FIELDS.TOTALPRICE);
            AddField("DataCreateDate", dbType.dbDate, (int)TRACEABILITY_FIELDS.DATACREATEDATE);
            AddField("DataLimitDate", dbType.dbDate, (int)TRACEABILITY_FIELDS.DATALIMITDATE);
            AddField("LastusedDate", dbType.dbDate, (int)TRACEABILITY_FIELDS.LASTUSEDDATE);
            AddField("LastusedTime", dbType.dbDate, (int)TRACEABILITY_FIELDS.LASTUSEDTIME);
            AddField("ErrorResetDate", dbType.dbDate, (int)TRACEABILITY_FIELDS.ERRORRESETDATE);
            AddField("IncompleteFlag", dbType.dbByte, (int)TRACEABILITY_FIELDS.INCOMPLETEFLAG);
            AddField("ConditionalExistence", dbType.dbByte, (int)TRACEABILITY_FIELDS.CONDITIONALEXISTENCE);
            AddField("TraceText", dbType.dbLongBinary, (int)TRACEABILITY_FIELDS.TRACETEXT, (nMaxTraceTextLength + 6) );
            AddField("BarcodeText", dbType.dbText, (int)TRACEABILITY_FIELDS.BARCODETEXT, 51);
            AddField("BarcodeLength", dbType.dbShortInt, (int)TRACEABILITY_FIELDS.BARCODELENGTH);
            AddField("LotNoForTran", dbType.dbText, (int)TRACEABILITY_FIELDS.LOTNOFORTRAN, (nMaxStringKeyLength + 2));
        }


        public override void SetDefaults(DataRow dataRow, string sKeyValue)
        {
            base.SetDefaults(dataRow, sKeyValue);
            // Date columns default to today. LASTUSEDTIME gets DateTime.MinValue instead, which
            // the serializers write as the number 0.
            SetValue(dataRow, (int)TRACEABILITY_FIELDS.DATACREATEDATE, DateTime.Today);
            SetValue(dataRow, (int)TRACEABILITY_FIELDS.DATALIMITDATE, DateTime.Today);
            SetValue(dataRow, (int)TRACEABILITY_FIELDS.LASTUSEDDATE, DateTime.Today);
            SetValue(dataRow, (int)TRACEABILITY_FIELDS.LASTUSEDTIME, DateTime.MinValue);
            SetValue(dataRow, (int)TRACEABILITY_FIELDS.ERRORRESETDATE, DateTime.Today);
            // Trace text is assigned directly rather than through SetValue, so a new row starts
            // with an empty string instead of a null.
            dataRow[(int)TRACEABILITY_FIELDS.TRACETEXT] = "";
        }


        /// <summary>
        /// Counts the entries of aAllRecords whose keys fall inclusively inside the command's
        /// range. Each entry is an ArrayList of [lot, GTIN, scheme]. String-key commands compare
        /// only the lot against m_sStartCode and m_sEndCode. Multi-key commands compare the whole
        /// key tuple lexicographically against m_aStartKeyValues and m_aEndKeyValues. Any other
        /// command kind counts nothing.
        /// </summary>
        public override long GetSendRecCount(SlpScale scale, SlpScaleCmd scaleCmd, ArrayList aAllRecords)
        {
            long nSendRecCount = 0;
            
            string sStrKeyVal = string.Empty; 
            string sStrKeyVal1 = string.Empty;
            int nIntKeyVal = 0;
            int nCompareResult = 0;

            foreach (ArrayList aKeyValues in aAllRecords)
            {
                // Every entry must hold at least three values, and the third must convert to int,
                // or Convert.ToInt32 throws.
                sStrKeyVal = aKeyValues[0].ToString();
                sStrKeyVal1 = aKeyValues[1].ToString();
                nIntKeyVal = Convert.ToInt32(aKeyValues[2]);

                // String comparison here uses CompareTo, so ordering follows culture-sensitive
                // string comparison rather than ordinal order.
                if (scaleCmd.IsStringKeyCommand)
                {                       
                    if (sStrKeyVal.CompareTo(scaleCmd.m_sStartCode) >= 0 &&
                        sStrKeyVal.CompareTo(scaleCmd.m_sEndCode) <= 0)
                        nSendRecCount++;
                }
                else if (scaleCmd.IsMultiKeyCommand)
                {
                    // Lower bound check. A lot greater than the start lot passes straight away. An
                    // equal lot falls through to GTIN and then scheme. Example: start (A, 0, 5)
                    // and record (A, 0, 7) tie on lot and GTIN, and 7 >= 5 passes.
                    nCompareResult = sStrKeyVal.CompareTo(scaleCmd.m_aStartKeyValues[0].ToString());
                    if (nCompareResult >= 0)
                    {
                        if (nCompareResult == 0)
                        {
                            nCompareResult = sStrKeyVal1.CompareTo(scaleCmd.m_aStartKeyValues[1].ToString());
                            // A smaller GTIN on an equal lot is below the range, so the record is
                            // skipped without being counted.
                            if (nCompareResult < 0)
                                continue;
                            else if (nCompareResult == 0)
                            {
                                nCompareResult = nIntKeyVal.CompareTo(Convert.ToInt32(scaleCmd.m_aStartKeyValues[2]));
                                if (nCompareResult < 0)
                                    continue;
                            }                           
                        }

                        // Upper bound check, mirroring the lower one. Example: end (B, 0, 1)
                        // against record (B, 0, 2) ties on lot and GTIN, then 2 > 1 skips it.
                        // Record (A, 0, 7) has A < B, so it is counted.
                        nCompareResult = sStrKeyVal.CompareTo(scaleCmd.m_aEndKeyValues[0].ToString());
                        if (nCompareResult <= 0)
                        {
                            if (nCompareResult == 0)
                            {
                                nCompareResult = sStrKeyVal1.CompareTo(scaleCmd.m_aEndKeyValues[1].ToString());
                                if (nCompareResult > 0)
                                    continue;
                                else if (nCompareResult == 0)
                                {
                                    nCompareResult = nIntKeyVal.CompareTo(Convert.ToInt32(scaleCmd.m_aEndKeyValues[2]));
                                    if (nCompareResult > 0)
                                        continue;
                                }
                            }

                            // Reached only when both bounds hold. A record below the start lot
                            // never reaches the upper check.
                            nSendRecCount++;
                        }
                    }
                }
            }

            return nSendRecCount;
        }

        /// <summary>
        /// Reads the three key fields from the start of the received buffer, in the order lot,
        /// GTIN, scheme, and returns them in that order. Only IPEMZ and UNI7 are understood. Other
        /// models get an empty list and ScaleReceiveDataInvalid.
        /// </summary>
        public override SlpErrCode ReadReceiveRecNo(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out ArrayList aKeyValues)
        {
            aKeyValues = new ArrayList();
            int nOffset;
            
            SlpScaleModel model = scale.m_nModel;
            if (model == SlpScaleModel.IPEMZ ||
                model == SlpScaleModel.UNI7)
            {
                // nOffset is shared by the three reads, and each read advances it, so the order of
                // the calls below is the field order of the buffer.
                nOffset = 0;
                UTF8Encoding utf8Enc = new UTF8Encoding();
                string sLotNo = string.Empty;
                int nSchemeNo = 0;

                // sLotNo is reused as the buffer for the GTIN read as well. Each value is added to
                // aKeyValues before the next read overwrites it.
                SlpConvert.ReadEmzNumStringField(utf8Enc, aRcvData, ref nOffset, ref sLotNo);
                aKeyValues.Add(sLotNo);

                //GTIN - Ignored if the table is not child record.
                SlpConvert.ReadEmzNumStringField(utf8Enc, aRcvData, ref nOffset, ref sLotNo);
                aKeyValues.Add(sLotNo);

                // The scheme number is read as a number, so aKeyValues[2] holds an int while the
                // first two entries are strings.
                SlpConvert.ReadEmzNumField(utf8Enc, aRcvData, ref nOffset, ref nSchemeNo);
                aKeyValues.Add(nSchemeNo);

                return SlpErrCode.OK;
            }
            else
                return SlpErrCode.ScaleReceiveDataInvalid;
        }


        /// <summary>
        /// Decodes the key from the received data and finds the master row with a matching lot and
        /// scheme. It returns either an existing row (bNew false) or a fresh detached row (bNew
        /// true). A new row is not added to the table here.
        /// </summary>
        public override SlpErrCode GetReceiveRow(SlpScale scale, SlpDbServerTable table, byte[] aRcvData, out ArrayList aKeyValues,
                                                 out DataRow row, out bool bNew)
        {
            SlpErrCode err = SlpErrCode.OK;
            row = null;
            bNew = false;
            aKeyValues = null;

            try
            {
                ArrayList aTmpKeyValues;
                err = this.ReadReceiveRecNo(scale, table, aRcvData, out aTmpKeyValues);
                aKeyValues = aTmpKeyValues;
                if (err == SlpErrCode.OK)
                {
                    // Matching uses only column 0 (lot) and column 2 (scheme), so the received
                    // GTIN plays no part. If several rows share the lot and scheme, they are
                    // ordered by column 1 and the first is taken.
                    DataTable dt = table.GetDataTable();
                    var foundRecords = from x in dt.AsEnumerable() 
                                       where (x[0].ToString() == aTmpKeyValues[0].ToString() && Convert.ToInt32(x[2]) == Convert.ToInt32(aTmpKeyValues[2]))
                                     orderby x[1]
                                     select x;
                    
                    if (foundRecords.Any())
                    {
                        row = foundRecords.ToList()[0];
                        bNew = false;
                    }
                    else
                    {
                        // A new row gets defaults from SetDefaults, a GTIN of "0" and the received
                        // scheme number. Its lot comes only through the key value passed to
                        // SetDefaults.
                        row = dt.NewRow();
                        this.SetDefaults(row, aTmpKeyValues[0].ToString());
                        //Set gtin to default value
                        this.SetValue(row, (int)TRACEABILITY_FIELDS.GTIN, "0");
                        this.SetValue(row, (int)TRACEABILITY_FIELDS.SCHEMENO, Convert.ToInt32(aTmpKeyValues[2]));
                        bNew = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, including a non-numeric scheme, is logged and reported as
                // InternalSoftError. aKeyValues still holds whatever ReadReceiveRecNo produced.
                theApp.m_EventLog.LogException(e);
                err = SlpErrCode.InternalSoftError;
            }
            
            return err;
        }

        /// <summary>
        /// Send by record number. It is supported only for IPEMZ on EU comms or the Finland country
        /// version, and every other case returns false with nMsgNo left at 0.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, long nRecNo, out int nMsgNo)
        {
            nMsgNo = 0;
            bool bIsEnd;

            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
                {
                    nMsgNo = 1087;
                    // Builds the 24 child slots for nRecNo. When m_nSendKeyNo is past the number
                    // of child rows, GetKeyRows returns null, and SerializeScaleDataEMZ then
                    // writes only the master fields.
                    ArrayList aChildRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
                    return SerializeScaleDataEMZ(ar, row, aChildRows) == SlpErrCode.OK;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Send by key values, supported only for UNI7. SerializeScaleDataUni7 runs in write mode,
        /// and the child list it produces is not needed on this path.
        /// </summary>
        public override bool GetScaleSendData(SlpCommsSerialize ar, DataRow row, ArrayList aKeyValues, out int nMsgNo)
        {
            nMsgNo = 0;
            ArrayList aChildRows = null;

            if (ar.Model == SlpScaleModel.UNI7)
            {
                nMsgNo = 1087;
                return SerializeScaleDataUni7(ar, row, false, out aChildRows) == SlpErrCode.OK;
            }
            else
                return false;
        }

        /// <summary>
        /// Collects the child rows of record nRecNo into a 24-slot list indexed by KEYNO - 1, with
        /// null for unused key numbers. Example: three child rows with KEYNO 1, 2 and 5 fill slots
        /// 0, 1 and 4. If nSendKeyNo is not below the number of child rows, the method returns null
        /// and sets bIsEnd. With three rows, nSendKeyNo 3 ends the sequence.
        /// </summary>
        public ArrayList GetKeyRows(SlpCommsSerialize ar, long nRecNo, int nSendKeyNo, out bool bIsEnd)
        {
            // Update child keys if any.
            SlpDbServerTable table = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
            DataTable dt = table.GetDataTable();
            DataRow[] aRows = table.FindRows(dt, nRecNo, nRecNo);
            ArrayList aChildRows = new ArrayList();

            // nSendKeyNo only decides whether the sequence has ended. It does not select which
            // rows are returned, because all rows of the record are always slotted.
            if (nSendKeyNo >= aRows.Length)
            {
                bIsEnd = true;
                return null;
            }

            for (int i = 0; i < nNumKeys; i++)
                aChildRows.Add(null);

            bIsEnd = false;

            foreach (DataRow childRow in aRows)
            {
                int nKeyNo = table.m_clientTable.GetNumericValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO);
                // A KEYNO outside 1 to 24 makes the ArrayList indexer throw
                // ArgumentOutOfRangeException, and the exception propagates to the caller.
                aChildRows[nKeyNo - 1] = childRow;
            }

            return aChildRows;
        }


        /// <summary>
        /// Reads or writes one EMZ master record followed by the child rows in the non-null slots
        /// of aChildRows. The SerializeEmz helpers transfer each field in the direction given by
        /// ar. In read mode, only slots that already hold a row receive data, and null slots
        /// produce nothing in the stream.
        /// </summary>
        public SlpErrCode SerializeScaleDataEMZ(SlpCommsSerialize ar, DataRow row, ArrayList aChildRows)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                this.SerializeEmzNumStringValue(ar, row, (int)TRACEABILITY_FIELDS.LOTNO);
                this.SerializeEmzNumStringValue(ar, row, (int)TRACEABILITY_FIELDS.GTIN);

                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.SCHEMENO);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.CARCASSWEIGHT);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.LOSS);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALPACK);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALWEIGHT);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALPRICE);
                
                // Dates and the time are transferred through the numeric date and time helpers, in
                // the fixed order create, limit, last used, last-used time, error reset.
                this.SerializeEmzNumDateValue(ar, row, (int)TRACEABILITY_FIELDS.DATACREATEDATE);
                this.SerializeEmzNumDateValue(ar, row, (int)TRACEABILITY_FIELDS.DATALIMITDATE);
                this.SerializeEmzNumDateValue(ar, row, (int)TRACEABILITY_FIELDS.LASTUSEDDATE);

                this.SerializeEmzNumTimeValue(ar, row, (int)TRACEABILITY_FIELDS.LASTUSEDTIME);
                this.SerializeEmzNumDateValue(ar, row, (int)TRACEABILITY_FIELDS.ERRORRESETDATE);

                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.INCOMPLETEFLAG);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.CONDITIONALEXISTENCE);
                // Trace text is taken from the row and written directly, truncated to
                // nMaxTraceTextLength.
                string sTraceText = this.GetStringValue(row, (int)TRACEABILITY_FIELDS.TRACETEXT);
                SerializeEmzStringValueDirect(ar, sTraceText, nMaxTraceTextLength);

                for (int i = 0; aChildRows != null && i < aChildRows.Count; i++)
                {
                    DataRow childRow = (DataRow)aChildRows[i];
                    if (childRow != null)
                    {
                        // Lot and key number are overwritten from the master row and the slot
                        // position before serialization. A child row therefore always ends up tied
                        // to its master and to KEYNO = slot + 1, whatever values it held before.
                        m_tabletraceabilitydata.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.LOTNO, this.GetStringValue(row, (int)TRACEABILITY_FIELDS.LOTNO));
                        m_tabletraceabilitydata.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO, (i + 1));

                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.RESULTNO);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.CHECKDIGITFLAG);
                        // PLUNAME is transferred at width 32. The product keys and string values
                        // below use 64.
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PLUNAME, 32);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.WEIGHT);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PACK);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRICE);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.TOTALPRICE);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRINTXCOORD);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRINTYCOORD);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.BARCODETYPE);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.GTIN_NO);

                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY1_NO);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY2_NO);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL1);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL2);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL3);

                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY1, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY2, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL1, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL2, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL3, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL4, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL5, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL6, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL7, 64);
                        m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL8, 64);

                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.DBFLAG);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.ADJUSTIDTIME);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.USED_DATA);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.USED_DATE);
                        m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTION_DATE);
                    }
                }
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                // The error code depends on direction: a failed read means the scale data was
                // invalid, and a failed write means an internal error.
                if (ar.IsReading)
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    err = SlpErrCode.InternalSoftError;
            }

            return err;
        }


        /// <summary>
        /// Replaces all child rows of record nRecNo. Existing rows are removed first, then every
        /// non-null entry of aChildRows is added. Removing first lets rows that GetKeyRows took
        /// from this table be re-added. While a row still belonged to the table, Rows.Add would
        /// throw. bUpdateChildren becomes true only if at least one row is added, and it is never
        /// set back to false.
        /// </summary>
        public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, long nRecNo, ArrayList aChildRows, ref bool bUpdateChildren)
        {
            // Update child keys if any => Remove all existing rows
            SlpDbServerTable table = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
            DataTable dt = table.GetDataTable();
            DataRow[] aRows = table.FindRows(dt, nRecNo, nRecNo);
            foreach (DataRow childRow in aRows)
            {
                dt.Rows.Remove(childRow);
            }

            // The list must not be null. Null entries are skipped, and each other item is
            // added directly to the table.
            foreach (DataRow childRow in aChildRows)
            {
                if (childRow == null)
                    continue;
                dt.Rows.Add(childRow);
                bUpdateChildren = true;
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Merges child rows without deleting anything. Each non-null row is looked up by the child
        /// table's primary key (lot, GTIN, scheme, key number) and added only when no row with that
        /// key exists. Rows that already belong to the table were edited in place during
        /// serialization, so they need no add. The table's primary key must be those four columns
        /// in this order for Rows.Find to work.
        /// </summary>
        public SlpErrCode UpdateChildRows(SlpCommsSerialize ar, ArrayList aChildRows, ref bool bUpdateChildren)
        {
            SlpDbServerTable table = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
            DataTable dt = table.GetDataTable();
            object[] findTheseVals = new object[4];
            foreach (DataRow childRow in aChildRows)
            {
                if (childRow != null)
                {
                    findTheseVals[0] = table.m_clientTable.GetStringValue(childRow, (int)TRACEABILITYDATA_FIELDS.LOTNO); //Lot no
                    findTheseVals[1] = table.m_clientTable.GetStringValue(childRow, (int)TRACEABILITYDATA_FIELDS.GTIN); //GTIN
                    findTheseVals[2] = table.m_clientTable.GetNumericValue(childRow, (int)TRACEABILITYDATA_FIELDS.SCHEMENO); //Scheme
                    findTheseVals[3] = table.m_clientTable.GetNumericValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO); //key no

                    DataRow foundRow = dt.Rows.Find(findTheseVals);
                    if (foundRow == null)
                    {
                        dt.Rows.Add(childRow);
                        //Dont delete the child rows that are there in the database, But not sent by scale.
                    }
                    // Set for every non-null row, whether it was added or already present.
                    bUpdateChildren = true;
                }
            }

            return SlpErrCode.OK;
        }

        /// <summary>
        /// Receive path by record number for IPEMZ on EU comms or the Finland version. Any other
        /// model leaves err at OperationNotSupported. The existing child rows are passed in as
        /// slots to be filled, then written back through the remove-and-re-add UpdateChildRows
        /// overload.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, long nRecNo, ref bool bUpdateChildren)
        {
            SlpErrCode err = SlpErrCode.OperationNotSupported;
            bool bIsEnd;
            ArrayList aChildRows = null;

            if (ar.Model == SlpScaleModel.IPEMZ)
            {
                if (SlpUtils.IsEUComms(ar) || ar.m_nCountryVersion == SlpCountryVersion.Finland)
                {
                    aChildRows = GetKeyRows(ar, nRecNo, ar.m_Scale.m_nSendKeyNo, out bIsEnd);
                    err = SerializeScaleDataEMZ(ar, row, aChildRows);
                }
            }

            // If GetKeyRows returned null, only the master row was read and the child table is
            // left untouched.
            if (err == SlpErrCode.OK && aChildRows != null)
                err = UpdateChildRows(ar, nRecNo, aChildRows, ref bUpdateChildren);

            return err;
        }

        /// <summary>
        /// Receive path by key values, for UNI7 only. SerializeScaleDataUni7 reads all 24 child
        /// slots and creates detached rows for missing key numbers. Those new rows are then added
        /// by the merging UpdateChildRows overload.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecord(SlpCommsSerialize ar, DataRow row, ArrayList aKeyValues, ref bool bUpdateChildren, bool bIsNew)
        {
            SlpErrCode err = SlpErrCode.OperationNotSupported;
            ArrayList aChildRows = null;

            if (ar.Model == SlpScaleModel.UNI7)
            {
                err = SerializeScaleDataUni7(ar, row, bIsNew, out aChildRows);
            }

            if (err == SlpErrCode.OK)
                err = UpdateChildRows(ar, aChildRows, ref bUpdateChildren);

            return err;
        }

        /// <summary>
        /// Applies one Net4 record, given as parallel lists of field ids and values. A first pass
        /// extracts the master key (lot, GTIN, scheme) and the child key number. The master row and
        /// child row are then located or created. A second pass writes every other field into them.
        /// With bCompare set, existing rows are copied to detached rows and nothing is added to the
        /// tables, so the received values can be compared without changing stored data.
        /// </summary>
        public override SlpErrCode ProcessReceivedRecordNet4(SlpCommsSerialize ar, DataTable dt, ArrayList aFieldIdList, ArrayList aValueList,
                                                             out DataRow row, out long nRecNo, ref bool bUpdateChildren, ref bool bIsNew,
                                                             bool bCompare)
        {
            SlpErrCode err = SlpErrCode.OK;
            nRecNo = 0;
            row = null;
            bool bIsNewChild = false;
            bool bFromMaster = false;
            string sLotNo = "";
            string sGtin = ""; 
            int nSchemeNo = 0;
            
            int nKeyNo = 1;

            try
            {
                // First pass: only the key fields are read here, and all other ids are ignored
                // until the second pass.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    int nFieldId = GetFieldsIdNet4(aFieldIdList[i].ToString(), ref bFromMaster);
                    if (nFieldId == -1)
                        continue;
                    if (nFieldId == (int)TRACEABILITY_FIELDS.LOTNO && bFromMaster)
                    {
                        sLotNo = aValueList[i].ToString();
                        // Removes backslash-quote pairs first, then any remaining bare quotes.
                        // Example: \"123\" becomes 123, which the next step pads to 27 zeros
                        // followed by 123, giving 30 characters.
                        sLotNo = sLotNo.Replace(@"\""", "");
                        sLotNo = sLotNo.Replace(@"""", "");

                        sLotNo = sLotNo.PadLeft(nMaxStringKeyLength, '0');
                    }
                    else if (nFieldId == (int)TRACEABILITY_FIELDS.GTIN && bFromMaster)
                    {
                        sGtin = aValueList[i].ToString();
                        sGtin = sGtin.Replace(@"\""", "");
                        sGtin = sGtin.Replace(@"""", "");
                    }
                    else if (nFieldId == (int)TRACEABILITY_FIELDS.SCHEMENO && bFromMaster)
                    {
                        nSchemeNo = Convert.ToInt32(aValueList[i]);
                    }
                    
                    // A missing key-number field leaves nKeyNo at 1, and a received 0 is also
                    // mapped to 1, so a key number of 0 is never stored.
                    if (nFieldId == (int)TRACEABILITYDATA_FIELDS.KEYNO && !bFromMaster)
                    {
                        nKeyNo = Convert.ToInt32(aValueList[i].ToString());
                        if (nKeyNo == 0)
                            nKeyNo = 1;
                    }
                }

                //Search for the master row / root row
                //----------------------------------------
                SlpDbServerTable childTable = (SlpDbServerTable)m_serverTable.m_aChildTables[0];
                DataTable childTable1 = childTable.GetDataTable();
                DataRow childRow;

                // The master lookup matches lot (column 0) and scheme (column 2) only, and takes
                // the first match ordered by GTIN.
                var foundRecord = from x in dt.AsEnumerable()
                                  where (x[0].ToString() == sLotNo && Convert.ToInt32(x[2]) == nSchemeNo)
                                  orderby x[1]
                                  select x;
               
                if (foundRecord.Count() > 0)
                {
                    row = foundRecord.ToList()[0]; //move cursor onto the existing record
                    // For an existing master, the stored GTIN replaces the received one. A new
                    // master always gets GTIN "0", so received GTIN values never become part of
                    // the key.
                    sGtin = this.GetStringValue(row, (int)TRACEABILITY_FIELDS.GTIN);
                }
                else
                {
                    sGtin = "0";
                }

                //If no record found then this is new record, so add default values to it.
                //------------------------------------------------------------------------
                if (row == null)
                {
                    // New master: the row and its first child row are created detached, with keys
                    // set. They are added to the tables at the end only when not comparing. The
                    // master's scheme number is filled in by the second pass.
                    row = dt.NewRow();
                    SetDefaults(row, "");
                    SetValue(row, (int)TRACEABILITY_FIELDS.LOTNO, sLotNo);
                    SetValue(row, (int)TRACEABILITY_FIELDS.GTIN, sGtin);

                    childRow = childTable1.NewRow();
                    childTable.m_clientTable.SetDefaults(childRow, "");
                    childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.LOTNO, sLotNo);
                    childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.GTIN, sGtin);
                    childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.SCHEMENO, nSchemeNo);
                    childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO, nKeyNo);
                    bIsNew = true;
                }
                else
                {
                    if (bCompare)
                    {//make a copy of master record
                        // The compare copy is detached, so second-pass edits go to the copy and
                        // leave the stored master unchanged.
                        DataRow newRow = dt.NewRow();
                        SlpDbServerTable.CopyRowData(newRow, row);
                        row = newRow;
                    }

                    // The child is found by the full four-part primary key, using the resolved
                    // GTIN. That requires the child table's primary key to be lot, GTIN, scheme
                    // and key number, in this order.
                    object[] findTheseVals = new object[] { sLotNo, sGtin, nSchemeNo, nKeyNo };
                    childRow = childTable1.Rows.Find(findTheseVals);//check if the key is already there.
                    if (childRow == null)
                    {//if this key is not there then...
                        childRow = childTable1.NewRow();//... create new answer for next key.
                        childTable.m_clientTable.SetDefaults(childRow, "");
                        childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.LOTNO, sLotNo);
                        childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.GTIN, sGtin);
                        childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.SCHEMENO, nSchemeNo);
                        childTable.m_clientTable.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO, nKeyNo);
                        bIsNewChild = true;
                    }
                    else if (bCompare)
                    {//make a copy of the child record
                        // In compare mode an existing child row is also copied, so that its stored
                        // values stay unchanged.
                        DataRow newChildRow = childTable1.NewRow();
                        SlpDbServerTable.CopyRowData(newChildRow, childRow);
                        childRow = newChildRow;
                    }
                }

                // Second pass: writes field values into row and childRow. Because the key ids
                // resolve as master ids, child lot, GTIN and scheme are never overwritten here and
                // keep the values set above.
                for (int i = 0; i < aFieldIdList.Count; i++)
                {
                    bFromMaster = false;
                    int nFieldId = GetFieldsIdNet4(aFieldIdList[i].ToString(), ref bFromMaster);
                    if (nFieldId == -1)
                        continue;
                    
                    if (nFieldId != (int)TRACEABILITY_FIELDS.LOTNO &&
                        bFromMaster)
                    {
                        string sValue = aValueList[i].ToString();
                        sValue = sValue.Replace(@"\""", "");
                        sValue = sValue.Replace(@"""", "");

                        switch (nFieldId)
                        {
                            case (int)TRACEABILITY_FIELDS.LOTNO:
                                SetValue(row, nFieldId, sLotNo);
                                break;
                            case (int)TRACEABILITY_FIELDS.GTIN:
                                SetValue(row, nFieldId, sGtin);
                                break;
                            // Dates must be exactly eight yyyyMMdd digits. Any other text, such as
                            // "0", stores DBNull.
                            case (int)TRACEABILITY_FIELDS.DATACREATEDATE:
                            case (int)TRACEABILITY_FIELDS.DATALIMITDATE:
                            case (int)TRACEABILITY_FIELDS.LASTUSEDDATE:
                            case (int)TRACEABILITY_FIELDS.ERRORRESETDATE:
                                DateTime dtValue;
                                if (DateTime.TryParseExact(sValue, "yyyyMMdd", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dtValue))
                                    SetValue(row, nFieldId, dtValue);
                                else
                                    SetValue(row, nFieldId, System.DBNull.Value); //invalid date passed so set db to zero
                                break;
                            // The time must be exactly six HHmmss digits, with no padding. A value
                            // like "930" fails and stores DBNull.
                            case (int)TRACEABILITY_FIELDS.LASTUSEDTIME:
                                if (DateTime.TryParseExact(sValue, "HHmmss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dtValue))
                                    SetValue(row, nFieldId, dtValue);
                                else
                                    SetValue(row, nFieldId, System.DBNull.Value); //invalid date passed so set db to zero
                                break;
                            // Other master fields are passed to SetValue as the unquoted string.
                            default:
                                SetValue(row, nFieldId, sValue);
                                break;
                        }
                    }

                    if (nFieldId != (int)TRACEABILITYDATA_FIELDS.LOTNO &&
                        !bFromMaster)
                    {
                        string sValue = aValueList[i].ToString();
                        sValue = sValue.Replace(@"\""", "");
                        sValue = sValue.Replace(@"""", "");
                        // Mirrors the first pass, so a key number of 0 is written to the child row
                        // as 1.
                        if ((nFieldId == (int)TRACEABILITYDATA_FIELDS.KEYNO) && (sValue=="0"))
                            sValue = "1";
                        childTable.m_clientTable.SetValue(childRow, nFieldId, sValue);

                    }
                }
                // Joins the values at positions 2 to 5 with commas. A record with fewer than six
                // values throws here and is reported as ScaleReceiveDataInvalid.
                m_sNet4RequestDesc = aValueList[2].ToString() + "," + aValueList[3].ToString() + "," + aValueList[4].ToString() + "," + aValueList[5].ToString();
                // A new master brings a new child row, and both are added together. In compare
                // mode nothing is added to either table.
                if (bIsNew && !bCompare)
                {
                    dt.Rows.Add(row);
                    childTable1.Rows.Add(childRow);//update child only if its not compare.
                }

                // For an existing master, only a newly created child row needs adding, because a
                // found child row was edited in place.
                if (bIsNewChild && !bCompare) childTable1.Rows.Add(childRow);
                bUpdateChildren = true;
            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                err = SlpErrCode.ScaleReceiveDataInvalid;
            }

            return err;
        }


        /// <summary>
        /// Resolves a Net4 field id to a column index. The master list is searched first and sets
        /// bMaster true; the child list is searched second and sets it false. Example: "4124" gives
        /// 0 as a master field, and "4127" gives 3 as a child field. An unknown id returns -1 and
        /// leaves bMaster unchanged.
        /// </summary>
        private int GetFieldsIdNet4(string sFieldId, ref bool bMaster)
        {
            int fieldIndex = -1;
            for (int i = 0; i < TRACEABILITY_FIELDSLIST.Length; i++)
            {
                if (sFieldId == TRACEABILITY_FIELDSLIST[i])
                {
                    fieldIndex = i;
                    bMaster = true;
                    break;
                }
            }

            if (fieldIndex > -1)
                return fieldIndex;

             for (int i = 0; i < TRACEABILITYDATA_FIELDSLIST.Length; i++)
             {
                 if (sFieldId == TRACEABILITYDATA_FIELDSLIST[i])
                 {
                     fieldIndex = i;
                     bMaster = false;
                     break;
                 }
             }

             return fieldIndex;
            
        }


        /// <summary>
        /// Writes the Net4 field id header line. Its 51 ids correspond one-to-one, in the same
        /// order, to the 51 values that SerializeScaleDataNet4 writes per record. Master ids not
        /// listed here, such as "4134", "4136" and "4137", are also absent from the record body, so
        /// the header and body must change together.
        /// </summary>
        public override bool GetSendFieldsIdNet4(SlpCommsSerialize ar, SlpScaleCmd cmd)
        {
            SerializeFieldId(ar, "4122", false);
            SerializeFieldId(ar, "4123", false);
            SerializeFieldId(ar, "4124", true);
            SerializeFieldId(ar, "4125", true);
            SerializeFieldId(ar, "4126", true);
            SerializeFieldId(ar, "4127", true);
            SerializeFieldId(ar, "4128", true);
            SerializeFieldId(ar, "4129", true);
            SerializeFieldId(ar, "4130", true);
            SerializeFieldId(ar, "4131", true);
            SerializeFieldId(ar, "4132", true);
            SerializeFieldId(ar, "4133", true);

            SerializeFieldId(ar, "4135", true);
            SerializeFieldId(ar, "4138", true);
            SerializeFieldId(ar, "4139", true);
            SerializeFieldId(ar, "4140", true);
            SerializeFieldId(ar, "4141", true);
            SerializeFieldId(ar, "4142", true);

            SerializeFieldId(ar, "4143", true);
            SerializeFieldId(ar, "4144", true);
            SerializeFieldId(ar, "4145", true);
            SerializeFieldId(ar, "4146", true);
            SerializeFieldId(ar, "4147", true);
            SerializeFieldId(ar, "4148", true);
            SerializeFieldId(ar, "4149", true);
            SerializeFieldId(ar, "4150", true);
            SerializeFieldId(ar, "4151", true);
            SerializeFieldId(ar, "4152", true);
            SerializeFieldId(ar, "4153", true);
            SerializeFieldId(ar, "4154", true);
            SerializeFieldId(ar, "4155", true);
            SerializeFieldId(ar, "4156", true);
            SerializeFieldId(ar, "4157", true);
            SerializeFieldId(ar, "4158", true);
            SerializeFieldId(ar, "4159", true);
            SerializeFieldId(ar, "4160", true);
            SerializeFieldId(ar, "4161", true);
            SerializeFieldId(ar, "4162", true);
            SerializeFieldId(ar, "4163", true);
            SerializeFieldId(ar, "4164", true);
            SerializeFieldId(ar, "4165", true);
            SerializeFieldId(ar, "4166", true);
            SerializeFieldId(ar, "4167", true);
            SerializeFieldId(ar, "4168", true);
            SerializeFieldId(ar, "4169", true);
            SerializeFieldId(ar, "4170", true);
            SerializeFieldId(ar, "4171", true);
            SerializeFieldId(ar, "4172", true);
            SerializeFieldId(ar, "4173", true);
            SerializeFieldId(ar, "4174", true);
            SerializeFieldId(ar, "4175", true);

            // The carriage return and line feed bytes end the header line, as they end every Net4
            // line in this class.
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);

            return true;
        }


        /// <summary>
        /// Fixed wrapper that passes 0 as the last argument of SerializeFieldsId for every header
        /// id.
        /// </summary>
        void SerializeFieldId(SlpCommsSerialize ar, string sVal, bool bIncFlag)
        {
            this.SerializeFieldsId(ar, sVal, bIncFlag, 0);
        }

        /// <summary>
        /// Writes one Net4 record line per child row of the master, with the children found by the
        /// key (lot, GTIN, scheme). If the master has no children, a single default child with key
        /// number 1 is written instead. That default row is never added to the table. Models
        /// outside the Net4 family return false with nMsgNo 0.
        /// </summary>
        public override bool GetScaleSendDataNet4(SlpCommsSerialize ar, DataRow row, int nScaleId, out int nMsgNo)
        {            
            ArrayList aKeyValues = new ArrayList();

            aKeyValues.Add(GetStringValue(row, (int)TRACEABILITY_FIELDS.LOTNO));
            aKeyValues.Add(GetStringValue(row, (int)TRACEABILITY_FIELDS.GTIN));
            aKeyValues.Add(GetNumericValue(row, (int)TRACEABILITY_FIELDS.SCHEMENO));
            SlpDbServerTable childtable = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
            DataTable childtable1 = childtable.GetDataTable();
            DataRow[] childRows = childtable.FindRows(childtable1, aKeyValues.ToArray());
            SlpScaleModel nModel = ar.Model;
            if (nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.UNI9 || nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
            {
                nMsgNo = 87; //Replace set data

                if (childRows == null || childRows.Length == 0)
                { //if no child row the create one with default values.
                    DataRow defChildRow = childtable1.NewRow();
                    m_tabletraceabilitydata.SetDefaults(defChildRow, "");
                    m_tabletraceabilitydata.SetValue(defChildRow, (int)TRACEABILITYDATA_FIELDS.LOTNO, aKeyValues[0]);
                    m_tabletraceabilitydata.SetValue(defChildRow, (int)TRACEABILITYDATA_FIELDS.GTIN, aKeyValues[1]); 
                    m_tabletraceabilitydata.SetValue(defChildRow, (int)TRACEABILITYDATA_FIELDS.SCHEMENO, aKeyValues[2]);
                    m_tabletraceabilitydata.SetValue(defChildRow, (int)TRACEABILITYDATA_FIELDS.KEYNO, 1);

                    // The return code of SerializeScaleDataNet4 is not checked, so this method
                    // returns true even if a line failed to serialize.
                    SerializeScaleDataNet4(ar, row, defChildRow, nScaleId);

                }
                else
                {
                    foreach (DataRow childRow in childRows)
                    {
                        SerializeScaleDataNet4(ar, row, childRow, nScaleId);
                    }
                }
            }
            else
            {
                nMsgNo = 0;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Writes one Net4 record line combining master fields and one child row, in the order
        /// given by the GetSendFieldsIdNet4 header. Exceptions are logged and mapped to an error
        /// code, and in that case the line may be only partly written.
        /// </summary>
        public SlpErrCode SerializeScaleDataNet4(SlpCommsSerialize ar, DataRow row, DataRow childRow, int nScaleId)
        {
            SlpErrCode err = SlpErrCode.OK;

            try
            {
                // Product keys and string values 1 to 8 are written 32 wide by default and 256
                // wide for WMAI and WMMICRO. String values 9 and 10 always use 32.
                int nFieldLength = nMaxStringKeyLength + 2;
                if (ar.Model == SlpScaleModel.WMAI || ar.Model == SlpScaleModel.WMMICRO)
                {
                    nFieldLength = 256;
                }

                // The first two header ids get fixed values: 1 here, and the department number for
                // this scale.
                int nPlu = 1;
                SerializeEmzValueDirect(ar, nPlu);

                int nDepartment =  GetNet4DeptNo(nScaleId);
                SerializeEmzValueDirect(ar, nDepartment);

                this.SerializeEmzStringValue(ar, row, (int)TRACEABILITY_FIELDS.LOTNO, nMaxStringKeyLength);
                // The GTIN is always sent as nMaxGtinLength zeros, whatever the row holds.
                SerializeEmzStringValueDirect(ar, new string('0', nMaxGtinLength), nMaxGtinLength);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.SCHEMENO);
                //Using child table Key Number as unit number
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.CARCASSWEIGHT);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.LOSS);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALPACK);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALWEIGHT);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALPRICE);


                // Dates are sent as yyyyMMdd parsed to an int, and DateTime.MinValue is sent as 0.
                // Eight digits fit easily within int. DATALIMITDATE, LASTUSEDTIME and
                // ERRORRESETDATE are not sent on this path.
                DateTime dtDate = GetDateValue(row, (int)TRACEABILITY_FIELDS.DATACREATEDATE);
                if (dtDate == DateTime.MinValue)
                    SerializeEmzValueDirect(ar, (int)0);
                else
                    SerializeEmzValueDirect(ar, int.Parse(dtDate.ToString("yyyyMMdd")));

                dtDate = GetDateValue(row, (int)TRACEABILITY_FIELDS.LASTUSEDDATE);
                if (dtDate == DateTime.MinValue)
                    SerializeEmzValueDirect(ar, (int)0);
                else
                    SerializeEmzValueDirect(ar, int.Parse(dtDate.ToString("yyyyMMdd")));

                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.INCOMPLETEFLAG);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.CONDITIONALEXISTENCE);

                this.SerializeEmzStringValue(ar, row, (int)TRACEABILITY_FIELDS.TRACETEXT, nMaxTraceTextLength);

                this.SerializeEmzStringValue(ar, row, (int)TRACEABILITY_FIELDS.BARCODETEXT, 51);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.BARCODELENGTH);

                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.RESULTNO);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.CHECKDIGITFLAG);

                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PLUNAME, 32);

                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.WEIGHT);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PACK);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRICE);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.TOTALPRICE);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRINTXCOORD);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRINTYCOORD);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.BARCODETYPE);

                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.GTIN_NO);

                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY1_NO);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY2_NO);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL1);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL2);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL3);

                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY1, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY2, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL1, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL2, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL3, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL4, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL5, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL6, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL7, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL8, nFieldLength);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL9, 32);
                m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL10, 32);

                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.DBFLAG);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.ADJUSTIDTIME);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.USED_DATA);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.USED_DATE);
                m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTION_DATE);

                // Each record is terminated as its own line, so repeated calls from
                // GetScaleSendDataNet4 produce one line per child.
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);

            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    err = SlpErrCode.InternalSoftError;
            }

            return err;
        }



        /// <summary>
        /// Reads or writes one UNI7 master record followed by all 24 child slots. In read mode the
        /// master row must already hold the key fields used for the child lookup. Missing slots are
        /// filled with new detached child rows with defaults, and those rows are returned in
        /// aChildRows so the caller can add them to the table.
        /// </summary>
        public SlpErrCode SerializeScaleDataUni7(SlpCommsSerialize ar, DataRow row, bool bIsNew, out ArrayList aChildRows)
        {
            SlpErrCode err = SlpErrCode.OK;
            aChildRows = new ArrayList();

            try
            {
                // Update child keys if any.
                SlpDbServerTable childTable = (SlpDbServerTable)ar.m_Table.m_aChildTables[0];
                DataTable dt = childTable.GetDataTable();

                // The lot is an ASCII field 30 wide, padded with '0'. It is followed by a
                // one-character separator that is skipped when reading and written as a comma when
                // writing.
                this.SerializeAsciiStringValue(ar, row, (int)TRACEABILITY_FIELDS.LOTNO, nMaxStringKeyLength, false, '0');
                if (ar.IsReading)
                    ar.m_nOffset++;
                else
                    ar.WriteValue(",");

                string sLotNo = GetStringValue(row, (int)TRACEABILITY_FIELDS.LOTNO);
                
                // GTIN
                if (ar.IsReading)
                    this.SkipEmzValue(ar, (int)TRACEABILITY_FIELDS.GTIN);
                else
                {
                    SerializeAsciiStringValueDirect(ar, "0", nMaxGtinLength, false, '0');
                    
                    if (ar.IsReading)
                        ar.m_nOffset++;
                    else
                        ar.WriteValue(",");
                }

                // The child lookup and the child key fields use the row's GTIN, not anything taken
                // from the stream.
                string sGtin = GetStringValue(row, (int)TRACEABILITY_FIELDS.GTIN);

                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.SCHEMENO);
                int nSchemeNo = GetNumericValue(row, (int)TRACEABILITY_FIELDS.SCHEMENO);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.CARCASSWEIGHT);                
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.LOSS);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALPACK);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALWEIGHT);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.TOTALPRICE);

                this.SerializeDateTime(ar, row, TRACEABILITY_FIELDS.DATACREATEDATE, "yyyyMMdd");                
                // When writing, the limit date, last-used time and error-reset date are each
                // replaced by SkipValue(1). When reading, they are all parsed. Both directions
                // must stay in step with the scale's field order.
                if (ar.IsReading)
                    this.SerializeDateTime(ar, row, TRACEABILITY_FIELDS.DATALIMITDATE, "yyyyMMdd");
                else
                    ar.SkipValue(1);

                this.SerializeDateTime(ar, row, TRACEABILITY_FIELDS.LASTUSEDDATE, "yyyyMMdd");

                if (ar.IsReading)
                    this.SerializeDateTime(ar, row, TRACEABILITY_FIELDS.LASTUSEDTIME, "HHmm");
                else
                    ar.SkipValue(1);

                if (ar.IsReading)
                    this.SerializeDateTime(ar, row, TRACEABILITY_FIELDS.ERRORRESETDATE, "yyyyMMdd");
                else
                    ar.SkipValue(1);

                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.INCOMPLETEFLAG);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.CONDITIONALEXISTENCE);

                // Selects this master's children by lot, GTIN and scheme (columns 0 to 2), ordered
                // by column 3.
                var foundChildRecords =(from x in dt.AsEnumerable()
                                      where (x[0].ToString() == sLotNo &&
                                            x[1].ToString() == sGtin && 
                                            Convert.ToInt32(x[2]) == nSchemeNo)
                                      orderby x[3]
                                      select x).ToList();

                for (int i = 0; i < nNumKeys; i++)
                    aChildRows.Add(null);

                foreach (DataRow childRow in foundChildRecords)
                {
                    int nKeyNo = childTable.m_clientTable.GetNumericValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO);

                    // A child KEYNO outside 1 to 24 makes the indexer throw, and the whole record
                    // then fails with an error code.
                    aChildRows[nKeyNo - 1] = childRow;
                }

                // Every one of the 24 slots is serialized, so the stream always carries 24 child
                // blocks. The key fields of each slot are reset from the master and the slot
                // position before transfer.
                for (int i = 0; i < aChildRows.Count; i++)
                {
                    DataRow childRow = null;
                    if ((DataRow)aChildRows[i] != null)
                    {
                        childRow = (DataRow)aChildRows[i];
                    }
                    else
                    {
                        childRow = dt.NewRow();
                        m_tabletraceabilitydata.SetDefaults(childRow, "");
                        aChildRows[i] = childRow;

                    }
                    m_tabletraceabilitydata.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.LOTNO, sLotNo);
                    m_tabletraceabilitydata.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.GTIN, sGtin);
                    m_tabletraceabilitydata.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.SCHEMENO, nSchemeNo);
                    m_tabletraceabilitydata.SetValue(childRow, (int)TRACEABILITYDATA_FIELDS.KEYNO, (i + 1));
                    
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.RESULTNO);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.CHECKDIGITFLAG);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PLUNAME, 32);

                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.WEIGHT);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PACK);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRICE);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.TOTALPRICE);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRINTXCOORD);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRINTYCOORD);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.BARCODETYPE);

                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.GTIN_NO);

                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY1_NO);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY2_NO);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL1);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL2);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.NUMVAL3);
                    
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY1, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTKEY2, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL1, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL2, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL3, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL4, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL5, 64);
                    
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL6, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL7, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL8, 64);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL9, 32);
                    m_tabletraceabilitydata.SerializeEmzStringValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.STRINGVAL10, 32);

                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.DBFLAG);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.ADJUSTIDTIME);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.USED_DATA);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.USED_DATE);
                    m_tabletraceabilitydata.SerializeEmzValue(ar, childRow, (int)TRACEABILITYDATA_FIELDS.PRODUCTION_DATE);
                }

                // Trace text newlines travel as the four literal characters backslash, x, 0, a.
                // Reading turns them into <BR/>. Writing turns <br/> or <BR/> into them. Example:
                // A<br/>B is sent as A\x0aB.
                string sTraceText = this.GetStringValue(row, (int)TRACEABILITY_FIELDS.TRACETEXT);
                if (ar.IsReading)
                {
                    this.SerializeEmzStringValue(ar, row, (int)TRACEABILITY_FIELDS.TRACETEXT, nMaxTraceTextLength);
                    sTraceText = this.GetStringValue(row, (int)TRACEABILITY_FIELDS.TRACETEXT);
                    sTraceText = sTraceText.Replace("\\x0a", "<BR/>");
                    SetValue(row, (int)TRACEABILITY_FIELDS.TRACETEXT, sTraceText);
                }
                else
                {
                    sTraceText = sTraceText.Replace("<br/>", "\\x0a");
                    sTraceText = sTraceText.Replace("<BR/>", "\\x0a");
                    SerializeEmzStringValueDirect(ar, sTraceText, nMaxTraceTextLength);
                }

                this.SerializeEmzStringValue(ar, row, (int)TRACEABILITY_FIELDS.BARCODETEXT, 51);
                this.SerializeEmzValue(ar, row, (int)TRACEABILITY_FIELDS.BARCODELENGTH);

            }
            catch (Exception e)
            {
                theApp.m_EventLog.LogException(e);
                if (ar.IsReading)
                    err = SlpErrCode.ScaleReceiveDataInvalid;
                else
                    err = SlpErrCode.InternalSoftError;
            }

            return err;
        }


        /// <summary>
        /// Transfers a date or time column as a number in the given format, with DateTime.MinValue
        /// sent as 0. When writing, the formatted value is parsed as an int, which drops leading
        /// zeros: 09:30 with "HHmm" becomes 930. When reading, the text is left-padded to the
        /// format length first, so 930 becomes 0930 and parses back to 09:30. Unparsable input
        /// stores DBNull.
        /// </summary>
        void SerializeDateTime(SlpCommsSerialize ar, DataRow row, TRACEABILITY_FIELDS nField, string sFormat)
        {
            string sDtVal = "0";
            DateTime dtDate;

            if (ar.IsReading)
            {
                ar.ReadNumStringValue(ref sDtVal);
                sDtVal = sDtVal.PadLeft(sFormat.Length, '0');
                if (DateTime.TryParseExact(sDtVal, sFormat, DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out dtDate))
                    SetValue(row, (int)nField, dtDate);
                else
                    SetValue(row, (int)nField, System.DBNull.Value); //invalid date passed so set db to zero
            }
            else
            {
                dtDate = GetDateValue(row, (int)nField);
                if (dtDate == DateTime.MinValue)
                    SerializeEmzValueDirect(ar, (int)0);
                else
                    SerializeEmzValueDirect(ar, int.Parse(dtDate.ToString(sFormat)));
            }
        }

        /// <summary>
        /// Delete by record number for IPEMZ and UNI7 only: writes the number as a single value and
        /// reports message 87. Other models return false.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, int nSendRecNo, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.UNI7:
                    nMsgNo = 87;
                    this.SerializeEmzValueDirect(ar, nSendRecNo);    // Lot no number
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Delete by lot code for IPEMZ and UNI7. The lot is written up to the key width, followed
        /// by zero GTIN and scheme values.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, string sSendCode, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.UNI7:
                    nMsgNo = 87;
                    this.SerializeEmzStringValueDirect(ar, sSendCode, nMaxStringKeyLength);    // LotNo
                    ar.WriteValue("0,");   // GTIN
                    ar.WriteValue("0,"); // Scheme number                    
                    break;

                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Every model returns false from this overload, so deleting by key values is not supported
        /// on these paths.
        /// </summary>
        public override bool GetScaleDeleteData(SlpCommsSerialize ar, ArrayList aKeyValues, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                    break;

                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Net4 delete by lot code, for the same models that GetScaleSendDataNet4 supports.
        /// </summary>
        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, string sSendCode, bool bFirst, out int nMsgNo)
        {
            SlpScaleModel nModel = ar.Model;
            if (nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.UNI9 || nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
            {
                nMsgNo = 87; //Replace set data
                SerializeNetDeleteData(ar, sSendCode, bFirst);
            }
            else
            {
                nMsgNo = 0;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Writes one Net4 delete line. When bFirst is true, the six-id header line comes first, so
        /// a batch of deletes shares a single header. Each line holds 9, the department, the quoted
        /// code exactly as given, and zeros for GTIN, scheme and key number.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, string sSendCode, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":4122,:4123,:4124,:4125,:4126,:4127");
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }

            int nPlu = 9;
            int nDepartment = GetNet4DeptNo(ar.m_Scale.m_nId);

            ar.WriteValue((nPlu.ToString()) + ",");
            ar.WriteValue((nDepartment.ToString()) + ",");
            
            ar.WriteValue(@"""" + sSendCode + @"""" + ",");
            ar.WriteValue("0,");  // GTIN
            ar.WriteValue("0,");    // scheme
            ar.WriteValue("0");    // Key number 
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, ArrayList aSendKeyValues, bool bFirst, out int nMsgNo)
        {
            SlpScaleModel nModel = ar.Model;
            if (nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.UNI9 || nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
            {
                nMsgNo = 87; //Replace set data
                SerializeNetDeleteData(ar, aSendKeyValues, bFirst);
            }
            else
            {
                nMsgNo = 0;
                return false;
            }

            return true;
        }


        /// <summary>
        /// Net4 delete by key values. If the first key is "0", one line with key number 0 is
        /// written. Otherwise 24 lines are written, one per key number 1 to 24, unless a fourth key
        /// value supplies the number. Example: keys ["123", g, 5] give 24 lines with the lot quoted
        /// and padded to 30 characters, a quoted 14-zero GTIN, scheme 5, and key numbers 1 to 24.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, ArrayList aSendKeyValues, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":4122,:4123,:4124,:4125,:4126,:4127");
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }

            int nCount = 1;
            if (aSendKeyValues[0].ToString() != "0")
                nCount = nNumKeys;

            for (int i = 0; i < nCount; i++)
            {

                int nPlu = 9;
                int nDepartment = GetNet4DeptNo(ar.m_Scale.m_nId);

                ar.WriteValue((nPlu.ToString()) + ",");
                ar.WriteValue((nDepartment.ToString()) + ",");

                // Unlike the string-code overload, the lot is left-padded with '0' to
                // nMaxStringKeyLength before quoting.
                ar.WriteValue(@"""" + aSendKeyValues[0].ToString().PadLeft(nMaxStringKeyLength, '0') + @"""" + ",");

                // A GTIN placeholder is written whenever a second key exists. Its actual value is
                // never used.
                if (aSendKeyValues.Count > 1)
                    ar.WriteValue(@"""" + new string('0', nMaxGtinLength) + @"""" + ",");
                else
                    ar.WriteValue("0,");

                if (aSendKeyValues.Count > 2)
                    ar.WriteValue((Convert.ToInt32(aSendKeyValues[2])).ToString() + ",");
                else
                    ar.WriteValue("0,");
                if (aSendKeyValues.Count > 3)
                    ar.WriteValue((Convert.ToInt32(aSendKeyValues[3])).ToString() + ",");
                else if (nCount == 1)
                    ar.WriteValue("0");
                else
                    ar.WriteValue((i + 1).ToString());
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }
        }

        public override bool GetScaleDeleteDataNet4(SlpCommsSerialize ar, int nSendRecNo, bool bFirst, out int nMsgNo)
        {
            SlpScaleModel nModel = ar.Model;
            if (nModel == SlpScaleModel.UNI8 ||
                nModel == SlpScaleModel.UNI9 || nModel == SlpScaleModel.UNI10 ||
                nModel == SlpScaleModel.WMAI || nModel == SlpScaleModel.WMMICRO)
            {
                nMsgNo = 87; //Replace set data
                SerializeNetDeleteData(ar, nSendRecNo, bFirst);
            }
            else
            {
                nMsgNo = 0;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Net4 delete by record number: the number is written unquoted in the lot position, and
        /// the remaining keys are zero.
        /// </summary>
        public void SerializeNetDeleteData(SlpCommsSerialize ar, int nSendRecNo, bool bFirst)
        {
            if (bFirst)
            {
                ar.WriteValue(":4122,:4123,:4124,:4125,:4126,:4127");
                ar.WriteByteValue((byte)13);
                ar.WriteByteValue((byte)10);
            }

            int nPlu = 9;
            int nDepartment = GetNet4DeptNo(ar.m_Scale.m_nId);

            ar.WriteValue((nPlu.ToString()) + ",");
            ar.WriteValue((nDepartment.ToString()) + ",");

            ar.WriteValue((nSendRecNo.ToString() + ",")); //Using unitno as sendrecno i.e. key
            ar.WriteValue("0,");    // GTIN
            ar.WriteValue("0,");    // scheme
            ar.WriteValue("0");    // Key number 
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
        }


        /// <summary>
        /// Builds a request for traceability data. IPEMZ and UNI7 use message 2087 with three zero
        /// values. The Net4 models use message 87: the six-id header line, then 0, the department,
        /// and zeros for lot, GTIN, scheme and key number.
        /// </summary>
        public override bool GetCommandRequestData(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo)
        {
            nMsgNo = 0;

            switch (ar.Model)
            {
                case SlpScaleModel.IPEMZ:
                case SlpScaleModel.UNI7:
                    nMsgNo = 2087;

                    // Barcode type, Check digit flag and connect record flag
                    ar.WriteValue("0,");
                    ar.WriteValue("0,");
                    ar.WriteValue("0,");
                    break;

                case SlpScaleModel.WMAI:
                case SlpScaleModel.UNI9:
                case SlpScaleModel.UNI8:
                case SlpScaleModel.UNI10:
                case SlpScaleModel.WMMICRO:
                    nMsgNo = 87;

                    ar.WriteValue(":4122,:4123,:4124,:4125,:4126,:4127");
                    ar.WriteByteValue((byte)13);
                    ar.WriteByteValue((byte)10);
                    ar.WriteValue("0,");
                    int nDepartment = GetNet4DeptNo(ar.m_Scale.m_nId);
                    ar.WriteValue((nDepartment.ToString()) + ",");
                    ar.WriteValue("0,0,0,0");
                    ar.WriteByteValue((byte)13);
                    ar.WriteByteValue((byte)10);
                    break;
                default:
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Follow-up Net4 request. sDesc takes the place of the four trailing values written by
        /// GetCommandRequestData. It must be four comma-separated values, the same shape as the
        /// m_sNet4RequestDesc that ProcessReceivedRecordNet4 builds from received values.
        /// </summary>
        public override bool GetNextCommandRequestNet4(SlpCommsSerialize ar, SlpScaleCmd cmd, out int nMsgNo, string sDesc)
        {
            nMsgNo = 87;
            ar.WriteValue(":4122,:4123,:4124,:4125,:4126,:4127");
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            
            ar.WriteValue("0,");
            int nDepartment = GetNet4DeptNo(ar.m_Scale.m_nId);
            ar.WriteValue((nDepartment.ToString()) + ",");
            ar.WriteValue(sDesc);
            ar.WriteByteValue((byte)13);
            ar.WriteByteValue((byte)10);
            return true;
        }


        /// <summary>
        /// Converts a row from an older stored version. Versions below 457 have quote characters
        /// stripped from the lot in column 0, and each change is logged. Versions below 459 also
        /// have the destination row appended to the child helper's m_ParentRowsForConvert list,
        /// which is created on first use.
        /// </summary>
        public override void ConvertRowVersion(DataRow dest, DataRow src, int nOldVersion, long nCount)
        {
            string msg = string.Empty;

            if (nOldVersion < 457)
            {
                // Same two-step quote removal as the Net4 receive path: backslash-quote pairs
                // first, then bare quotes.
                string sValue = src[0].ToString();
                sValue = sValue.Replace(@"\""", "");
                sValue = sValue.Replace(@"""", "");
                dest[0] = sValue;

                 msg = string.Format("Special convert: [Table]= Traceability, [Column]=LotNo, [Value]= {0} -> {1}",
                                    src[0].ToString(), dest[0].ToString());
                 theApp.m_EventLog.LogMessage(msg);
            }

            if (nOldVersion < 459)
            {
                if (m_tabletraceabilitydata.m_ParentRowsForConvert == null)
                    m_tabletraceabilitydata.m_ParentRowsForConvert = new ArrayList();

                m_tabletraceabilitydata.m_ParentRowsForConvert.Add(dest);
            }
        }
    }
}
