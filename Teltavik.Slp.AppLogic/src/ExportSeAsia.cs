/*
 * Exports scale database tables to a text file in three ways: a price change (the price zone
 * table, or the price columns of the PLU table), a PLU export and a message export. Each public Do
 * method checks that the client supports the table and fetches it. It then logs the start, builds
 * a list of SlpDbFieldExtend columns and creates the output file with an encoding chosen by
 * country version. Table, columns and writer go to the ExportProgressShow dialog, and the file is
 * closed only after that modal dialog returns. Failures become an SlpErrCode, are logged, and
 * their text is kept in m_sErrorMsg.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
using Teltavik.Slp.Resource;
using System.Data;
using System.Collections;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Keeps no state between exports besides the error text; each Do call sets up its own table
    /// references, field list and file.
    /// </summary>
    public class ExportSeAsia
    {
        #region Member Variables

        /// <summary>
        /// Used for the support checks, the table lookups, the user name in the log text and server
        /// logging; it is also handed on to the progress dialog.
        /// </summary>
        public SlpClient m_SlpClient;
        /// <summary>
        /// Supplies the output path, the price-zone switch and the numeric table id that is cast to
        /// SlpDataTableId; the same object is passed on to the dialog.
        /// </summary>
        public SlpSetupExport m_ExportSettings;

        /// <summary>
        /// Assigned only in the catch blocks, from the message of the most recent failed export; a
        /// later successful export leaves it as it was.
        /// </summary>
        public string m_sErrorMsg = "";

        #endregion

        #region Constructors

        public ExportSeAsia(SlpClient slpClient, SlpSetupExport exportSettings)
        {
            m_SlpClient = slpClient;
            m_ExportSettings = exportSettings;
        }

        #endregion

        #region Price Change Export

        /// <summary>
        /// Exports prices from the price zone table when m_bPriceZone is set, otherwise from the
        /// PLU table. Returns OperationNotSupported before any logging or file work if the chosen
        /// table cannot be updated, InternalSoftError when any later step throws, and otherwise the
        /// result of WriteDataToFile.
        /// </summary>
        public SlpErrCode DoExportPriceChange(ExportProgressShow progress)
        {
            #region Type Check

            if (m_ExportSettings.m_bPriceZone)
            {
                if (!m_SlpClient.IsDataUpdateSupported(SlpDataTableId.PriceZone))
                {
                    return SlpErrCode.OperationNotSupported;
                }
            }
            else
            {
                if (!m_SlpClient.IsDataUpdateSupported(SlpDataTableId.PLU))
                {
                    return SlpErrCode.OperationNotSupported;
                }
            }

            #endregion

            // Stays OK unless WriteDataToFile returns something else; the catch block uses this to
            // recognise an exception that happened before any result was set.
            SlpErrCode nErrCode = SlpErrCode.OK;

            string sLog = "";
            FileStream file = null;
            StreamWriter streamWriter = null;

            SlpDbTable table1 = null;
            SlpDbTable table2 = null;

            ArrayList aDbFieldList = null;

            try
            {
                // Exactly one of table1 and table2 is filled here, and
                // IniPriceChangeExportFieldList picks its columns by which one is non-null.
                if (m_ExportSettings.m_bPriceZone)
                {
                    table2 = m_SlpClient.GetTable(SlpDataTableId.PriceZone);
                    if (table2 == null)
                    {
                        throw new Exception(string.Format(
                                "m_SlpClient.GetTable({0}) returned null",
                                (int)SlpDataTableId.PriceZone));
                    }

                    // The resource text is formatted with three arguments in order: user name,
                    // table name and output path.
                    sLog = ResourceManage.GetString("LogTextExport");
                    sLog = string.Format(
                        sLog,
                        m_SlpClient.m_sUserName,
                        SlpUtils.GetSlpDataTableName(SlpDataTableId.PriceZone),
                        m_ExportSettings.m_sFilePath);
                    SlpClient.m_EventLog.LogMessage(sLog);
                    m_SlpClient.WriteServerLog(sLog);
                }
                else
                {
                    table1 = m_SlpClient.GetTable(SlpDataTableId.PLU);
                    if (table1 == null)
                    {
                        throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)SlpDataTableId.PLU));
                    }

                    sLog = ResourceManage.GetString("LogTextExport");
                    sLog = string.Format(
                        sLog,
                        m_SlpClient.m_sUserName,
                        SlpUtils.GetSlpDataTableName(SlpDataTableId.PLU),
                        m_ExportSettings.m_sFilePath);
                    SlpClient.m_EventLog.LogMessage(sLog);
                    m_SlpClient.WriteServerLog(sLog);
                }

                // The price zone table goes first and the PLU table second, matching the parameter
                // order of the field-list builder.
                IniPriceChangeExportFieldList(table2, table1, out aDbFieldList);

                // An empty list means the table gave no usable columns, for example a PLU table
                // without Plu_No and UnitPrice; this fails the export before the output file is
                // created.
                if (aDbFieldList.Count <= 0)
                {
                    throw new Exception(string.Format("Initialization field list is failed {0}", aDbFieldList.Count));
                }

                // FileMode.Create truncates any existing file at this path, so a failure after
                // this point leaves an empty or partly written file.
                file = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write);
                // The encoding depends on the country version in the general settings, so the same
                // data can produce different bytes on differently configured installations.
                Encoding enc = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                streamWriter = new StreamWriter(file, enc);

                // table2 (price zone or null) becomes WriteDataToFile's table1 and table1 (PLU or
                // null) its table2, so the dialog receives the price zone table in its table1
                // slot.
                nErrCode = WriteDataToFile(table2, table1, aDbFieldList, streamWriter, progress);
            }
            catch (Exception e)
            {
                // An exception thrown before WriteDataToFile returns leaves nErrCode at OK, so it
                // is mapped to InternalSoftError and the failure is not reported as success.
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                // The writer is closed first so buffered text reaches the file; the separate file
                // check still releases the handle when the StreamWriter constructor itself threw.
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (file != null)
                {
                    file.Close();
                }
            }

            // The early OperationNotSupported return skips this block, so only failures inside the
            // try are logged here, together with the text for the error code.
            if (nErrCode != SlpErrCode.OK)
            {
                sLog = ResourceManage.GetString("LogTextExportError");
                sLog = string.Format(sLog, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);
            }

            return nErrCode;
        }

        /// <summary>
        /// Builds the price-change columns from whichever table is non-null. With a price zone
        /// table, every column except FieldId is taken in table order; otherwise only Plu_No and
        /// UnitPrice are taken from the PLU table, also in table order. Each entry copies name,
        /// type, field id, size and column index and is tagged with its source table id. One of the
        /// two tables must be non-null, because the PLU branch dereferences its argument.
        /// </summary>
        private void IniPriceChangeExportFieldList(SlpDbTable _PriceZoneTable, SlpDbTable _PluTable, out ArrayList _FieldList)
        {
            _FieldList = new ArrayList();
            _FieldList.Clear();

            SlpDbFieldExtend fieldExtend = null;
            SlpDbField field = null;

            //price band table
            if (_PriceZoneTable != null)
            {
                for (int i = 0; i < _PriceZoneTable.m_aFields.Count; i++)
                {
                    field = (SlpDbField)_PriceZoneTable.m_aFields[i];
                    if (field.m_sName == "FieldId")//skip "FieldId" column
                    {
                        continue;
                    }
                    fieldExtend = new SlpDbFieldExtend(field.m_sName, field.m_nType, field.m_nFieldId, field.m_nSize);

                    fieldExtend.m_nColumnIdx = field.m_nColumnIdx;
                    fieldExtend.m_nDataTableId = SlpDataTableId.PriceZone;

                    _FieldList.Add(fieldExtend);
                }
            }
            else
            {
                for (int i = 0; i < _PluTable.m_aFields.Count; i++)
                {
                    field = (SlpDbField)_PluTable.m_aFields[i];

                    // Name matching is exact and case-sensitive, and the two columns come out in
                    // the table's field order, not in the order of this test.
                    if (field.m_sName == "Plu_No" || field.m_sName == "UnitPrice")
                    {
                        fieldExtend = new SlpDbFieldExtend(field.m_sName, field.m_nType, field.m_nFieldId, field.m_nSize);

                        fieldExtend.m_nColumnIdx = field.m_nColumnIdx;
                        fieldExtend.m_nDataTableId = SlpDataTableId.PLU;

                        _FieldList.Add(fieldExtend);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the export to the progress dialog by filling its public fields and showing it
        /// modally; this method writes nothing itself, so rows reach the file only through the
        /// dialog. It returns OK whatever the dialog did, so the caller's error code reflects only
        /// failures before this point.
        /// </summary>
        private SlpErrCode WriteDataToFile(SlpDbTable table1, SlpDbTable table2, ArrayList _FieldList,
            StreamWriter streamWriter, ExportProgressShow progress)
        {
            // All of these fields must be set before ShowDialog, because the dialog runs with
            // whatever values they hold when it opens.
            progress.m_bIsSeAsiaExport = true;
            progress.m_ExportSettings = m_ExportSettings;
            progress.m_StreamWriter = streamWriter;
            // table1 receives the caller's first argument, which is the price zone table or the
            // single exported table; table2 is the PLU table in a PLU price change and null in
            // every other case.
            progress.table1 = table1;
            progress.table2 = table2;
            progress.m_SlpClient = this.m_SlpClient;
            progress.m_aDbFieldList = _FieldList;

            // Blocks until the dialog closes, and the callers close the writer and file right
            // after that, so all writing must finish before the dialog closes.
            progress.ShowDialog();

            return SlpErrCode.OK;
        }

        #endregion

        #region PLU EXPORT

        /// <summary>
        /// Exports the table selected by m_nExportData using a fixed set of PLU columns. The flow
        /// matches the price change, but there is a single table and WriteDataToFile's table2 is
        /// null.
        /// </summary>
        public SlpErrCode DoExportPLU(ExportProgressShow progress)
        {
            #region Type Check
            // The numeric setting is cast to SlpDataTableId and reused unchanged for the support
            // check, the table lookup, the logged table name and the field tagging.
            if (!m_SlpClient.IsDataUpdateSupported((SlpDataTableId)m_ExportSettings.m_nExportData))
            {
                return SlpErrCode.OperationNotSupported;
            }
            #endregion

            SlpErrCode nErrCode = SlpErrCode.OK;

            string sLog = "";
            FileStream file = null;
            StreamWriter streamWriter = null;

            SlpDbTable table1 = null;

            ArrayList aDbFieldList = null;

            try
            {
                table1 = m_SlpClient.GetTable((SlpDataTableId)m_ExportSettings.m_nExportData);

                if (table1 == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
                }

                sLog = ResourceManage.GetString("LogTextExport");
                sLog = string.Format(
                    sLog,
                    m_SlpClient.m_sUserName,
                    SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),
                    m_ExportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);

                IniPluExportFieldList(table1, out aDbFieldList);

                // If the table has none of the listed field ids, the list is empty and the export
                // fails here with InternalSoftError before the file is opened.
                if (aDbFieldList.Count <= 0)
                {
                    throw new Exception(string.Format("Initialization field list is failed {0}", aDbFieldList.Count));
                }

                file = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write);
                Encoding enc = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                streamWriter = new StreamWriter(file, enc);

                nErrCode = WriteDataToFile(table1, null, aDbFieldList, streamWriter, progress);
            }
            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (file != null)
                {
                    file.Close();
                }
            }

            if (nErrCode != SlpErrCode.OK)
            {
                sLog = ResourceManage.GetString("LogTextExportError");
                sLog = string.Format(sLog, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);
            }

            return nErrCode;
        }

        #endregion

        #region MESSAGE EXPORT

        /// <summary>
        /// Follows the same flow as DoExportPLU but builds its columns with
        /// IniMessageExportFieldList, so every column of the selected table except DescLen is
        /// passed on.
        /// </summary>
        public SlpErrCode DoExportMessage(ExportProgressShow progress)
        {
            #region Type Check
            if (!m_SlpClient.IsDataUpdateSupported((SlpDataTableId)m_ExportSettings.m_nExportData))
            {
                return SlpErrCode.OperationNotSupported;
            }
            #endregion

            SlpErrCode nErrCode = SlpErrCode.OK;

            string sLog = "";
            FileStream file = null;
            StreamWriter streamWriter = null;

            SlpDbTable table1 = null;

            ArrayList aDbFieldList = null;

            try
            {
                table1 = m_SlpClient.GetTable((SlpDataTableId)m_ExportSettings.m_nExportData);

                if (table1 == null)
                {
                    throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", m_ExportSettings.m_nExportData));
                }

                sLog = ResourceManage.GetString("LogTextExport");
                sLog = string.Format(
                    sLog,
                    m_SlpClient.m_sUserName,
                    SlpUtils.GetSlpDataTableName((SlpDataTableId)m_ExportSettings.m_nExportData),
                    m_ExportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);

                IniMessageExportFieldList(table1, out aDbFieldList);

                if (aDbFieldList.Count <= 0)
                {
                    throw new Exception(string.Format("Initialization field list is failed {0}", aDbFieldList.Count));
                }

                file = new FileStream(m_ExportSettings.m_sFilePath, FileMode.Create, FileAccess.Write, FileShare.Write);
                Encoding enc = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                streamWriter = new StreamWriter(file, enc);

                nErrCode = WriteDataToFile(table1, null, aDbFieldList, streamWriter, progress);
            }
            catch (Exception e)
            {
                if (nErrCode == SlpErrCode.OK)
                {
                    nErrCode = SlpErrCode.InternalSoftError;
                }
                SlpClient.m_EventLog.LogException(e);
                m_sErrorMsg = e.Message;
            }
            finally
            {
                if (streamWriter != null)
                {
                    streamWriter.Close();
                }
                if (file != null)
                {
                    file.Close();
                }
            }

            if (nErrCode != SlpErrCode.OK)
            {
                sLog = ResourceManage.GetString("LogTextExportError");
                sLog = string.Format(sLog, SlpUtils.GetErrorMessage(nErrCode));
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);
            }

            return nErrCode;
        }

        /// <summary>
        /// Takes every column of the given table in table order and skips only the one named
        /// DescLen. Each entry is tagged with the table id from the settings rather than one read
        /// from the table object.
        /// </summary>
        private void IniMessageExportFieldList(SlpDbTable _MessageTable, out ArrayList _FieldList)
        {
            _FieldList = new ArrayList();
            _FieldList.Clear();

            SlpDbFieldExtend fieldExtend = null;
            SlpDbField field = null;

            for (int i = 0; i < _MessageTable.m_aFields.Count; i++)
            {
                field = (SlpDbField)_MessageTable.m_aFields[i];

                if (field.m_sName == "DescLen")
                {
                    continue;
                }

                fieldExtend = new SlpDbFieldExtend(field.m_sName, field.m_nType, field.m_nFieldId, field.m_nSize);

                fieldExtend.m_nColumnIdx = field.m_nColumnIdx;
                fieldExtend.m_nDataTableId = (SlpDataTableId)m_ExportSettings.m_nExportData;

                _FieldList.Add(fieldExtend);
            }
        }

        /// <summary>
        /// Picks PLU columns by field id in the fixed order of the list below, so that list, not
        /// the table, decides the column order. Ids the table lacks are silently left out; for a
        /// table holding only ids 2 and 0, in that order, the result is 0 then 2.
        /// </summary>
        private void IniPluExportFieldList(SlpDbTable _PluTable, out ArrayList _FieldList)
        {
            _FieldList = new ArrayList();
            _FieldList.Clear();

            SlpDbFieldExtend fieldExtend = null;
            SlpDbField field = null;

            // The ints are boxed into the ArrayList, and foreach unboxes each one back to int for
            // the comparison. Order matters: for example, id 62 is placed before 42 wherever the
            // two sit in the table.
            foreach (int fieldId in new ArrayList() 
            {
                    0, 2, 62, 63, 64, 42, 65, 3, 66, 43,
                    4, 44, 5, 8, 46, 6, 47, 92, 91, 71,
                    72, 67, 89, 74, 77, 48, 7, 94
                })
            {
                // The inner scan does not stop at the first match, so a table with two fields
                // sharing one id would add both.
                for (int i = 0; i < _PluTable.m_aFields.Count; i++)
                {
                    field = (SlpDbField)_PluTable.m_aFields[i];

                    if (field.m_nFieldId == fieldId)
                    {
                        fieldExtend = new SlpDbFieldExtend(field.m_sName, field.m_nType, field.m_nFieldId, field.m_nSize);

                        fieldExtend.m_nColumnIdx = field.m_nColumnIdx;
                        fieldExtend.m_nDataTableId = (SlpDataTableId)m_ExportSettings.m_nExportData;

                        _FieldList.Add(fieldExtend);
                    }
                }
            }
        }

        #endregion
    }
}
