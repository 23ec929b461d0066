/*
 * Splits flat text-import rows into per-table record sets for a multi-table import, and runs the
 * import of a production table from an in-memory text file. PostProcessImportMulti maps each row
 * onto the tables in nTableToKeysDict using the data fields of m_aImpFields, with key fields
 * resolved through the table relation. It drops rows whose keys are empty or already seen, then,
 * for each added main-table row, appends the existing rows of related tables that point at it.
 * DoImportIzProdTable decodes m_MemoryStream, parses it through InitImportOpProd and
 * ReadImportLines, submits the records through m_SlpClient and logs the outcome. Failures come
 * back as SlpErrCode values, with details in m_sErrorMsg and the error-line fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.SlpApp;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic;

public partial class TextImport
{
    /// <summary>
    /// Every output dictionary is keyed by the tables in nTableToKeysDict. Each table's field id
    /// list and each of its rows put the key fields first, in nTableToKeysDict order, followed by
    /// the remaining data fields. The outputs stay null if the method returns early. Any exception
    /// inside, such as a missing table entry or a failed cast, becomes OperationNotAllowed with its
    /// message copied to m_sErrorMsg.
    /// </summary>
    private SlpErrCode PostProcessImportMulti(ArrayList aRecords, ArrayList aOps, Dictionary<SlpDataTableId, List<int>> nTableToKeysDict, SlpTableRelation relation, out Dictionary<SlpDataTableId, ArrayList> aFieldIdsDict, out Dictionary<SlpDataTableId, ArrayList> aRecordsDict, out Dictionary<SlpDataTableId, ArrayList> aOpsDict)
    {
        SlpErrCode slpErrCode = SlpErrCode.OK;
        aFieldIdsDict = null;
        aRecordsDict = null;
        aOpsDict = null;
        try
        {
            // Position k in this list is the column index into each imported record, so record[k]
            // holds the value of dataFields[k]. Null entries and non-data fields take no position.
            ArrayList dataFields = new ArrayList();
            foreach (ImportField item in m_aImpFields)
            {
                if (item != null && item.IsDataField)
                {
                    dataFields.Add(item);
                }
            }

            Dictionary<SlpDataTableId, List<int>> keyColumnsDict = new Dictionary<SlpDataTableId, List<int>>();
            foreach (KeyValuePair<SlpDataTableId, List<int>> pair in nTableToKeysDict)
            {
                List<int> keyColumns = new List<int>();
                foreach (int keyFieldId in pair.Value)
                {
                    SlpDataTableId tableId = pair.Key;
                    int fieldId = keyFieldId;
                    // A key field that refers to another table is looked up through the referenced
                    // table and field. A child table's reference to the main table therefore reads
                    // the main table's column.
                    SlpTableRelationItem relationItem = relation.GetRelationItem((int)tableId, fieldId);
                    if (relationItem != null)
                    {
                        tableId = (SlpDataTableId)relationItem.RelationTableId;
                        fieldId = relationItem.RelationFieldId;
                    }

                    int columnIdx = -1;
                    // There is no break, so if two data fields match, the later one wins. If none
                    // matches, the column stays -1.
                    for (int i = 0; i < dataFields.Count; i++)
                    {
                        ImportField importField = (ImportField)dataFields[i];
                        if ((int)tableId == importField.m_Table.m_nTableIdx && fieldId == importField.m_DbField.m_nFieldId)
                        {
                            columnIdx = i;
                        }
                    }

                    keyColumns.Add(columnIdx);
                }

                keyColumnsDict.Add(pair.Key, keyColumns);
            }

            // Every key of the main table must come from an imported column. This return sets no
            // error message and leaves the outputs null.
            foreach (int keyColumn in keyColumnsDict[m_nImportData])
            {
                if (0 > keyColumn)
                {
                    return SlpErrCode.OperationNotAllowed;
                }
            }

            aFieldIdsDict = new Dictionary<SlpDataTableId, ArrayList>();
            foreach (KeyValuePair<SlpDataTableId, List<int>> tableKeys in nTableToKeysDict)
            {
                aFieldIdsDict.Add(tableKeys.Key, new ArrayList(tableKeys.Value));
            }

            foreach (ImportField dataField in dataFields)
            {
                SlpDataTableId key = (SlpDataTableId)dataField.m_Table.m_nTableIdx;
                int fieldID = dataField.m_DbField.m_nFieldId;
                // A data field whose table is not a key in nTableToKeysDict throws
                // KeyNotFoundException here, which the catch below reports as OperationNotAllowed.
                if (!aFieldIdsDict[key].Contains(fieldID))
                {
                    aFieldIdsDict[key].Add(fieldID);
                }
            }

            aRecordsDict = new Dictionary<SlpDataTableId, ArrayList>();
            aOpsDict = new Dictionary<SlpDataTableId, ArrayList>();
            foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
            {
                aRecordsDict.Add(tableId, new ArrayList());
                aOpsDict.Add(tableId, new ArrayList());
            }

            for (int j = 0; aRecords.Count > j; j++)
            {
                ArrayList record = (ArrayList)aRecords[j];
                DataOpType dataOpType = (DataOpType)aOps[j];
                // keyValuesDict holds only the key values for each table, used to skip and
                // deduplicate. rowValuesDict holds the full row: keys first, then non-key fields in
                // data-field order, to match aFieldIdsDict.
                Dictionary<SlpDataTableId, ArrayList> keyValuesDict = new Dictionary<SlpDataTableId, ArrayList>();
                Dictionary<SlpDataTableId, ArrayList> rowValuesDict = new Dictionary<SlpDataTableId, ArrayList>();
                foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
                {
                    keyValuesDict.Add(tableId, new ArrayList());
                    rowValuesDict.Add(tableId, new ArrayList());
                }

                foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
                {
                    foreach (int keyColumn in keyColumnsDict[tableId])
                    {
                        // A key with no column gets 0. The empty-key check below treats 0 as
                        // empty, so that table takes no row from this record.
                        object keyValue = 0;
                        if (0 <= keyColumn)
                        {
                            keyValue = record[keyColumn];
                        }

                        keyValuesDict[tableId].Add(keyValue);
                    }
                }

                foreach (KeyValuePair<SlpDataTableId, ArrayList> tableKeyValues in keyValuesDict)
                {
                    foreach (object keyValue in tableKeyValues.Value)
                    {
                        rowValuesDict[tableKeyValues.Key].Add(keyValue);
                    }
                }

                for (int k = 0; dataFields.Count > k; k++)
                {
                    ImportField importField = (ImportField)dataFields[k];
                    SlpDataTableId fieldTableId = (SlpDataTableId)importField.m_Table.m_nTableIdx;
                    int fieldID = importField.m_DbField.m_nFieldId;
                    if (!nTableToKeysDict[fieldTableId].Contains(fieldID))
                    {
                        object fieldValue = 0;
                        // A short record gets a default for each missing trailing field: an empty
                        // string for text, the current time (taken per record) for dates, and an
                        // empty array for images. Every other type keeps 0.
                        if (record.Count > k)
                        {
                            fieldValue = record[k];
                        }
                        else
                        {
                            switch (importField.m_DbField.m_nType)
                            {
                                case dbType.dbText:
                                    fieldValue = "";
                                    break;
                                case dbType.dbDate:
                                    fieldValue = DateTime.Now;
                                    break;
                                case dbType.dbBinImage:
                                    fieldValue = new byte[0];
                                    break;
                            }
                        }

                        rowValuesDict[fieldTableId].Add(fieldValue);
                    }
                }

                foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
                {
                    bool hasEmptyKey = false;
                    ArrayList keyValues;
                    foreach (object keyValue in keyValuesDict[tableId]) {
                        // Equals(0) matches only a boxed Int32 zero. A zero of another numeric
                        // type, or the string "0", does not count as empty here.
                        if (keyValue == null || keyValue.Equals(0))
                        {
                            hasEmptyKey = true;
                            break;
                        }
                    }

                    if (hasEmptyKey)
                    {
                        continue;
                    }

                    bool isDuplicate = false;
                    keyValues = keyValuesDict[tableId];
                    // Only the first keyValues.Count entries of an existing row are compared,
                    // because stored rows begin with their keys. The first row with a given key is
                    // kept, and later rows with that key are dropped together with their
                    // operation.
                    foreach (ArrayList existingRecord in aRecordsDict[tableId])
                    {
                        bool isSameKey = true;
                        for (int l = 0; keyValues.Count > l; l++)
                        {
                            object existingValue = existingRecord[l];
                            object newValue = keyValues[l];
                            if (!existingValue.Equals(newValue))
                            {
                                isSameKey = false;
                                break;
                            }
                        }

                        if (isSameKey)
                        {
                            isDuplicate = true;
                            break;
                        }
                    }

                    if (!isDuplicate)
                    {
                        aRecordsDict[tableId].Add(rowValuesDict[tableId]);
                        aOpsDict[tableId].Add(dataOpType);
                    }
                }
            }

            List<int> mainKeyFieldIds = nTableToKeysDict[m_nImportData];
            Dictionary<SlpDataTableId, SlpDbTable> tablesDict = new Dictionary<SlpDataTableId, SlpDbTable>();
            foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
            {
                // A missing table throws. The catch turns this into OperationNotAllowed, with this
                // text placed in m_sErrorMsg.
                SlpDbTable table = m_SlpClient.GetTable(tableId);
                if (table == null)
                {
                    throw new Exception($"m_SlpClient.GetTable({(int)tableId}) returned null");
                }

                tablesDict.Add(tableId, table);
            }

            Dictionary<SlpDataTableId, DataTable> dataTablesDict = new Dictionary<SlpDataTableId, DataTable>();
            foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
            {
                // Any nonzero result code aborts the method through the same catch.
                SlpErrCode getResult = tablesDict[tableId].Get(out var dbTable);
                if (getResult != 0)
                {
                    throw new Exception($"SlpDbTable({(int)tableId}).Get returned {getResult}");
                }

                dataTablesDict.Add(tableId, dbTable);
            }

            // For each non-main table, this collects the column names that reference the main
            // table's keys, in main-key order. These names become the filter used to fetch its
            // existing rows.
            Dictionary<SlpDataTableId, List<string>> relatedColumnsDict = new Dictionary<SlpDataTableId, List<string>>();
            foreach (SlpDataTableId tableId in nTableToKeysDict.Keys)
            {
                if (m_nImportData == tableId)
                {
                    continue;
                }

                SlpDbTable slpDbTable = tablesDict[tableId];
                List<string> relatedColumns = new List<string>();
                foreach (int relationField in mainKeyFieldIds)
                {
                    foreach (SlpTableRelationItem relationItem in relation)
                    {
                        // The match needs a relation item that links this table to the main table
                        // on this particular main key field. Only the first match is used.
                        if ((int)tableId == relationItem.TableId && (int)m_nImportData == relationItem.RelationTableId && relationField == relationItem.RelationFieldId)
                        {
                            SlpDbField field = slpDbTable.GetField(relationItem.FieldId);
                            relatedColumns.Add(field.m_sName);
                            break;
                        }
                    }
                }

                // A table that references only some of the main keys is left out, so no related
                // rows are fetched for it.
                if (mainKeyFieldIds.Count == relatedColumns.Count)
                {
                    relatedColumnsDict.Add(tableId, relatedColumns);
                }
            }

            Dictionary<SlpDataTableId, List<DataRow>> relatedRowsDict = new Dictionary<SlpDataTableId, List<DataRow>>();
            foreach (SlpDataTableId tableId in relatedColumnsDict.Keys)
            {
                relatedRowsDict.Add(tableId, new List<DataRow>());
            }

            ArrayList mainRecords = aRecordsDict[m_nImportData];
            ArrayList mainOps = aOpsDict[m_nImportData];
            for (int m = 0; mainRecords.Count > m; m++)
            {
                ArrayList mainRecord = (ArrayList)mainRecords[m];
                DataOpType mainOp = (DataOpType)mainOps[m];
                // Only rows being added pull in related rows. Updates and deletes of main records
                // are skipped.
                if (DataOpType.Add != mainOp)
                {
                    continue;
                }

                List<int> mainKeyValues = new List<int>();
                for (int n = 0; mainKeyFieldIds.Count > n; n++)
                {
                    // This relies on the key columns coming first in the main row and holding
                    // boxed ints. Any other type throws InvalidCastException, which the catch
                    // reports.
                    mainKeyValues.Add((int)mainRecord[n]);
                }

                foreach (SlpDataTableId tableId in relatedColumnsDict.Keys)
                {
                    List<string> relatedColumns = relatedColumnsDict[tableId];
                    StringBuilder stringBuilder = new StringBuilder();
                    bool isFirst = true;
                    for (int keyIdx = 0; mainKeyFieldIds.Count > keyIdx; keyIdx++)
                    {
                        if (!isFirst)
                        {
                            stringBuilder.Append(" and ");
                        }

                        // For example, columns ColA and ColB with main key values 12 and 3 build
                        // the filter "(ColA = 12) and (ColB = 3)". The values go in unquoted, as
                        // integers.
                        stringBuilder.Append(string.Format("({0} = {1})", relatedColumns[keyIdx], mainKeyValues[keyIdx]));
                        isFirst = false;
                    }

                    // DataTable.Select evaluates the filter against the rows already loaded from
                    // this table. Rows found for every added main record accumulate in a single
                    // list.
                    DataRow[] rows = dataTablesDict[tableId].Select(stringBuilder.ToString());
                    relatedRowsDict[tableId].AddRange(rows);
                }
            }

            foreach (SlpDataTableId tableId in relatedRowsDict.Keys)
            {
                foreach (DataRow row in relatedRowsDict[tableId])
                {
                    ArrayList rowValues = new ArrayList();
                    // Values are read in the table's aFieldIdsDict order, so the rows line up with
                    // the imported rows, keys first. Each field's m_nColumnIdx locates its column
                    // in the DataRow.
                    foreach (int fieldId in aFieldIdsDict[tableId])
                    {
                        SlpDbField field = tablesDict[tableId].GetField(fieldId);
                        rowValues.Add(row[field.m_nColumnIdx]);
                    }

                    // Fetched rows are appended after the imported ones with an Add operation.
                    // They do not pass through the empty-key or duplicate checks above.
                    aRecordsDict[tableId].Add(rowValues);
                    aOpsDict[tableId].Add(DataOpType.Add);
                }
            }
        }
        catch (Exception ex)
        {
            slpErrCode = SlpErrCode.OperationNotAllowed;
            SlpClient.m_EventLog.LogException(ex);
            m_sErrorMsg = ex.Message;
        }

        return slpErrCode;
    }

    /// <summary>
    /// Reads the whole import from m_MemoryStream, which must be filled beforehand. The method
    /// closes it in every case where the outer try is reached. On OK, the submit fills the modified
    /// and deleted lists. Otherwise they may stay null, and m_sErrorMsg, m_nErrorLineNo and
    /// m_sErrorLine describe the failure.
    /// </summary>
    public SlpErrCode DoImportIzProdTable(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
    {
        aModifiedRecords = null;
        aDeletedRecords = null;
        nReqId = -1;
        SlpErrCode slpErrCode = SlpErrCode.OK;
        StreamReader streamReader = null;
        m_nImportData = SlpDataTableId.DEFINE;
        try
        {
            // The import setting stores a production table as its id plus 1000. For example, a
            // setting of 1003 selects production table 3. This step runs before the main try, so
            // the exception thrown below leaves the method.
            m_nImportProd = (SlpProdTableId)(m_ImportSettings.m_nImportData - 1000);
        }
        catch
        {
            throw new Exception($"Invalid import data type : {m_ImportSettings.m_nImportData}");
        }

        try
        {
            Encoding encoding = null;
            // The encoding is chosen in this order: UTF-8 when that setting is on, otherwise
            // Unicode when that setting is on. Failing both, UTF-8 is used for one customer code
            // combined with an import data value of 1, and the country-version encoding from
            // SlpDescTextUtils otherwise.
            encoding = (SlpUtils.IsExportImportByUTF8() ? Encoding.UTF8 : ((!SlpUtils.IsExportImportByUniCode()) ? ((theApp.theSetup.m_GeneralSettings.m_sCustomerCode == "THDNQ" && (int)m_nImportData == 1) ? Encoding.UTF8 : SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion)) : Encoding.Unicode));
            if (m_MemoryStream == null)
            {
                throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.FileNotExist));
            }

            streamReader = new StreamReader(m_MemoryStream, encoding);
            // A returned exception is rethrown so the outer catch can log it. A non-OK code
            // without an exception skips the reading and the submit, and falls through to the
            // error logging.
            slpErrCode = InitImportOpProd(streamReader, out var table, out var aRecordFieldIds, out var ex);
            if (ex != null)
            {
                throw ex;
            }

            ArrayList aRecords = new ArrayList();
            ArrayList aPriceZones = null;
            ArrayList aPriceZoneFlags = null;
            ArrayList aOps = new ArrayList();
            m_nErrorLineNo = 0;
            m_sErrorLine = string.Empty;
            try
            {
                if (slpErrCode == SlpErrCode.OK)
                {
                    // The price-zone lists start as null and are passed by reference. Only
                    // aRecords, aOps and aRecordFieldIds feed the submit below.
                    slpErrCode = ReadImportLines(streamReader, ref aRecords, ref aPriceZones, ref aPriceZoneFlags, ref aOps, out var ex2);
                    if (ex2 != null)
                    {
                        throw ex2;
                    }
                }
            }
            catch (TextImportException ex3)
            {
                // A parse failure replaces m_sErrorMsg with the file-layout message. The rethrow
                // reaches the outer catch, which keeps this message because m_sErrorMsg is then no
                // longer empty. TextImportException also supplies the failing line.
                m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                m_nErrorLineNo = ex3.CurrentLineNo;
                m_sErrorLine = ex3.CurrentLine;
                throw;
            }
            catch (Exception)
            {
                m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                throw;
            }

            if (slpErrCode == SlpErrCode.OK)
            {
                slpErrCode = m_SlpClient.SubmitRecordAddsIzProd(m_nImportProd, aRecordFieldIds, aRecords, aOps, out aModifiedRecords, out aDeletedRecords);
            }
        }
        catch (Exception ex4)
        {
            // A non-OK code set before the exception is kept. Only an exception thrown while the
            // code is still OK becomes OperationNotAllowed.
            if (slpErrCode == SlpErrCode.OK)
            {
                slpErrCode = SlpErrCode.OperationNotAllowed;
            }

            SlpClient.m_EventLog.LogException(ex4);
            // The exception text is used only when no message has been set yet, so a more specific
            // message from the parse step takes priority.
            if (string.IsNullOrEmpty(m_sErrorMsg))
            {
                m_sErrorMsg = ex4.Message;
            }
        }
        finally
        {
            // StreamReader.Close also closes the stream beneath it. Either way, m_MemoryStream is
            // closed after this call and cannot be read again.
            streamReader?.Close();
            m_MemoryStream?.Close();
        }

        if (slpErrCode == SlpErrCode.OK)
        {
            // This relies on the submit having filled both lists. The log line reports how many
            // records were modified and how many were deleted.
            string message = string.Format(ResourceManage.GetString("LogTextImportDone"), aModifiedRecords.Count, aDeletedRecords.Count);
            SlpClient.m_EventLog.LogMessage(message);
        }

        if (slpErrCode != 0)
        {
            string message2 = string.Format(ResourceManage.GetString("LogTextImportError"), SlpUtils.GetErrorMessage(slpErrCode));
            SlpClient.m_EventLog.LogError(message2);
            // The failing line is logged only when the parse step captured one. Both fields are
            // reset to zero and empty before the lines are read.
            if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
            {
                SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
            }
        }

        return slpErrCode;
    }
}
