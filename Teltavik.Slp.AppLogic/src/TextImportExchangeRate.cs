/*
 * Imports exchange-rate records from a text file into the ExchangeRate table and can then push
 * them to the scales. DoExchangeRateImport checks the file and can back it up or copy it. It opens
 * the file with the configured encoding, builds the field list through InitFields, skips the first
 * line and passes the rest to ReadImportLines, which turns each line into a three-value record.
 * The records are submitted as updates using the field IDs from GetDbTableFieldIdList, and a scale
 * send request follows when configured. Errors at any stage reach one outer catch that sets the
 * return code and m_sErrorMsg, and a closing block logs the failure with the offending line when
 * known.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using Teltavik.Slp.Utils;
using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Resource;
using System.Windows.Forms;

namespace Teltavik.Slp.AppLogic
{
	/// <summary>
	/// Works through members declared in TextImport (client, settings, import field list, error
	/// message and error line), adding only the exchange-rate handling.
	/// </summary>
	public class TextImportExchangeRate : TextImport
	{
        /// <summary>
        /// Stores the given stream in m_MemoryStream next to the client and settings set up by the
        /// base class.
        /// </summary>
        public TextImportExchangeRate(SlpClient slpClient, SlpSetupImport importSettings, System.IO.MemoryStream ms)
            : base(slpClient, importSettings)
        {
            this.m_MemoryStream = ms;
        }

        /// <summary>
        /// Throws instead of returning null, so callers can use the table without checking; inside
        /// DoExchangeRateImport the exception lands in the outer catch.
        /// </summary>
        private SlpDbTable GetDbTable(SlpDataTableId nTableId)
        {
            SlpDbTable table = m_SlpClient.GetTable(nTableId);
            if (table == null)
            {
                throw new Exception(string.Format("m_SlpClient.GetTable({0}) returned null", (int)m_nImportData));
            }
            return table;
        }

        /// <summary>
        /// Returns OK, an error code set along the way, or FileNotExist for any exception that left
        /// nRet at OK. The out values start as -1 and null so they are set on every early return.
        /// The two record lists are filled only when SubmitRecordUpdates runs, and nReqId only when
        /// a scale request is made.
        /// </summary>
        public SlpErrCode DoExchangeRateImport(out int nReqId, out ArrayList aModifiedRecords, out ArrayList aDeletedRecords)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            string sLog;
            FileStream fileStream = null;
            StreamReader streamReader = null;
            ArrayList ExchangeRateList = new ArrayList();
            ArrayList recordIDs = new ArrayList();
            SlpDbTable ExchangeRateTable = null;
            aModifiedRecords = null;
            aDeletedRecords = null;
            nReqId = -1;

            try
            {
                // A missing file sets TextFormatError before throwing, so the outer catch keeps
                // that code instead of using FileNotExist.
                if (!File.Exists(m_ImportSettings.m_sFilePath))
                {
                    nRet = SlpErrCode.TextFormatError;
                    throw new System.Exception(SlpUtils.GetErrorMessage(nRet));
                }

                TextImportException lastChanceException;

                string sFilePath = m_ImportSettings.m_sFilePath;

                //backup the import file
                if (m_ImportSettings.m_bIsBackupFile)
                {
                    string sBackUpFolderPath = string.Empty;
                    // Lite installs keep backups under the executable's folder; others use the
                    // configured backup directory. Both use an ImportedFile subfolder.
                    if(SlpApp.theApp.m_bIsLiteVersion)
                    {
                        sBackUpFolderPath = Path.GetDirectoryName(Application.ExecutablePath) + @"\Backup\ImportedFile";
                    }
                    else
                    {
                        sBackUpFolderPath = SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir + Path.DirectorySeparatorChar + @"ImportedFile";
                    }
                    if (!Directory.Exists(sBackUpFolderPath))
                    {
                        Directory.CreateDirectory(sBackUpFolderPath);
                    }
                    // The backup name puts a timestamp to the second before the extension, e.g.
                    // rates.txt becomes rates_ plus yyyyMMddHHmmss plus .txt. Two imports within
                    // the same second share a name, and the overwrite flag on File.Copy keeps only
                    // the later copy.
                    string sFileName = string.Format("{0}_{1}{2}", Path.GetFileNameWithoutExtension(sFilePath), DateTime.Now.ToString("yyyyMMddHHmmss"), Path.GetExtension(sFilePath));
                    string sBackUpFilePath = Path.Combine(sBackUpFolderPath, sFileName);
                    SlpClient.m_EventLog.LogMessage(string.Format("Back up the import file. ({0})", sBackUpFilePath));

                    File.Copy(sFilePath, sBackUpFilePath, true);
                }


                if (m_ImportSettings.m_bIsMoveFile)
                {
                    //copy the import file to the Temp folder on the system drive
                    string sSystemTemp = Environment.SystemDirectory.Substring(0, 1) + ":\\Temp";
                    // The folder is Temp on the drive letter of the system directory, e.g. a
                    // system directory on drive C gives C:\Temp.
                    if (!Directory.Exists(sSystemTemp))
                    {
                        Directory.CreateDirectory(sSystemTemp);
                    }
                    sSystemTemp = sSystemTemp + "\\" + Path.GetFileName(sFilePath);
                    File.Copy(sFilePath, sSystemTemp, true);
                    sFilePath = sSystemTemp;
                }


                // FileShare.Read lets other readers open the file while the import holds it.
                fileStream = new FileStream(m_ImportSettings.m_sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);

                // UTF-8 wins over Unicode (UTF-16) when both options report true; if neither does,
                // the encoding follows the country version setting.
                Encoding encoding = null;
                if (SlpUtils.IsExportImportByUTF8())
                {
                    encoding = System.Text.Encoding.UTF8;
                }
                else if (SlpUtils.IsExportImportByUniCode())
                {
                    encoding = System.Text.Encoding.Unicode;
                }
                else
                {
                    encoding = SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                }

                streamReader = new StreamReader(fileStream, encoding);

                // InitFields has to run before ReadImportLines, which reaches into m_aImpFields by
                // position.
                ExchangeRateTable = GetDbTable(SlpDataTableId.ExchangeRate);
                InitFields(ExchangeRateTable);

                sLog = ResourceManage.GetString("LogTextImport");
                sLog = string.Format(sLog, m_SlpClient.m_sUserName, SlpUtils.GetSlpDataTableName(m_nImportData), m_ImportSettings.m_sFilePath);
                SlpClient.m_EventLog.LogMessage(sLog);
                m_SlpClient.WriteServerLog(sLog);

                // The first line is read and discarded, so data starts on the second line. An
                // empty file returns OK with nothing imported, and the finally block still closes
                // the streams.
                string sBuf = streamReader.ReadLine();
                if (sBuf == null)
                {
                    return SlpErrCode.OK;
                }

                ArrayList recordIDValues = new ArrayList();
                ArrayList priceZones = null;
                ArrayList values = new ArrayList();
                // Error position is reset so the final error log reports only a line found in this
                // import.
                m_nErrorLineNo = 0;
                m_sErrorLine = string.Empty;
                try
                {
                    if (nRet == SlpErrCode.OK)
                    {
                        // Read exchange rate data from the import file
                        nRet = ReadImportLines(streamReader, ref priceZones, ref values, ref ExchangeRateList, out lastChanceException);
                        if (lastChanceException != null)
                        {
                            throw lastChanceException;
                        }
                    }
                }
                catch (TextImportException ex)
                {
                    // A TextImportException carries the failing line number and text, which are
                    // kept for the error log at the end. Both handlers rethrow so the outer catch
                    // sets the return code.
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
                // When the first data line is empty or absent, the list stays empty and OK is
                // returned without submitting anything.
                if (ExchangeRateList.Count == 0)
                {
                    return nRet;
                }
                else
                {
                    // The order REC_NO, EXCHANGERATE, DECIMALPOSITION matches the three values
                    // ReadImportLines puts in each record.
                    recordIDs = GetDbTableFieldIdList(SlpDataTableId.ExchangeRate);
                    if ((nRet == SlpErrCode.OK) && (ExchangeRateList.Count > 0))
                    {
                        ArrayList recOpTypeArray = new ArrayList();
                        // Every record is sent as an Update, including lines whose operation was
                        // Delete; those carry the values "1", "0", "0".
                        for (int i = 0; i < ExchangeRateList.Count; i++)
                        {
                            recOpTypeArray.Add(DataOpType.Update);
                        }


                        if ((nRet == SlpErrCode.OK) && (ExchangeRateList.Count > 0))
                        {
                            // priceZones is still null here, as ReadImportLines does not assign
                            // it.
                            nRet = m_SlpClient.SubmitRecordUpdates(SlpDataTableId.ExchangeRate, recordIDs, ExchangeRateList, priceZones, recOpTypeArray, null,
                                                                   out aModifiedRecords, out aDeletedRecords);
                        }

                        if ((nRet == SlpErrCode.OK) && m_ImportSettings.m_bSendToScales && (aModifiedRecords.Count > 0))
                        {
                            ArrayList aScaleCommands = new ArrayList();
                            // Queues one send command for the ExchangeRate table; the request ID
                            // comes back through nReqId.
                            SlpScaleCmd ScaleCmd = new SlpScaleCmd(SlpScaleOp.slpScaleOpSend, (int)SlpDataTableId.ExchangeRate, 1, 99);
                            aScaleCommands.Add(ScaleCmd);
                            nRet = m_SlpClient.RequestScaleOp(null, aScaleCommands, out nReqId);
                        }

                        // Write log information on success
                        if (nRet == SlpErrCode.OK)
                        {
                            sLog = ResourceManage.GetString("LogTextImportDone");
                            sLog = string.Format(sLog, aModifiedRecords.Count, aDeletedRecords.Count);
                            SlpClient.m_EventLog.LogMessage(sLog);
                            m_SlpClient.WriteServerLog(sLog);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a failure that did not already set an error code becomes FileNotExist, and
                // a message set by the inner handlers is kept over ex.Message.
                if (nRet == SlpErrCode.OK)
                {
                    nRet = SlpErrCode.FileNotExist;
                }
                SlpClient.m_EventLog.LogException(ex);

                if (string.IsNullOrEmpty(m_sErrorMsg))
                {
                    m_sErrorMsg = ex.Message;
                }
            }
            finally
            {
                // Closing happens here so it runs for early returns and exceptions alike.
                if (streamReader != null)
                {
                    streamReader.Close();
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (ExchangeRateTable != null)
                {
                    ExchangeRateTable = null;
                }
            }

            // Write log information on error
            if (nRet != SlpErrCode.OK)
            {
                sLog = ResourceManage.GetString("LogTextImportError");
                sLog = string.Format(sLog, SlpUtils.GetErrorMessage(nRet));
                SlpClient.m_EventLog.LogError(sLog);
                m_SlpClient.WriteServerLog(sLog);
                // The offending line is logged only when a parse error recorded its number or
                // text.
                if (!string.IsNullOrEmpty(m_sErrorLine) || m_nErrorLineNo > 0)
                {
                    SlpClient.m_EventLog.LogError(string.Format("Error Line: {0}: {1}", m_nErrorLineNo, m_sErrorLine));
                }
            }
            return nRet;
        }

        /// <summary>
        /// Rebuilds m_aImpFields with one ImportField per table field, in table order.
        /// ReadImportLines needs at least three entries, since it writes the record number, rate
        /// and decimal count through entries 0, 1 and 2.
        /// </summary>
        public void InitFields(SlpDbTable ExchangeRateTable)
        {
            this.m_aImpFields.Clear();
            foreach (SlpDbField it in ExchangeRateTable.m_aFields)
            {
                m_aImpFields.Add(new ImportField(it, ExchangeRateTable));
            }
        }

        /// <summary>
        /// Returns null for any table other than ExchangeRate.
        /// </summary>
        private ArrayList GetDbTableFieldIdList(SlpDataTableId nTableId)
        {
            ArrayList fieldIdList = new ArrayList();
            if (nTableId == SlpDataTableId.ExchangeRate)
            {
                fieldIdList.Add((int)SlpApp.EXCHANGERATE_FIELDS.REC_NO);
                fieldIdList.Add((int)SlpApp.EXCHANGERATE_FIELDS.EXCHANGERATE);
                fieldIdList.Add((int)SlpApp.EXCHANGERATE_FIELDS.DECIMALPOSITION);
            }
            else
            {
                fieldIdList = null;
            }

            return fieldIdList;
        }

        /// <summary>
        /// Reads lines until the end of the stream or the first empty line and returns OK when all
        /// of them parse. A parse failure returns TextFormatError and any other exception returns
        /// FileNotExist. In both cases e gets the line number and text instead of being thrown.
        /// Numbering starts after the line the caller already skipped, so the first data line is 1.
        /// </summary>
        private SlpErrCode ReadImportLines(StreamReader streamReader, ref ArrayList aPriceZones, ref ArrayList aOps, ref ArrayList ExchangeRateList, out TextImportException e)
        {
            SlpErrCode nRet = SlpErrCode.OK;
            char[] textLine;
            ArrayList aStarts;
            ArrayList aLengths;
            
            ImportField impField;
            ArrayList fieldList;
            int nPos;
            int iLineNo = 0;
            string readLine;
            string sValue;
            int decimalPlace;
            Teltavik.Slp.Setup.DataOpType opType;
            ArrayList crrencyList = new ArrayList();


            e = null;

            readLine = streamReader.ReadLine();
            iLineNo++;
            while ((readLine != null) && (readLine != ""))
            {
                try
                {
                    textLine = readLine.ToCharArray();

                    // ParseLine fills the start positions and lengths of the line's fields; nPos
                    // then walks through them.
                    if (!this.ParseLine(textLine, out aStarts, out aLengths))
                    {
                        nRet = SlpErrCode.TextFormatError;
                        e = new TextImportException(SlpUtils.GetErrorMessage(nRet), iLineNo, readLine);
                        return nRet;
                    }
                    nPos = 0;

                    // The configured operation applies unless the first import field is a command
                    // column. In that case its value picks the operation and uses up the first
                    // position.
                    opType = m_ImportSettings.m_TextImportOpType;

                    //find the operation
                    impField = (ImportField)m_aImpFields[0];
                    if ((impField != null) && impField.m_bIsCommand)
                    {
                        sValue = GetStringValue(ref nPos, textLine, aStarts, aLengths, null);
                        opType = GetOperation(sValue, opType);
                    }
                    fieldList = new ArrayList();
                    decimalPlace = 0;
                    // Stops when either the parsed positions or the import fields run out.
                    for (; (nPos < aStarts.Count) && (nPos < m_aImpFields.Count); nPos++)
                    {
                        impField = (ImportField)m_aImpFields[nPos];
                        if (impField != null)
                        {
                            // Delete writes fixed values and leaves the loop, so the rest of the
                            // line is ignored.
                            if (opType == DataOpType.Delete)
                            {
                                this.AddToRecordValues(((ImportField)m_aImpFields[0]), "1", ref fieldList);
                                this.AddToRecordValues(((ImportField)m_aImpFields[1]), "0", ref fieldList);
                                this.AddToRecordValues(((ImportField)m_aImpFields[2]), "0", ref fieldList);
                                break;
                            }

                            sValue = GetStringValue(ref nPos, textLine, aStarts, aLengths, fieldList);

                            // Decimal places count the characters after the first dot, e.g.
                            // "1.2345" has the dot at index 1 and length 6, giving 6 - 2 = 4, and
                            // the stored rate becomes "12345". A value with no dot, or one
                            // starting with a dot, gets 0.
                            if (sValue.IndexOf(".") <= 0)
                            {
                                decimalPlace = 0;
                            }
                            else
                            {
                                decimalPlace = sValue.Length - (sValue.IndexOf(".") + 1);
                            }
                            // Each data field appends a full triple, but only the first three
                            // entries of fieldList are used below.
                            if (impField.IsDataField)
                            {
                                this.AddToRecordValues(((ImportField)m_aImpFields[0]), "1", ref fieldList);
                                this.AddToRecordValues(((ImportField)m_aImpFields[1]), sValue.Replace(".", ""), ref fieldList);
                                this.AddToRecordValues(((ImportField)m_aImpFields[2]), decimalPlace.ToString(), ref fieldList);
                            }
                        }
                    }

                    ArrayList tempList = new ArrayList();
                    // Records are kept only the first time their first value appears, so later
                    // lines with the same value are dropped. If fieldList holds fewer than three
                    // entries, indexing throws and the catch reports this line.
                    if (!crrencyList.Contains(fieldList[0]))
                    {
                        tempList.Add(fieldList[0]);
                        tempList.Add(fieldList[1]);
                        tempList.Add(fieldList[2]);
                        crrencyList.Add(fieldList[0]);
                    }
                    if (tempList.Count != 0)
                    {
                        ExchangeRateList.Add(tempList);
                    }


                    readLine = streamReader.ReadLine();
                    iLineNo++;
                }
                catch (Exception ex)
                {
                    // Line number and text go into e so the caller can log them.
                    e = new TextImportException(SlpUtils.GetErrorMessage(SlpErrCode.FileNotExist), ex, iLineNo, readLine);
                    return SlpErrCode.FileNotExist;
                }

            }//while
            return nRet;
        }

	}
}
