/*
 * Turns batches of records received from a scale into table changes, transaction or meat-cut text,
 * or non-database state on this SlpScale. Each entry point takes an SlpScaleCmd and an ArrayList
 * of byte arrays. Non-database operations go to record handlers and return without touching
 * tables. Database operations resolve the server table through GetDatabase and GetServerTable,
 * parse each record with the table's client-table methods, and call UpdateChanges once while
 * holding a lock on the SlpDb. In the methods that keep an errorPreset, a per-record failure is
 * saved so the loop keeps going, and that saved value replaces the final result; for table id 1
 * the changed rows can also be exported through SlpPricerESL.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Collections.Generic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using EslSendData = Teltavik.Slp.Utils.SlpPricerESL.EslSendData;


namespace Teltavik.Slp.ScaleDb
{
    public abstract partial class SlpScale
    {
        /// <summary>
        /// Handles one batch of Net4 records for cmd. Non-database operations lose a prefix and go
        /// to ProcessNonDbRecord. Otherwise each record is parsed by the table's client table and
        /// turned into rows: config tables, preset tables and all other tables each take their own
        /// path. UpdateChanges is then called once for the whole batch. sDesc receives the client
        /// table's m_sNet4RequestDesc as it stood after the last handled record, or stays empty.
        /// </summary>
        public SlpErrCode ProcessReceivedRecordsNet4(SlpScaleCmd cmd, ArrayList aRcvRecList, ref string sDesc)
        {
            // error carries the state of the current step and gates parsing of later records.
            // errorPreset keeps the latest per-record failure so the loop can reset error and
            // continue, and it wins over error at the end.
            SlpErrCode error = SlpErrCode.OK;
            SlpErrCode errorPreset = SlpErrCode.OK;
            long Dbpos = -1;
            // Passed by ref into every ProcessReceivedRecordNet4 call of the batch and finally to
            // UpdateChanges, so whatever the callees set carries over from record to record.
            bool bOverwite = false;
            // lstDataRows and lstOpType are parallel lists: entry i of one gives a row and the
            // other says whether it was added or updated. Only these two lists feed the ESL export
            // below.
            List<DataRow> lstDataRows = new List<DataRow>();
            List<DataOpType> lstOpType = new List<DataOpType>();
            List<EslSendData> lstEslData = new List<EslSendData>();
             
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb)
            {
                // m_nCount is set to the record count before any record is handled.
                m_nCount = aRcvRecList.Count;
                SlpErrCode er;
                foreach (var item in aRcvRecList)
                {
                    // Each record loses its first 34 bytes before ProcessNonDbRecord sees it. A
                    // record shorter than 34 bytes gives a negative array size, which throws
                    // OverflowException outside the try block below.
                    var tmp = new byte[((byte[])(item)).Length - 34];
                    for (int n = 0; n < tmp.Length; n++)
                    {
                        tmp[n] = ((byte[])(item))[n + 34];
                    }
                    er = ProcessNonDbRecord(cmd, tmp, tmp.Length);
                    // Every record is processed even after a failure; the method returns the last
                    // non-OK result, or OK.
                    if (er != SlpErrCode.OK)
                    {
                        error = er;
                    }
                }
                return error;
            }
            // Both lookups fail fast with InternalSoftError before anything is parsed or locked.
            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable table = database.GetServerTable(cmd.m_nTableId);
            if (table == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            // Both descriptions are cleared so a batch that sets nothing reports an empty string,
            // not the text left by an earlier request.
            sDesc = "";
            table.m_clientTable.m_sNet4RequestDesc = "";
            try
            {
                // The lock on the SlpDb object covers parsing, row changes and UpdateChanges, so
                // other code that locks the same SlpDb waits until the whole batch is applied.
                lock (database)
                {
                    DataTable dt = table.GetDataTable();
                    // Fields, Values and TableId live outside the loop. A successful non-config
                    // parse replaces Fields and Values through out parameters, but the config
                    // branch only appends to them, so for config tables those two lists grow by
                    // one entry per record across the batch.
                    ArrayList Fields = new ArrayList();
                    ArrayList Values = new ArrayList();
                    byte[] TableId = new byte[1];
                    foreach (byte[] item in aRcvRecList)
                    {
                        // Once error is non-OK, later records are not parsed. Only
                        // OperationNotSupported is cleared further down, so any other parse
                        // failure stops parsing for the rest of the batch.
                        if (error == SlpErrCode.OK)
                        {
                            if (cmd.m_nTableId == (int)SlpDataTableId.ScaleConfig || cmd.m_nTableId == (int)SlpDataTableId.ScaleConfigAdjust)
                            {
                                error = table.m_clientTable.GetReceiveDataNet4(item, out TableId);
                            }
                            else
                            {
                                error = table.m_clientTable.GetReceiveDataNet4(this, table, item, out Fields, out Values);
                            }
                        }
                        // A serializer over the raw record bytes is built for every record, using
                        // the country version from general settings. It is handed to the client
                        // table's processing call.
                        var cSerialize = new SlpCommsSerialize(item, item.Length, true, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                        if (error == SlpErrCode.OK)
                        {
                            if (cmd.m_nTableId == (int)SlpDataTableId.ScaleConfig || cmd.m_nTableId == (int)SlpDataTableId.ScaleConfigAdjust)
                            {
                                // For config tables the parsed TableId array is appended as a
                                // value with an empty field name, and the whole accumulated Values
                                // list is handed on.
                                Fields.Add("");
                                Values.Add(TableId);
                                DataRow dr = null;
                                bool bAdd = false;
                                // GetReceiveRow looks up the row for this TableId and reports its
                                // position and whether it is new. A failure here or in the
                                // processing call is kept in errorPreset, and the loop moves on to
                                // the next record.
                                error = table.m_clientTable.GetReceiveRow(this, table, TableId, out Dbpos, out dr, out bAdd);
                                if (error != SlpErrCode.OK)
                                {
                                    errorPreset = error;
                                    error = SlpErrCode.OK;
                                    continue;
                                }
                                error = table.m_clientTable.ProcessReceivedRecordNet4(cSerialize, dr, Dbpos, Values, ref bOverwite);
                                if (error != SlpErrCode.OK)
                                {
                                    errorPreset = error;
                                    error = SlpErrCode.OK;
                                    continue;
                                }
                                // Only rows flagged as new are added to the DataTable; existing
                                // rows are not added a second time. Config rows are never queued
                                // for the ESL export.
                                if (!bAdd)
                                {
                                    continue;
                                }
                                dt.Rows.Add(dr);
                                continue;
                            }
                        }
                        // Non-config tables need at least one field and one value row; an empty
                        // parse falls through without error.
                        if (error == SlpErrCode.OK && Fields.Count > 0 && Values.Count > 0)
                        {
                            bool bAdd = false;
                            // Both preset tables hand the whole Values list over in one call. The
                            // description is copied into sDesc only when values exist, and it is
                            // blanked first when that call failed.
                            if (cmd.m_nTableId == (int)SlpDataTableId.Net4Presets || cmd.m_nTableId == (int)SlpDataTableId.Net4PresetKeyConfig)
                            {
                                DataRow dr = null;
                                Dbpos = -1;
                                error = table.m_clientTable.ProcessReceivedRecordNet4(cSerialize, dt, Fields, Values, out dr, out Dbpos, ref bOverwite, ref bAdd, false);
                                if (Values.Count > 0)
                                {
                                    if (error != SlpErrCode.OK)
                                    {
                                        table.m_clientTable.m_sNet4RequestDesc = "";
                                    }
                                    sDesc = table.m_clientTable.m_sNet4RequestDesc;
                                }
                            }
                            else
                            {
                                // bRegFlag starts true for each record and is passed by ref
                                // through the WMAIMemoPreset rows, so whatever one row sets is
                                // seen by the next row of the same record.
                                bool bRegFlag = true;
                                for (int i = 0; i < Values.Count; i++)
                                {
                                    // Here each entry of Values is itself an ArrayList holding one
                                    // row's values. The rows are processed one at a time against
                                    // the same Fields.
                                    ArrayList alValue = (ArrayList)Values[i];
                                    DataRow dr = null;
                                    Dbpos = -1;
                                    bAdd = false;
                                    if (table.m_clientTable.m_sName == "WMAIMemoPreset")
                                    {
                                        error = table.m_clientTable.ProcessReceivedRecordNet4(cSerialize, this, dt, Fields, alValue, out dr, out Dbpos, ref bOverwite, ref bAdd, false, ref bRegFlag);
                                    }
                                    else
                                    {
                                        error = table.m_clientTable.ProcessReceivedRecordNet4(cSerialize, dt, Fields, alValue, out dr, out Dbpos, ref bOverwite, ref bAdd, false);
                                    }
                                   
                                    // A failed row is recorded in errorPreset and blanks the
                                    // request description, but the loop still goes on to the
                                    // remaining rows. Only successful rows are queued, with their
                                    // add or update type, for the ESL export.
                                    if (error != SlpErrCode.OK)
                                    {
                                        errorPreset = error;
                                        table.m_clientTable.m_sNet4RequestDesc = "";
                                    }
                                    else
                                    {
                                        lstDataRows.Add(dr);
                                        if (bAdd)
                                        {
                                            lstOpType.Add(DataOpType.Add);
                                        }
                                        else
                                        {
                                            lstOpType.Add(DataOpType.Update);
                                        }
                                    }
                                    // sDesc takes the description as it stands after the last row,
                                    // so a failure on the last row leaves it empty.
                                    if (i == Values.Count - 1)
                                    {
                                        sDesc = table.m_clientTable.m_sNet4RequestDesc;
                                    }
                                }
                            }
                            // error here is the result of the last row or of the preset call. It
                            // is moved to errorPreset and reset so the next record is still
                            // parsed.
                            if (error != SlpErrCode.OK)
                            {
                                errorPreset = error;
                                error = SlpErrCode.OK;
                            }
                            else if (cmd.m_nTableId != 150)
                            {
                                continue;
                            }
                        }
                        else if (error == SlpErrCode.OperationNotSupported)
                        {
                            error = SlpErrCode.OK;
                        }
                    }
                    // UpdateChanges runs once per batch, after every record was handled, with the
                    // overwrite flag gathered across all records.
                    if (error != SlpErrCode.OperationNotSupported)
                    {
                        if (cmd.m_nTableId == (int)SlpDataTableId.Net4Presets)
                        {
                            // After preset records arrive, the presets are assigned again to this
                            // scale using its id and keyboard id.
                            SlpApp.theApp.theScales.AssignNet4PresetToScale(SlpApp.theApp.theSetup.m_ScaleSettings, m_nId, m_nKeyboardId);
                        }
                        //売価発信部連動判断
                        if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl) && cmd.m_nTableId == 1)
                        {
                            // The ESL list is built only for table id 1, and only when both the
                            // license flag and the EnableToConnectToThePricerEsl setting are on.
                            // Columns are read by position (0, 92, 2, 63, 62, 94, 177). The direct
                            // casts need the stored values to be exactly int or byte, otherwise an
                            // InvalidCastException lands in the catch block below.
                            for (int i = 0; i < lstDataRows.Count; i++)
                            {
                                EslSendData item = new EslSendData();
                                item.OpType = lstOpType[i];
                                item.PluNo = (int)lstDataRows[i][0];
                                item.PosCode = lstDataRows[i][92].ToString();
                                item.SaleMode = (byte)lstDataRows[i][2];
                                item.FixPrice = (int)lstDataRows[i][63];
                                item.UnitPrice = (int)lstDataRows[i][62];
                                item.Description = lstDataRows[i][94].ToString();
                                item.EslDispPattern = (int)lstDataRows[i][177];
                                lstEslData.Add(item);
                            }
                        }
                        // The result of UpdateChanges replaces error. The ESL file is written only
                        // if it returned OK and at least one row was queued.
                        error = table.UpdateChanges(bOverwite, "", 0);

                        if (error == SlpErrCode.OK && lstEslData.Count > 0)
                        {
                            // The exporter is created with the id from the definition of the
                            // table's database.
                            SlpPricerESL pricerEsl = new SlpPricerESL(table.m_slpDb.m_dbDef.m_nId);
                            pricerEsl.ExportFile(lstEslData);
                        }
                    }
                    else
                    {
                        error = SlpErrCode.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into InternalSoftError; the lock is released
                // as the block unwinds.
                SlpApp.theApp.m_EventLog.LogException(ex);
                error = SlpErrCode.InternalSoftError;
            }
            // A saved per-record failure replaces the final result, whether that was OK from
            // UpdateChanges or InternalSoftError from the catch.
            if (errorPreset != SlpErrCode.OK)
            {
                error = errorPreset;
            }
            return error;
        }

        /// <summary>
        /// Parses a Net4 reply identified by a message number without changing any table. It only
        /// extracts either a next record number or a description from the parsed values. The
        /// message number selects the table and an operand count through parallel lookup arrays.
        /// </summary>
        public SlpErrCode ProcessReceivedRecordsNet4(SlpScaleCmd cmd, int nMsgNo, ArrayList aRcvRecList, ref string sDesc, ref long nNextRecNo)
        {
            SlpErrCode error = SlpErrCode.OK;
            int tableId = 0;
            int operand = 0;
            bool bIsWithLabelSerialNoTable = false;
            // The three SlpScaleBackup arrays are parallel. The first index whose m_aNet4ReqMsgNos
            // entry equals nMsgNo gives both the table id and the operand; with no match both stay
            // 0.
            for (int i = 0; i < SlpScaleBackup.m_aNet4ReqMsgNos.Length; i++)
            {
                if (SlpScaleBackup.m_aNet4ReqMsgNos[i] == nMsgNo)
                {
                    tableId = SlpScaleBackup.m_aDataTableIds[i];
                    operand = SlpScaleBackup.m_aNet4ReqCmdUniqs[i];
                    break;
                }
            }
            // Message 110 always uses table 171 with operand 1, whatever the lookup found.
            if (nMsgNo == 110)
            {
                tableId = 171;
                operand = 1;
            }
            // These five table ids are parsed with the binary parser and report a record number
            // instead of a description.
            if (tableId == 118
             || tableId == 148
             || tableId == 175
             || tableId == 174
             || tableId == 116)
            {
                bIsWithLabelSerialNoTable = true;
            }

            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable table = database.GetServerTable(tableId);
            if (table == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            sDesc = "";
            // Both outputs are reset before parsing, so a batch with no usable values returns 0
            // and an empty string.
            nNextRecNo = 0;
            try
            {
                lock (database)
                {
                    DataTable dt = table.GetDataTable();
                    ArrayList Fields = new ArrayList();
                    ArrayList Values = new ArrayList();
                    // Only the parse step is gated by error; OperationNotSupported is cleared so
                    // that the next record is still parsed.
                    foreach (var item in aRcvRecList)
                    {
                        if (error == SlpErrCode.OK)
                        {
                            if (bIsWithLabelSerialNoTable)
                            {
                                error = table.m_clientTable.GetReceiveDataNet4Bin(this, table, (byte[])item, out Fields, out Values);
                            }
                            else
                            {
                                error = table.m_clientTable.GetReceiveDataNet4(this, table, (byte[])item, out Fields, out Values);
                            }
                        }
                        if (error == SlpErrCode.OK && Fields.Count > 0 && Values.Count > 0)
                        {
                            if (bIsWithLabelSerialNoTable)
                            {
                                // The third parsed value is converted to a long. A non-numeric
                                // value throws, and the call ends as InternalSoftError.
                                nNextRecNo = System.Convert.ToInt64(Values[2].ToString());
                            }
                            else
                            {
                                // sDesc joins, with commas, the items at positions 2 through 2 +
                                // operand - 1 of the last value row. Example: operand 2 and a last
                                // row of a, b, 5, 7 produce "5,7," and the trailing comma is then
                                // removed, giving "5,7".
                                for (int i = 0; i < operand; i++)
                                {
                                    sDesc += ((ArrayList)Values[Values.Count - 1])[2 + i].ToString();
                                    sDesc += ",";
                                }
                                // The length check keeps Substring from running on an empty string
                                // when operand is 0.
                                if (sDesc.Length > 0)
                                {
                                    sDesc = sDesc.Substring(0, sDesc.Length - 1);
                                }
                            }
                        }
                        else if (error == SlpErrCode.OperationNotSupported)
                        {
                            error = SlpErrCode.OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SlpApp.theApp.m_EventLog.LogException(ex);
                error = SlpErrCode.InternalSoftError;
            }
            return error;
        }

        /// <summary>
        /// Binary variant of the database receive path. Each record is parsed with
        /// GetReceiveDataNet4Bin and processed in one call with its whole Values list, and
        /// UpdateChanges runs once at the end. nNextRecNo receives the position reported for the
        /// last processed record.
        /// </summary>
        public SlpErrCode ProcessReceivedRecordsNet4ForBin(SlpScaleCmd cmd, ArrayList aRcvRecList, ref long nNextRecNo)
        {
            SlpErrCode error = SlpErrCode.OK;
            SlpErrCode errorPreset = SlpErrCode.OK;
            long Dbpos = -1;
            bool bOverwite = false;
            nNextRecNo = 0;

            // Non-database operations are ignored here and return OK with nNextRecNo at 0.
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb)
            {
                return error;
            }

            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable table = database.GetServerTable(cmd.m_nTableId);
            if (table == null)
            {
                return SlpErrCode.InternalSoftError;
            }

            try
            {
                lock (database)
                {
                    DataTable dt = table.GetDataTable();
                    ArrayList Fields = new ArrayList();
                    ArrayList Values = new ArrayList();
                    foreach (byte[] item in aRcvRecList)
                    {
                        if (error == SlpErrCode.OK)
                        {
                            error = table.m_clientTable.GetReceiveDataNet4Bin(this, table, (byte[])item, out Fields, out Values);
                        }
                        if (error == SlpErrCode.OK && Fields.Count > 0 && Values.Count > 0)
                        {
                            // The serializer is built only for records that produced both fields
                            // and values.
                            var cSerialize = new SlpCommsSerialize(item, item.Length, true, this, table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                            bool bAdd = false;
                            DataRow dr = null;
                            Dbpos = -1;
                            bAdd = false;
                            error = table.m_clientTable.ProcessReceivedRecordNet4(cSerialize, dt, Fields, Values, out dr, out Dbpos, ref bOverwite, ref bAdd, false);
                            // nNextRecNo is overwritten by every processed record, including one
                            // whose processing failed. The value left after the loop therefore
                            // belongs to the last record that reached this call.
                            nNextRecNo = Dbpos;
                            if (error != SlpErrCode.OK)
                            {
                                errorPreset = error;
                                error = SlpErrCode.OK;
                            }
                        }
                        else if (error == SlpErrCode.OperationNotSupported)
                        {
                            error = SlpErrCode.OK;
                        }
                    }
                    // This path has no ESL export: presets are assigned again and UpdateChanges is
                    // called as in the first Net4 method.
                    if (error != SlpErrCode.OperationNotSupported)
                    {
                        if (cmd.m_nTableId == (int)SlpDataTableId.Net4Presets)
                        {
                            SlpApp.theApp.theScales.AssignNet4PresetToScale(SlpApp.theApp.theSetup.m_ScaleSettings, m_nId, m_nKeyboardId);
                        }
                        error = table.UpdateChanges(bOverwite, "", 0);
                    }
                    else
                    {
                        error = SlpErrCode.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                SlpApp.theApp.m_EventLog.LogException(ex);
                error = SlpErrCode.InternalSoftError;
            }
            if (errorPreset != SlpErrCode.OK)
            {
                error = errorPreset;
            }
            return error;
        }

        /// <summary>
        /// Transaction variant for non-database table 15. Each record is split into field IDs and
        /// value rows, and the department number is taken from the first value row.
        /// ProcessReceivedTransactionNet4 then appends to sBulider and fills the CSV lists. Any
        /// other operation or table id returns OK with nothing done.
        /// </summary>
        public SlpErrCode ProcessReceivedRecordsNet4(SlpScaleCmd cmd, ArrayList aRcvRecList, int RunCount, ref StringBuilder sBulider, ref int nDeptNo, ArrayList aReceiveLabelRecNoforCSV, 
                                                     ArrayList aReceiveDateTimeforCSV, ArrayList aLabelSerialNoList, ref string sDesc)
        {
            SlpErrCode error = SlpErrCode.OK;
            sDesc = "";
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb && cmd.m_nTableId == 15)
            {
                // m_nCount is set to the record count before parsing.
                m_nCount = aRcvRecList.Count;
                ArrayList alField = new ArrayList();
                ArrayList alValue = new ArrayList();
                foreach (var item in aRcvRecList)
                {
                    if (error == SlpErrCode.OK)
                    {
                        // GetReceiveTranDataNet4 always returns OK, so parsing stops only after
                        // ProcessReceivedTransactionNet4 reports a failure. From then on later
                        // records are skipped and that failure is returned.
                        error = GetReceiveTranDataNet4(this, (byte[])item, out alField, out alValue);
                    }
                    if (error == SlpErrCode.OK && alField.Count > 0 && alValue.Count > 0)
                    {
                        // nDeptNo comes from the second item of the first value row. int.Parse
                        // throws if that item is not numeric, and nothing in this method catches
                        // it.
                        nDeptNo = int.Parse(((ArrayList)alValue[0])[1].ToString());
                        error = ProcessReceivedTransactionNet4(cmd, m_nModel, alField, alValue, ref sBulider, 
                                                               aReceiveLabelRecNoforCSV, aReceiveDateTimeforCSV, aLabelSerialNoList);
                        // sDesc becomes the last entry of aReceiveLabelRecNoforCSV, a list the
                        // caller owns and that keeps entries across records.
                        if (aReceiveLabelRecNoforCSV.Count > 0)
                        {
                            sDesc = aReceiveLabelRecNoforCSV[aReceiveLabelRecNoforCSV.Count - 1].ToString();
                        }
                    }
                }
            }
            return error;
        }

        /// <summary>
        /// Splits a transaction record into lines at CR LF, starting at byte 34; earlier bytes are
        /// never read. The first line goes to GetFieldsIdList and every later line to GetValueList,
        /// and a line too short for GetValueList ends the scan. Because preIndex is set to the CR
        /// of the line just ended, each later line is copied starting with the previous CR LF,
        /// which GetValueList skips.
        /// </summary>
        private SlpErrCode GetReceiveTranDataNet4(SlpScale scale, byte[] aRcvData, out ArrayList aFieldIdList, out ArrayList aValueList)
        {
            SlpErrCode error = SlpErrCode.OK;
            ArrayList alFieldIdlist = new ArrayList();
            ArrayList alValuelist = new ArrayList();
            int preIndex = 34;
            int line = 1;
            for (int i = 34; i < aRcvData.Length; i++)
            {
                if (aRcvData[i] == 13 && aRcvData[i + 1] == 10)
                {
                    // The copy runs from preIndex through the LF, so its length is i - preIndex +
                    // 2. Example: preIndex 34 and a CR at 40 copy bytes 34 to 41, which is eight
                    // bytes.
                    byte[] temp = new byte[i - preIndex + 2];
                    Array.Copy(aRcvData, preIndex, temp, 0, i - preIndex + 2);
                    preIndex = i;
                    if (line == 1)
                    {
                        GetFieldsIdList(temp, ref alFieldIdlist);
                        line++;
                    }
                    else
                    {
                        if (!GetValueList(temp, ref alValuelist))
                        {
                            break;
                        }
                    }
                }
            }
            aFieldIdList = alFieldIdlist;
            aValueList = alValuelist;
            return error;
        }

        /// <summary>
        /// Collects field IDs from the header line. Each ID is the text between the most recent
        /// colon and the next comma or CR LF. Example: for a:AB,b:CD followed by CR LF, the colon
        /// at 1 sets preIndex 1, the comma at 4 yields AB, the colon at 6 sets preIndex 6 and the
        /// CR at 9 yields CD. A comma does not move preIndex.
        /// </summary>
        private void GetFieldsIdList(byte[] byteFields, ref ArrayList fieldIdlist)
        {
            int preIndex = 0;
            string strTmp = "0000";
            for (int i = 0; i < byteFields.Length; i++)
            {
                if (byteFields[i] == 58)//0x3A (':')は8bitタグコード終了
                {
                    preIndex = i;
                }
                // 0x2C (',')はフィールドIDセパレータ
                //フィールドIDをリストに入れる
                if (byteFields[i] == 44 || (byteFields[i] == 13 && byteFields.Length > i + 1 && byteFields[i + 1] == 10))
                {
                    int temp1 = preIndex + 1;
                    strTmp = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, byteFields, ref temp1, i - preIndex - 1);
                    fieldIdlist.Add(strTmp);
                }
            }
        }

        /// <summary>
        /// Parses one value line into an ArrayList of strings and adds it to valueList when CR LF
        /// is reached. It returns false only for a line shorter than three bytes, which makes the
        /// caller stop reading further lines. A line without CR LF adds nothing but still returns
        /// true.
        /// </summary>
        private bool GetValueList(byte[] databytes, ref ArrayList valueList)
        {
            if (databytes.Length < 3)
            {
                return false;
            }
            int preIndex = 0;
            string strTmp = "";
            ArrayList al = new ArrayList();
            // A copy that begins with the previous line's CR LF is read from after those two
            // bytes.
            if (databytes[0] == 13 && databytes[1] == 10)
                preIndex = 2;
            for (int i = 1; i < databytes.Length; i++)
            {
                if (databytes[i] == 44)// (',')値セパレータ 
                {
                    int temp1 = preIndex;
                    strTmp = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref temp1, i - preIndex);
                    // A value that opens with a quote but does not close yet has a comma inside
                    // it, so preIndex stays put and the next comma takes the longer span. Example:
                    // for "a,b",3 followed by CR LF, the comma at 2 sees "a and is skipped, the
                    // comma at 5 sees "a,b" and keeps it, and the CR at 7 yields 3.
                    if (strTmp != "" && strTmp.Substring(0, 1) == "\"" && strTmp.Substring(strTmp.Length - 1, 1) != "\"")
                    {
                        continue;
                    }
                    preIndex = i + 1;
                    // A backslash followed by a quote is removed first, then any remaining quotes,
                    // so "a,b" is stored as a,b.
                    strTmp = strTmp.Replace("\\\"", "");
                    strTmp = strTmp.Replace("\"", "");
                    al.Add(strTmp);
                }
                // The value before CR LF closes the row, and the finished row is added to
                // valueList here; the open-quote check is not applied to this last value.
                if (databytes[i] == 13 && databytes.Length > i + 1 && databytes[i + 1] == 10)
                {
                    int temp1 = preIndex;
                    strTmp = SlpConvert.Ascii2String(System.Text.Encoding.UTF8, databytes, ref temp1, i - preIndex);
                    strTmp = strTmp.Replace("\\\"", "");
                    strTmp = strTmp.Replace("\"", "");
                    al.Add(strTmp);
                    valueList.Add(al);
                }
            }
            return true;
        }

        /// <summary>
        /// Receive path for non-Net4 records. Non-database operations go record by record to
        /// ProcessNonDbRecord. Database operations first run ConvertReceivedBuffer, then process
        /// either the original records (when conversion produced nothing) or the converted ones for
        /// table ids 131 and 132. They finish with the client table's OnReceiveComplete and then
        /// UpdateChanges.
        /// </summary>
        public SlpErrCode ProcessReceivedRecords(SlpScaleCmd cmd, ArrayList aRcvRecList)
        {
            SlpErrCode error = SlpErrCode.OK;
            SlpErrCode errorPreset = SlpErrCode.OK;
            long Dbpos = 0;
            bool bOverwite = false;
            List<DataRow> lstDataRows = new List<DataRow>();
            List<DataOpType> lstOpType = new List<DataOpType>();
            List<EslSendData> lstEslData = new List<EslSendData>();

            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb)
            {
                // For table id 2 the scale error list is emptied before the batch, so entries from
                // an earlier batch are gone before ProcessNonDbRecord runs.
                if (cmd.m_nTableId == 2)
                {
                    m_aScaleErrors.Clear();
                }
                m_nCount = aRcvRecList.Count;
                SlpErrCode er;
                // Unlike the Net4 non-database path, records are passed whole. Every record is
                // handled and the last failure is returned.
                foreach (byte[] rec in aRcvRecList)
                {
                    er = ProcessNonDbRecord(cmd, rec, rec.Length);
                    if (er != SlpErrCode.OK)
                    {
                        error = er;
                    }
                }
                return error;
            }
            SlpDb database = GetDatabase(cmd);
            if (database == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            SlpDbServerTable table = database.GetServerTable(cmd.m_nTableId);
            if (table == null)
            {
                return SlpErrCode.InternalSoftError;
            }
            try
            {
                lock (database)
                {
                    DataTable dt = table.GetDataTable();
                    DataRow dr = null;
                    bool bAdd = false;
                    ArrayList refReceiveData = null;
                    // When ConvertReceivedBuffer returns an empty list, the raw records are
                    // processed. Otherwise only the converted list is used and the raw records are
                    // not read again.
                    ConvertReceivedBuffer(cmd, aRcvRecList, out refReceiveData);
                    if (refReceiveData.Count == 0)
                    {
                        foreach (byte[] rec in aRcvRecList)
                        {
                            ArrayList traceValues = null;
                            if (error == SlpErrCode.OK)
                            {
                                // Traceability rows are located through a list of values instead
                                // of a position, and their processing call receives bAdd directly.
                                if (table.m_clientTable.m_sName == "Traceability")
                                {
                                    error = table.m_clientTable.GetReceiveRow(this, table, rec, out traceValues,
                                                                            out dr, out bAdd);
                                }
                                else
                                {
                                    error = table.m_clientTable.GetReceiveRow(this, table, rec, out Dbpos,
                                                                       out dr, out bAdd);
                                }
                            }
                            // A record that yields no row is skipped without error.
                            if (error == SlpErrCode.OK && dr != null)
                            {
                                var cSerialize = new SlpCommsSerialize(rec, rec.Length, true, this,
                                                                       table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                                if (table.m_clientTable.m_sName == "Traceability")
                                {
                                    error = table.m_clientTable.ProcessReceivedRecord(cSerialize, dr, traceValues, ref bOverwite, bAdd);
                                }
                                else
                                {
                                    error = table.m_clientTable.ProcessReceivedRecord(cSerialize, dr, Dbpos, ref bOverwite);
                                }
                                // Logo rows whose fifth column is "0", and SrKeyImage or
                                // Uni7KeyImage rows whose fourth column is "-1", only raise an
                                // application counter: they are not added to the table and not
                                // queued for the ESL export. All other rows are added when new and
                                // queued with their operation type.
                                if (error == SlpErrCode.OK)
                                {
                                    //ロゴ画像の通信の為に、ロゴファイルデータを含むデータセットは送られて来ないフラグを設ける
                                    if (table.m_clientTable.m_sName == "Logo" && dr.ItemArray[4].ToString() == "0")
                                    {
                                        SlpApp.theApp.m_nLogoNoSaveCount++;
                                    }
                                    else if (table.m_clientTable.m_sName == "SrKeyImage" && dr.ItemArray[3].ToString() == "-1")
                                    {
                                        SlpApp.theApp.m_nImageNoSaveCountSr2000++;
                                    }
                                    else if (table.m_clientTable.m_sName == "Uni7KeyImage" && dr.ItemArray[3].ToString() == "-1")
                                    {
                                        SlpApp.theApp.m_nImageNoSaveCountUni7++;
                                    }
                                    else
                                    {
                                        if (bAdd)
                                        {
                                            dt.Rows.Add(dr);
                                        }
                                        lstDataRows.Add(dr);
                                        if (bAdd)
                                        {
                                            lstOpType.Add(DataOpType.Add);
                                        }
                                        else
                                        {
                                            lstOpType.Add(DataOpType.Update);
                                        }
                                    }
                                }
                                else
                                {
                                    // The failure is saved in errorPreset and error is reset so
                                    // the next record is still parsed.
                                    errorPreset = error;
                                    error = SlpErrCode.OK;
                                }
                            }
                            else if (error == SlpErrCode.OperationNotSupported)
                            {
                                error = SlpErrCode.OK;
                            }
                        }
                    }
                    else
                    {
                        // i counts every table-131 record, including ones skipped below, and is
                        // passed to GetReceiveRow as the record's 1-based position.
                        int i = 0;
                        foreach (byte[] rec in refReceiveData)
                        {
                            if (cmd.m_nTableId == 131)
                            {
                                i++;
                                System.Text.UTF8Encoding uniTEncoding = new System.Text.UTF8Encoding();
                                string tmp = "";
                                int offset = 0;
                                // A table-131 record whose leading string field reads as empty is
                                // skipped. offset and tmp are local, so a kept record is still
                                // passed whole to GetReceiveRow.
                                SlpConvert.ReadEmzStringField(uniTEncoding, rec, ref offset, ref tmp);
                                if (tmp == "")
                                {
                                    continue;
                                }
                                if (error == SlpErrCode.OK)
                                {
                                    error = table.m_clientTable.GetReceiveRow(this, table, rec, out Dbpos, out dr, out bAdd, i);
                                }
                                if (error == SlpErrCode.OK && dr != null)
                                {
                                    var cSerialize = new SlpCommsSerialize(rec, rec.Length, true, this,
                                                                           table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                                    error = table.m_clientTable.ProcessReceivedRecord(cSerialize, dr, Dbpos, ref bOverwite);
                                    if (error == SlpErrCode.OK)
                                    {
                                        if (bAdd)
                                        {
                                            dt.Rows.Add(dr);
                                        }
                                    }
                                    else
                                    {
                                        errorPreset = error;
                                        error = SlpErrCode.OK;
                                    }
                                }
                                else if (error == SlpErrCode.OperationNotSupported)
                                {
                                    error = SlpErrCode.OK;
                                }
                            }
                            else if (cmd.m_nTableId == 132)
                            {
                                // Table-132 records have no empty-field check and no gate on
                                // error. As with table 131, their rows are only added to the
                                // DataTable and never queued for the ESL export; converted records
                                // for any other table id are ignored.
                                error = table.m_clientTable.GetReceiveRow(this, table, rec, out Dbpos, out dr, out bAdd);
                                if (error == SlpErrCode.OK && dr != null)
                                {
                                    var cSerialize = new SlpCommsSerialize(rec, rec.Length, true, this,
                                                                           table, SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                                    error = table.m_clientTable.ProcessReceivedRecord(cSerialize, dr, Dbpos, ref bOverwite);
                                    if (error == SlpErrCode.OK)
                                    {
                                        if (bAdd)
                                        {
                                            dt.Rows.Add(dr);
                                        }
                                    }
                                    else
                                    {
                                        errorPreset = error;
                                        error = SlpErrCode.OK;
                                    }
                                }
                                else if (error == SlpErrCode.OperationNotSupported)
                                {
                                    error = SlpErrCode.OK;
                                }
                            }
                        }
                    }
                    // OnReceiveComplete runs on the filled DataTable, and its result replaces
                    // error. OperationNotSupported from it skips UpdateChanges and the ESL export
                    // and yields OK, subject to errorPreset.
                    error = table.m_clientTable.OnReceiveComplete(this, dt);
                    if (error != SlpErrCode.OperationNotSupported)
                    {
                        //売価発信部連動判断
                        if (SlpApp.theApp.m_bConnectToEslLicense && SlpUtils.GetSetting(SlpSettingId.EnableToConnectToThePricerEsl) && cmd.m_nTableId == 1)
                        {
                            // The same positional columns and cast rules apply as in the Net4
                            // export. Only rows from the raw-record branch are in lstDataRows.
                            for (int i = 0; i < lstDataRows.Count; i++)
                            {
                                EslSendData item = new EslSendData();
                                item.OpType = lstOpType[i];
                                item.PluNo = (int)lstDataRows[i][0];
                                item.PosCode = lstDataRows[i][92].ToString();
                                item.SaleMode = (byte)lstDataRows[i][2];
                                item.FixPrice = (int)lstDataRows[i][63];
                                item.UnitPrice = (int)lstDataRows[i][62];
                                item.Description = lstDataRows[i][94].ToString();
                                item.EslDispPattern = (int)lstDataRows[i][177];
                                lstEslData.Add(item);
                            }
                        }
                        // The result of UpdateChanges replaces error, and the ESL file is written
                        // only if it returned OK and rows were queued.
                        error = table.UpdateChanges(bOverwite, "", 0);
                        if (error == SlpErrCode.OK && lstEslData.Count > 0)
                        {
                            SlpPricerESL pricerEsl = new SlpPricerESL(table.m_slpDb.m_dbDef.m_nId);
                            pricerEsl.ExportFile(lstEslData);
                        }
                    }
                    else
                    {
                        error = SlpErrCode.OK;
                    }
                }
            }
            catch (Exception ex)
            {
                SlpApp.theApp.m_EventLog.LogException(ex);
                error = SlpErrCode.InternalSoftError;
            }
            // A saved per-record failure replaces the final result, including OK from
            // UpdateChanges and InternalSoftError from the catch.
            if (errorPreset != SlpErrCode.OK)
            {
                error = errorPreset;
            }
            return error;
        }

        /// <summary>
        /// Meat-cut export for non-database table 17. On the first run (RunCount 0) a header is
        /// written to sBulider. Each record is then passed to ProcessReceivedMeatCut with the
        /// export flag and both builders. Each call overwrites error, so only the last record's
        /// result is returned.
        /// </summary>
        public SlpErrCode ProcessReceivedRecordsMeatCut(SlpScaleCmd cmd, ArrayList aRcvRecList, int RunCount, bool bExport, ref StringBuilder sBulider, ref StringBuilder sExportBulider)
        {
            SlpErrCode error = SlpErrCode.OK;
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb && cmd.m_nTableId == 17)
            {
                if (RunCount == 0)
                {
                    GetStringBuliderHeader2(ref sBulider);
                }
                m_nCount = aRcvRecList.Count;
                foreach (byte[] rec in aRcvRecList)
                {
                    error = ProcessReceivedMeatCut(m_nModel, rec, rec.Length, bExport, ref sBulider, ref sExportBulider);
                }
            }
            return error;
        }

        /// <summary>
        /// Transaction export for non-database table 15. On the first run the column count is the
        /// number of commas in the first record, for example a,b,c gives 2, and a header for that
        /// count is written; on later runs nColumnNumber is passed on as 0. Each record is then
        /// passed with table 135's DataTable to ProcessReceivedTransaction, and only the last
        /// record's result is returned.
        /// </summary>
        public SlpErrCode ProcessReceivedRecords(SlpScaleCmd cmd, ArrayList aRcvRecList, int RunCount, bool bExport, ref StringBuilder sBulider, ref StringBuilder sExportBulider)
        {
            SlpErrCode error = SlpErrCode.OK;
            if (cmd.m_nOp == SlpScaleOp.slpScaleOpReceiveNonDb && cmd.m_nTableId == 15)
            {
                int nColumnNumber = 0;
                if (RunCount == 0)
                {
                    int count = 0;
                    if (aRcvRecList.Count > 0)
                    {
                        byte[] rec = (byte[])(aRcvRecList[0]);
                        foreach (byte b in rec)
                        {
                            if (b == 44)
                            {
                                count++;
                            }
                        }
                    }
                    nColumnNumber = count;
                    GetStringBuliderHeader(count, ref sBulider);
                }
                m_nCount = aRcvRecList.Count;
                // A missing database ends the call with InternalSoftError, after the header has
                // already been written on a first run.
                SlpDb database = GetDatabase(cmd);
                if (database == null)
                {
                    return SlpErrCode.InternalSoftError;
                }
                DataTable dt = database.GetServerTable(135).GetDataTable();
                foreach (var item in aRcvRecList)
                {
                    error = ProcessReceivedTransaction(nColumnNumber, m_nModel, (byte[])item, ((byte[])item).Length, bExport, ref sBulider, ref sExportBulider, dt);
                }
            }
            return error;
        }
    }
}
