/*
 * Imports customer records from text, read from the memory stream given to the constructor or else
 * from the configured file, into the client's customer table, and can then send the changed
 * records to scales. DoCustomerImport drives the flow: it picks a text encoding, opens the source,
 * and calls InitImportOp, which builds the column-to-field map from a title line or from the fixed
 * customer field range. It then reads the data lines through the base class, submits them and logs
 * the outcome. Failures are kept in shared members (error message, line number, line text) and
 * reported as an SlpErrCode rather than thrown to the caller.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;

using Teltavik.Slp.Resource;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

namespace Teltavik.Slp.AppLogic
{
    /// <summary>
    /// Customer import from text
    /// </summary>
    public class TextImportCustomer : TextImport
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="slpClient"></param>
        /// <param name="importSettings"></param>
        /// <param name="ms"> MemoryStream </param>
        public TextImportCustomer(SlpClient slpClient, SlpSetupImport importSettings, MemoryStream ms)
            :base(slpClient, importSettings)
        {
            // When this stream is non-null it is used instead of the file path, and the backup and
            // move settings are skipped; the import closes its reader, which also closes this
            // stream, so it serves one import only.
            m_MemoryStream = ms;
        }

        /// <summary>
        /// Get database table for SlpDataTableId
        /// </summary>
        /// <param name="nTableId"></param>
        /// <returns></returns>
        private SlpDbTable GetDbTable(SlpDataTableId nTableId)
        {
            // Throws instead of returning null, so callers can use the table without a check.
            SlpDbTable table = m_SlpClient.GetTable(nTableId);
            if (table == null)
            {
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
            }

            return table;
        }
        
        /// <summary>
        /// Text Import
        /// </summary>
        /// <param name="progress"></param>
        /// <param name="nReqId"></param>
        /// <param name="aModifiedRecords"></param>
        /// <param name="aDeletedRecords"></param>
        /// <param name="bSplitCmd"> if true the commmand can be multi data.
        /// False is the command has only one data row.
        /// <param name="scalelist"> the scale list.
        /// <param name="cmdlist"> the command list.
        /// <returns></returns>
        public SlpErrCode DoCustomerImport(ImportProgressShow progress,
                           out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords,
                           bool bSplitCmd, out ArrayList scalelist, out ArrayList cmdlist)
        {
            // Starts as OK so the outer catch can tell whether a specific code, such as
            // FileNotExist, was already set before an exception; only an OK status is replaced by
            // TextFormatError.
            SlpErrCode s = SlpErrCode.OK;
            string sLogMsg;
            FileStream fs = null;
            StreamReader streamReader = null;
            SlpDbTable slpTable = null;
            // All out values are set before the first return, so callers always get them;
            // scalelist and cmdlist stay empty lists, not null, when nothing is sent.
            aModifiedRecords = null;
            aDeletedRecords = null;
            nReqId = -1;
            scalelist = new ArrayList();
            cmdlist = new ArrayList();
            // Set first because SubmitRecordUpdates and the GetTable error message read
            // m_nImportData.
            m_nImportData = SlpDataTableId.Customer;
            // This return comes before the try block, so an unsupported table writes no error log
            // entry.
            if (!m_SlpClient.IsDataUpdateSupported(SlpDataTableId.Customer))
            {
                return SlpErrCode.InvalidTableName;
            }
            try
            {
                Encoding textEnCode = null;
               
                // UTF-8 wins if both settings are on, then Unicode (UTF-16), else the code page
                // tied to the configured country version.
                if (SlpUtils.IsExportImportByUTF8())
                {
                    textEnCode = Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    textEnCode = Encoding.Unicode;
                }
                else
                {
                    textEnCode = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                if (m_MemoryStream != null)
                {
                    streamReader = new StreamReader(m_MemoryStream, textEnCode);
                }
                else
                {
                    if (!File.Exists(m_ImportSettings.m_sFilePath))
                    {
                        s = SlpErrCode.FileNotExist;
                        // s is set before throwing so the outer catch keeps FileNotExist instead
                        // of TextFormatError.
                        throw new Exception(SlpUtils.GetErrorMessage(s));
                    }

                    string sFilePath = m_ImportSettings.m_sFilePath;

                    // The backup name splits at the first dot and inserts a 14-digit year, month,
                    // day, hour, minute and second stamp, e.g. cust.txt becomes cust_ plus the
                    // stamp plus .txt, and a.b.txt keeps .b.txt as its type; two imports in the
                    // same second overwrite one backup.
                    if(m_ImportSettings.m_bIsBackupFile)
                    {
                        string sBakDir = string.Empty;
                        if (SlpApp.theApp.m_bIsLiteVersion)
                            sBakDir = Path.GetDirectoryName(Application.ExecutablePath) + "\\Backup\\ImportedFile";
                        else
                            sBakDir = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + "ImportedFile";

                        if(!Directory.Exists(sBakDir))
                            Directory.CreateDirectory(sBakDir);

                        string sFilename = Path.GetFileName(sFilePath);
                        string sFirstName = sFilename.Substring(0, sFilename.IndexOf(".")) + "_";
                        string sType = sFilename.Substring(sFilename.IndexOf("."), sFilename.Length - sFilename.IndexOf(".")) ;
                        File.Copy(sFilePath, sBakDir + "\\" + sFirstName + System.DateTime.Now.Year.ToString()
                            + System.DateTime.Now.Month.ToString("00") + System.DateTime.Now.Day.ToString("00") + System.DateTime.Now.Hour.ToString("00")
                            + System.DateTime.Now.Minute.ToString("00") + System.DateTime.Now.Second.ToString("00") + sType, true);
                    }

                    // The file is copied, overwriting any earlier copy, into a Temp folder at the
                    // root of the system drive, and reading continues from that copy; the original
                    // file is not removed here.
                    if(m_ImportSettings.m_bIsMoveFile)
                    {
                        string sRenameDir = Environment.SystemDirectory.Substring(0, 1) + @":\Temp";
                        if(!Directory.Exists(sRenameDir))
                            Directory.CreateDirectory(sRenameDir);

                        sRenameDir = sRenameDir + "\\" + Path.GetFileName(sFilePath);

                        File.Copy(sFilePath, sRenameDir, true);

                        sFilePath = sRenameDir;
                    }

                    // FileShare.Read lets other readers open the file during the import but
                    // refuses writers.
                    fs = new FileStream(sFilePath,
                                FileMode.Open, FileAccess.Read, FileShare.Read);
                    streamReader = new StreamReader(fs, textEnCode);
                }

                ArrayList aFields, aRecords;
                ArrayList aStoreIds;
                ArrayList aAppearanceIds;
                ArrayList aPluAccounts;
                TextImportException e;

                aRecords = new ArrayList();
                aStoreIds = new ArrayList();
                // Appearance and PLU account lists start as null and are handed to ReadImportLines
                // by reference.
                aAppearanceIds = null;
                aPluAccounts = null;
                try
                {
                    // InitImportOp fetches its own table; slpTable is passed by value and so stays
                    // null in this method.
                    s = InitImportOp(streamReader, slpTable, out aFields, out e);
                    // Format problems come back through e instead of being thrown; rethrowing them
                    // sends them to the catch below, which records the failing line.
                    if (e != null)
                        throw e;
                    if (s == SlpErrCode.OK)
                    {
                        s = ReadImportLines(streamReader, ref aRecords, ref aAppearanceIds, ref aPluAccounts, ref aStoreIds, out e);
                        if (e != null)
                            throw e;
                    }
                }
                catch (TextImportException ex)
                {
                    // The layout message and line details are kept for the error log at the end;
                    // the rethrow reaches the outer catch, which turns an OK status into
                    // TextFormatError.
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    m_nErrorLineNo = ex.CurrentLineNo;
                    m_sErrorLine = ex.CurrentLine;
                    throw;
                }
                catch (Exception)
                {
                    m_sErrorMsg = ResourceManage.GetString("The import data does not comply with the file layout standards. Import aborted.");
                    throw;
                }

                if (s == SlpErrCode.OK)
                {
                    // aFields holds the field ids in the same order as the values of each record,
                    // as built by InitImportOp.
                    s = m_SlpClient.SubmitRecordUpdates(m_nImportData, aFields, aRecords, null, null, aStoreIds, progress,
                                       out aModifiedRecords, out aDeletedRecords);
                }
                
                if (s == SlpErrCode.OK && m_ImportSettings.m_bSendToScales)
                {
                    ArrayList aScaleIds = new ArrayList();

                    // An empty scale id list is passed, so the choice of target scales is left to
                    // SendToScales.
                    s = SendToScales(aModifiedRecords, aScaleIds, out nReqId, bSplitCmd, out scalelist, out cmdlist);
                }

                if (s == SlpErrCode.OK)
                {
                    sLogMsg = ResourceManage.GetString("LogTextImportDone");
                    // The done message is formatted with the modified and deleted record counts.
                    sLogMsg = string.Format(sLogMsg, aModifiedRecords.Count, aDeletedRecords.Count);
                    SlpClient.m_EventLog.LogMessage(sLogMsg);
                }
            }
            catch (Exception e)
            {
                if (s == SlpErrCode.OK)
                {
                    s = SlpErrCode.TextFormatError;
                }
                SlpClient.m_EventLog.LogException(e);
                // A layout message set by the inner catches takes priority over the raw exception
                // text.
                if (string.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = e.Message;
                }
            }
            finally
            {
                // Closing the reader also closes the stream beneath it, whether that is the file
                // stream or the memory stream.
                if (streamReader != null)
                    streamReader.Close();
                if(fs!=null)
                    fs.Close();

                if (slpTable != null)
                    slpTable = null;
            }

            // Failures are logged both locally and to the server log; the offending line is added
            // only when the reader captured one.
            if (s != SlpErrCode.OK)
            {
                sLogMsg = ResourceManage.GetString("LogTextImportError");
                sLogMsg = string.Format(sLogMsg, SlpUtils.GetErrorMessage(s));
                SlpClient.m_EventLog.LogError(sLogMsg);
                m_SlpClient.WriteServerLog(sLogMsg);
                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }

            return s;
        }

        /// <summary>
        /// InitImportOp
        /// </summary>
        /// <param name="streamReader"></param>
        /// <param name="slpTable"></param>
        /// <param name="aRecordFieldIds"></param>
        /// <param name="e"></param>
        /// <returns></returns>
        private SlpErrCode InitImportOp(StreamReader streamReader, SlpDbTable slpTable, out ArrayList aRecordFieldIds, out TextImportException e)
        {
            SlpErrCode nSlpStatus = SlpErrCode.OK;
            string sLogMsg;
            aRecordFieldIds = new ArrayList();
            e = null;


            // Always reads the Customer table, whatever the import data id holds.
            slpTable = m_SlpClient.GetTable(SlpDataTableId.Customer);
            if (slpTable == null)
            {
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
            }

            // Must run before ReadImportLines, because with column titles on it consumes the first
            // line of the reader.
            nSlpStatus = DefineImportFields(streamReader, slpTable);
            if (nSlpStatus != SlpErrCode.OK)
            {
                e = new TextImportException(string.Format("Error determining text import data fields: {0}", SlpUtils.GetErrorMessage(nSlpStatus)));
                return nSlpStatus;
            }

            string exMsg;
            nSlpStatus = CheckImportFields(out exMsg);
            if (nSlpStatus != SlpErrCode.OK)
            {
                e = new TextImportException(exMsg);
                return nSlpStatus;
            }

            sLogMsg = ResourceManage.GetString("LogTextImport");
            sLogMsg = string.Format(sLogMsg, m_SlpClient.m_sUserName,
                           SlpUtils.GetSlpDataTableName(SlpDataTableId.Customer), m_ImportSettings.m_sFilePath);
            SlpClient.m_EventLog.LogMessage(sLogMsg);

            // -1 means no RECNO_CUSTOMER column; otherwise it is the index within the data field
            // list, not the file column. For example, with columns unknown, CUSTOMER_NO, command,
            // RECNO, the list becomes [CUSTOMER_NO, RECNO] and the index is 1.
            m_nRecNoIdx = -1;
            aRecordFieldIds = new ArrayList();
            foreach (ImportField f in m_aImpFields)
            {
                // Null placeholders for unknown titles and entries that are not data fields are
                // skipped, so record values must follow this reduced order.
                if (f != null && f.IsDataField)
                {
                    aRecordFieldIds.Add(f.m_DbField.m_nFieldId);
                    if (f.m_DbField.m_nFieldId == SlpDataFieldId.RECNO_CUSTOMER)
                    {
                        m_nRecNoIdx = aRecordFieldIds.Count - 1;
                    }
                }
            }
            // A file with no usable data column is rejected as a format error.
            if (aRecordFieldIds.Count == 0)
            {
                nSlpStatus = SlpErrCode.TextFormatError;
                e = new TextImportException(SlpUtils.GetErrorMessage(nSlpStatus));
            }
            return nSlpStatus;
        }

        /// <summary>
        /// Define Import Fields
        /// </summary>
        /// <returns></returns>
        private SlpErrCode DefineImportFields(StreamReader streamReader, SlpDbTable slpTable)
        {
            int i, j;
            string str;
            bool bFound = false;
            SlpDbField dbField = null;
            m_aImpFields.Clear();
            
            // With titles on, columns map by header name; otherwise every customer field is
            // expected in a fixed order.
            if (m_ImportSettings.m_bColumnTitles)
            {
                str = (string)streamReader.ReadLine();
                // An empty source leaves no fields defined; InitImportOp then finds no data field
                // and rejects it.
                if (str == null)
                    return SlpErrCode.OK;

                ImportField impField = null;
                char[] achLine = str.ToCharArray();
                ArrayList aColumnStart, aColumnLength;
                if (!ParseLine(achLine, out aColumnStart, out aColumnLength))
                {
                    return SlpErrCode.TextFormatError;
                }

                for (i = 0; i < aColumnStart.Count; i++)
                {
                    // Each title is the slice of the header between the start and length that
                    // ParseLine reported.
                    str = new String(achLine, (int)aColumnStart[i], (int)aColumnLength[i]);
                    bFound = false;

                    // A command title is matched first, so the field-name loop below does not run
                    // for it.
                    if (IsCommandTitle(str))
                        bFound = true;

                    // The title is uppercased and compared to each enum member name, so
                    // "customer_no" matches CUSTOMER_NO; the enum value is also used as the index
                    // into the table's field list, so both must keep the same order.
                    for (j = (int)SlpApp.CUSTOMER_FIELDS.CUSTOMER_NO; !bFound && j <= (int)SlpApp.CUSTOMER_FIELDS.DEPOSIT; j++)
                    {
                        if (((SlpApp.CUSTOMER_FIELDS)j).ToString() == str.ToUpper())
                        {
                            bFound = true;
                            dbField = (SlpDbField)slpTable.m_aFields[j];
                            break;
                        }
                    }
                    if (bFound)
                    {
                        impField = new ImportField();
                        if (IsCommandTitle(str))
                        {
                            impField.m_bIsCommand = true;
                        }
                        else
                        {
                            impField.m_DbField = dbField;
                            impField.m_SlpField = GetSlpFieldDef(dbField.m_nFieldId);
                        }
                        m_aImpFields.Add(impField);
                    }
                    else
                    {
                        // The null placeholder keeps each entry at the same position as its file
                        // column.
                        m_aImpFields.Add(null);  // field not used
                    }
                }
            }
            else
            {
                // Without titles, each field from CUSTOMER_NO to DEPOSIT is expected, in enum
                // order, as the file's columns.
                for (i = (int)SlpApp.CUSTOMER_FIELDS.CUSTOMER_NO; i <= (int)SlpApp.CUSTOMER_FIELDS.DEPOSIT; i++)
                {
                    dbField = (SlpDbField)slpTable.m_aFields[i];
                    ImportField impField = new ImportField();
                    impField.m_DbField = dbField;
                    impField.m_SlpField = GetSlpFieldDef(dbField.m_nFieldId);
                    m_aImpFields.Add(impField);
                }
            }
            return SlpErrCode.OK;
        }
    }
}
