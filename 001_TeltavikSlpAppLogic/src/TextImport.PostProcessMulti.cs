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
    /// Splits flat multi-table import records into one record list per table, keyed by each table's
    /// key fields, and appends existing related rows linked to newly added main records. Returns
    /// SLP_ERR_INVALID_OP if a main-table key field has no import column or any step throws; on
    /// that path the out dictionaries may be null or partly filled.
    /// </summary>
    private SlpErrCode PostProcessImportMulti(ArrayList aRecords, ArrayList aOps, Dictionary<SlpDataTableId, List<int>> nTableToKeysDict, SlpTableRelation relation, out Dictionary<SlpDataTableId, ArrayList> aFieldIdsDict, out Dictionary<SlpDataTableId, ArrayList> aRecordsDict, out Dictionary<SlpDataTableId, ArrayList> aOpsDict)
    {
        SlpErrCode slpErrCode = SlpErrCode.OK;
        aFieldIdsDict = null;
        aRecordsDict = null;
        aOpsDict = null;
        try
        {
            // Only data fields count, so an index into this list is a position in each record row,
            // not in m_aImpFields.
            ArrayList arrayList = new ArrayList();
            foreach (ImportField item in m_aImpFields)
            {
                if (item != null && item.IsDataField)
                {
                    arrayList.Add(item);
                }
            }

            // For each table, maps every key field to the index of the import column that supplies
            // it, or -1 if none does. A key taken from a related table is looked up as that
            // table's field.
            Dictionary<SlpDataTableId, List<int>> dictionary = new Dictionary<SlpDataTableId, List<int>>();
            foreach (KeyValuePair<SlpDataTableId, List<int>> pair in nTableToKeysDict)
            {
                List<int> list = new List<int>();
                foreach (int item2 in pair.Value)
                {
                    SlpDataTableId tableId = pair.Key;
                    int num = item2;
                    SlpTableRelationItem relationItem = relation.GetRelationItem((int)tableId, num);
                    if (relationItem != null)
                    {
                        tableId = (SlpDataTableId)relationItem.RelationTableId;
                        num = relationItem.RelationFieldId;
                    }

                    int num2 = -1;
                    // No break, so if two columns match, the last one wins.
                    for (int i = 0; i < arrayList.Count; i++)
                    {
                        ImportField importField = (ImportField)arrayList[i];
                        if ((int)tableId == importField.m_Table.m_nTableIdx && num == importField.m_DbField.m_nFieldId)
                        {
                            num2 = i;
                        }
                    }

                    list.Add(num2);
                }

                dictionary.Add(pair.Key, list);
            }

            // Every key of the imported main table must come from a column; missing keys in other
            // tables are allowed and get 0 as their value.
            foreach (int item3 in dictionary[m_nImportData])
            {
                if (0 > item3)
                {
                    return SlpErrCode.OperationNotAllowed;
                }
            }

            aFieldIdsDict = new Dictionary<SlpDataTableId, ArrayList>();
            foreach (KeyValuePair<SlpDataTableId, List<int>> pair2 in nTableToKeysDict)
            {
                // Each table's field list starts with its key fields in key order. Later code
                // reads the first key values of a record by position, so this order must stay.
                aFieldIdsDict.Add(pair2.Key, new ArrayList(pair2.Value));
            }

            foreach (ImportField item4 in arrayList)
            {
                SlpDataTableId key = (SlpDataTableId)item4.m_Table.m_nTableIdx;
                int fieldID = item4.m_DbField.m_nFieldId;
                if (!aFieldIdsDict[key].Contains(fieldID))
                {
                    aFieldIdsDict[key].Add(fieldID);
                }
            }

            aRecordsDict = new Dictionary<SlpDataTableId, ArrayList>();
            aOpsDict = new Dictionary<SlpDataTableId, ArrayList>();
            foreach (SlpDataTableId key2 in nTableToKeysDict.Keys)
            {
                aRecordsDict.Add(key2, new ArrayList());
                aOpsDict.Add(key2, new ArrayList());
            }

            // aRecords and aOps are parallel: the op at index j belongs to the record at index j.
            for (int j = 0; aRecords.Count > j; j++)
            {
                ArrayList arrayList2 = (ArrayList)aRecords[j];
                DataOpType dataOpType = (DataOpType)aOps[j];
                // dictionary2 holds only the key values for each table, used to skip and
                // deduplicate. dictionary3 holds the full row: keys first, then non-key fields in
                // data-field order, to match aFieldIdsDict.
                Dictionary<SlpDataTableId, ArrayList> dictionary2 = new Dictionary<SlpDataTableId, ArrayList>();
                Dictionary<SlpDataTableId, ArrayList> dictionary3 = new Dictionary<SlpDataTableId, ArrayList>();
                foreach (SlpDataTableId key3 in nTableToKeysDict.Keys)
                {
                    dictionary2.Add(key3, new ArrayList());
                    dictionary3.Add(key3, new ArrayList());
                }

                foreach (SlpDataTableId key4 in nTableToKeysDict.Keys)
                {
                    foreach (int item5 in dictionary[key4])
                    {
                        object value = 0;
                        if (0 <= item5)
                        {
                            value = arrayList2[item5];
                        }

                        dictionary2[key4].Add(value);
                    }
                }

                foreach (KeyValuePair<SlpDataTableId, ArrayList> item6 in dictionary2)
                {
                    foreach (object item7 in item6.Value)
                    {
                        dictionary3[item6.Key].Add(item7);
                    }
                }

                for (int k = 0; arrayList.Count > k; k++)
                {
                    ImportField importField2 = (ImportField)arrayList[k];
                    SlpDataTableId key5 = (SlpDataTableId)importField2.m_Table.m_nTableIdx;
                    int fieldID2 = importField2.m_DbField.m_nFieldId;
                    if (!nTableToKeysDict[key5].Contains(fieldID2))
                    {
                        object obj = 0;
                        // A short line gives type defaults: "" for text, the current time for
                        // dates and an empty array for images. Other types stay 0.
                        if (arrayList2.Count > k)
                        {
                            obj = arrayList2[k];
                        }
                        else
                        {
                            switch (importField2.m_DbField.m_nType)
                            {
                                case dbType.dbText:
                                    obj = "";
                                    break;
                                case dbType.dbDate:
                                    obj = DateTime.Now;
                                    break;
                                case dbType.dbBinImage:
                                    obj = new byte[0];
                                    break;
                            }
                        }

                        dictionary3[key5].Add(obj);
                    }
                }

                foreach (SlpDataTableId key6 in nTableToKeysDict.Keys)
                {
                    bool flag = false;
                    ArrayList arrayList3;
                    // A table whose key holds null or 0 gets no row from this record. 0 is also
                    // the value for a key with no source column.
                    foreach (object item8 in dictionary2[key6]) {
                        if (item8 == null || item8.Equals(0))
                        {
                            flag = true;
                            break;
                        }
                    }

                    if (flag)
                    {
                        continue;
                    }

                    bool flag2 = false;
                    arrayList3 = dictionary2[key6];
                    // The first occurrence of a key wins. A later record with the same key is
                    // dropped along with its op, even if its other values differ.
                    foreach (ArrayList item9 in aRecordsDict[key6])
                    {
                        bool flag3 = true;
                        for (int l = 0; arrayList3.Count > l; l++)
                        {
                            object obj2 = item9[l];
                            object obj3 = arrayList3[l];
                            if (!obj2.Equals(obj3))
                            {
                                flag3 = false;
                                break;
                            }
                        }

                        if (flag3)
                        {
                            flag2 = true;
                            break;
                        }
                    }

                    if (!flag2)
                    {
                        aRecordsDict[key6].Add(dictionary3[key6]);
                        aOpsDict[key6].Add(dataOpType);
                    }
                }
            }

            // Key field ids of the main table, in the same order as the leading values of each
            // main-table record.
            List<int> list2 = nTableToKeysDict[m_nImportData];
            Dictionary<SlpDataTableId, SlpDbTable> dictionary4 = new Dictionary<SlpDataTableId, SlpDbTable>();
            foreach (SlpDataTableId key7 in nTableToKeysDict.Keys)
            {
                SlpDbTable table = m_SlpClient.GetTable(key7);
                if (table == null)
                {
                    throw new Exception($"m_SlpClient.GetTable({(int)key7}) returned null");
                }

                dictionary4.Add(key7, table);
            }

            Dictionary<SlpDataTableId, DataTable> dictionary5 = new Dictionary<SlpDataTableId, DataTable>();
            foreach (SlpDataTableId key8 in nTableToKeysDict.Keys)
            {
                SlpErrCode slpErrCode2 = dictionary4[key8].Get(out var dbTable);
                if (slpErrCode2 != 0)
                {
                    throw new Exception($"SlpDbTable({(int)key8}).Get returned {slpErrCode2}");
                }

                dictionary5.Add(key8, dbTable);
            }

            // For each other table, finds the column names whose relation points at the main
            // table's keys. A table joins only when every main key maps to one of its fields.
            Dictionary<SlpDataTableId, List<string>> dictionary6 = new Dictionary<SlpDataTableId, List<string>>();
            foreach (SlpDataTableId key9 in nTableToKeysDict.Keys)
            {
                if (m_nImportData == key9)
                {
                    continue;
                }

                SlpDbTable slpDbTable = dictionary4[key9];
                List<string> list3 = new List<string>();
                foreach (int relationField in list2)
                {
                    foreach (SlpTableRelationItem item10 in relation)
                    {
                        if ((int)key9 == item10.TableId && (int)m_nImportData == item10.RelationTableId && relationField == item10.RelationFieldId)
                        {
                            SlpDbField field = slpDbTable.GetField(item10.FieldId);
                            list3.Add(field.m_sName);
                            break;
                        }
                    }
                }

                if (list2.Count == list3.Count)
                {
                    dictionary6.Add(key9, list3);
                }
            }

            Dictionary<SlpDataTableId, List<DataRow>> dictionary7 = new Dictionary<SlpDataTableId, List<DataRow>>();
            foreach (SlpDataTableId key10 in dictionary6.Keys)
            {
                dictionary7.Add(key10, new List<DataRow>());
            }

            ArrayList arrayList4 = aRecordsDict[m_nImportData];
            ArrayList arrayList5 = aOpsDict[m_nImportData];
            for (int m = 0; arrayList4.Count > m; m++)
            {
                ArrayList arrayList6 = (ArrayList)arrayList4[m];
                DataOpType dataOpType2 = (DataOpType)arrayList5[m];
                if (DataOpType.Add != dataOpType2)
                {
                    continue;
                }

                List<int> list4 = new List<int>();
                for (int n = 0; list2.Count > n; n++)
                {
                    // The leading values are the main keys, so they are cast to int. A non-integer
                    // key value makes this throw and fails the whole call.
                    list4.Add((int)arrayList6[n]);
                }

                foreach (SlpDataTableId key11 in dictionary6.Keys)
                {
                    List<string> list5 = dictionary6[key11];
                    StringBuilder stringBuilder = new StringBuilder();
                    bool flag4 = true;
                    for (int num4 = 0; list2.Count > num4; num4++)
                    {
                        if (!flag4)
                        {
                            stringBuilder.Append(" and ");
                        }

                        // Builds a DataTable.Select filter such as "(PLU = 12) and (DEPT = 3)"
                        // from the related column names and the new record's key values.
                        stringBuilder.Append(string.Format("({0} = {1})", list5[num4], list4[num4]));
                        flag4 = false;
                    }

                    // Rows are read from the full current table contents fetched above, not from
                    // the import.
                    DataRow[] collection = dictionary5[key11].Select(stringBuilder.ToString());
                    dictionary7[key11].AddRange(collection);
                }
            }

            foreach (SlpDataTableId key12 in dictionary7.Keys)
            {
                foreach (DataRow item11 in dictionary7[key12])
                {
                    ArrayList value2 = new ArrayList();
                    foreach (int item12 in aFieldIdsDict[key12])
                    {
                        SlpDbField field2 = dictionary4[key12].GetField(item12);
                        // Copies the row's values in aFieldIdsDict order so the row has the same
                        // layout as the imported rows. Rows found again for another added record
                        // are appended again.
                        value2.Add(item11[field2.m_nColumnIdx]);
                    }

                    aRecordsDict[key12].Add(value2);
                    // Related rows found for a new main record are sent again as adds.
                    aOpsDict[key12].Add(DataOpType.Add);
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

    public SlpErrCode DoImportIzProdTable(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
    {
        aModifiedRecords = null;
        aDeletedRecords = null;
        nReqId = -1;
        SlpErrCode slpErrCode = SlpErrCode.OK;
        StreamReader streamReader = null;
        // Sets the data table to DEFINE; the product table comes from the setting minus 1000.
        m_nImportData = SlpDataTableId.DEFINE;
        try
        {
            // An enum cast of an int never throws, so this catch does not catch out-of-range
            // values.
            m_nImportProd = (SlpProdTableId)(m_ImportSettings.m_nImportData - 1000);
        }
        catch
        {
            throw new Exception($"Invalid import data type : {m_ImportSettings.m_nImportData}");
        }

        try
        {
            Encoding encoding = null;
            // Encoding order: UTF-8 setting first, then Unicode, then a customer-code case that
            // uses UTF-8 only when the data table id is 1, and otherwise the country's encoding.
            // Here m_nImportData is DEFINE, so that case holds only if DEFINE equals 1.
            encoding = (SlpUtils.IsExportImportByUTF8() ? Encoding.UTF8 : ((!SlpUtils.IsExportImportByUniCode()) ? ((theApp.theSetup.m_GeneralSettings.m_sCustomerCode == "THDNQ" && (int)m_nImportData == 1) ? Encoding.UTF8 : SlpDescTextUtils.GetEncoding(theApp.theSetup.m_GeneralSettings.m_nCountryVersion)) : Encoding.Unicode));
            if (m_MemoryStream == null)
            {
                throw new Exception(SlpUtils.GetErrorMessage(SlpErrCode.FileNotExist));
            }

            // The header must be read from this same reader before the lines, because the reader's
            // buffer moves the stream position ahead.
            streamReader = new StreamReader(m_MemoryStream, encoding);
            slpErrCode = InitImportOpProd(streamReader, out var table, out var aOut, out var ex);
            if (ex != null)
            {
                throw ex;
            }

            ArrayList arrayList = new ArrayList();
            ArrayList aOut2 = null;
            ArrayList aOut3 = null;
            ArrayList arrayList2 = new ArrayList();
            m_nErrorLineNo = 0;
            m_sErrorLine = string.Empty;
            try
            {
                if (slpErrCode == SlpErrCode.OK)
                {
                    slpErrCode = ReadImportLines(streamReader, ref arrayList, ref aOut2, ref aOut3, ref arrayList2, out var ex2);
                    if (ex2 != null)
                    {
                        throw ex2;
                    }
                }
            }
            catch (TextImportException ex3)
            {
                // Both catches set the layout message before rethrowing, so the outer catch keeps
                // it and does not use the exception text.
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
                slpErrCode = m_SlpClient.SubmitRecordAddsIzProd(m_nImportProd, aOut, arrayList, arrayList2, out aModifiedRecords, out aDeletedRecords);
            }
        }
        catch (Exception ex4)
        {
            // A failure after an error code is already set keeps that code, so the log shows the
            // first failure.
            if (slpErrCode == SlpErrCode.OK)
            {
                slpErrCode = SlpErrCode.OperationNotAllowed;
            }

            SlpClient.m_EventLog.LogException(ex4);
            // Messages set earlier in this call take priority over the exception text.
            if (string.IsNullOrEmpty(m_sErrorMsg))
            {
                m_sErrorMsg = ex4.Message;
            }
        }
        finally
        {
            // Both the reader and the uploaded stream are closed on every path, so the stream
            // cannot be imported a second time.
            streamReader?.Close();
            m_MemoryStream?.Close();
        }

        if (slpErrCode == SlpErrCode.OK)
        {
            // On success the submit call has filled both out lists, so the counts can be read
            // here.
            string message = string.Format(ResourceManage.GetString("LogTextImportDone"), aModifiedRecords.Count, aDeletedRecords.Count);
            SlpClient.m_EventLog.LogMessage(message);
        }

        if (slpErrCode != 0)
        {
            string message2 = string.Format(ResourceManage.GetString("LogTextImportError"), SlpUtils.GetErrorMessage(slpErrCode));
            SlpClient.m_EventLog.LogError(message2);
            if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
            {
                SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
            }
        }

        return slpErrCode;
    }
}
