/*
 * Writes item and price data for electronic shelf labels as text exchange files, and can also poll
 * for result files. ExportFile reads the per-database INI into a PricerEslIniData and takes one
 * four-digit sequence number under a static lock. It then runs I1FileOpe to write the update and
 * delete data files, R7FileOpe to start timers that watch for the matching result files, and
 * M1FileOpe to write message files that point at the data and result paths. Each I1 and M1 file is
 * written in a work folder, copied to the send folder named in the INI, and then removed from the
 * work folder. I1 files are also copied into a dated backup folder that is pruned of old entries.
 * All logging goes through one static error log created by the first SlpPricerESL instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Threading;
using System.Timers;

using Teltavik.Slp;
using Teltavik.Slp.Setup;
using System.ServiceProcess;

using Timer = System.Timers.Timer;

namespace Teltavik.Slp.Utils
{
    /// <summary>
    /// One instance serves one database id and re-reads its INI on every ExportFile call. The
    /// sequence counter lives on SlpApp.theApp and the error log is static, so both are shared by
    /// all instances.
    /// </summary>
    public class SlpPricerESL
    {
        /// <summary>
        /// Subfolder of the application work directory where I1 and M1 files are written before
        /// being copied to their send folders. I1FileOpe.DoExport creates it when missing, and
        /// M1FileOpe relies on that having happened earlier in the same export.
        /// </summary>
        private const string PRICER_WORK_DIR_NAME = "PricerEsl_Work";
        /// <summary>
        /// Subfolder under the configured general backup directory that receives dated copies of I1
        /// files. In the lite version BackupFile uses the work directory's Backup folder instead.
        /// </summary>
        private const string PRICER_BACKUP_DIR_NAME = "PricerESL";
        private const string PRICER_ESL_LOG_NAME = "PricerErrorLog.txt";

        /// <summary>
        /// {0} takes UPDATE or DELETE and {1} the four-digit sequence number, so sequence 42 gives
        /// SLPUPDATE0042.i1 and SLPDELETE0042.i1. The .m1 and .r7 formats follow the same pattern,
        /// so the files of one export share a stem.
        /// </summary>
        private const string FILENAME_FORMAT_I1 = "SLP{0}{1}.i1";
        private const string FILENAME_FORMAT_M1 = "SLP{0}{1}.m1";
        private const string FILENAME_FORMAT_R7 = "SLP{0}{1}.r7";

        /// <summary>
        /// Backup files whose embedded date lies more than this many days before now are deleted by
        /// DeleteOldPfiFiles.
        /// </summary>
        private const int KEEP_DAYS = 8;
        /// <summary>
        /// Highest sequence number. Once the counter reaches it, the next export starts again at 1,
        /// which keeps the number within the four digits of the "0000" format.
        /// </summary>
        private const int MAX_SEQ = 9999;

        /// <summary>
        /// Result passed between the export steps; only OK lets ExportFile go on to the next step
        /// and finally return true.
        /// </summary>
        public enum ErrCode
        {
            OK,
            NotExistsIniFile,
            FailedDesignatedEncoding,
            FailedCertification,
            FailedExport
        }
        /// <summary>
        /// One item to export. The field initializers read default values from the PLU field setup
        /// on SlpApp.theApp, so that setup must be loaded before an instance is created.
        /// </summary>
        public class EslSendData
        {
            /// <summary>
            /// New items default to Update, so items to be removed need Delete set explicitly.
            /// I1FileOpe treats Add exactly like Update.
            /// </summary>
            private DataOpType m_nOpType = DataOpType.Update;
            public DataOpType OpType
            {
                get { return m_nOpType; }
                set { m_nOpType = value; }
            }

            private int m_nPluNo;
            public int PluNo
            {
                get { return m_nPluNo; }
                set { m_nPluNo = value; }
            }

            /// <summary>
            /// Held as text. Its default is the numeric default of setup field 92 converted to a
            /// string, and both I1 record builders derive the record's leading code from it.
            /// </summary>
            private string m_sPosCode = SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(92).m_nDefaultValue.ToString();
            public string PosCode
            {
                get { return m_sPosCode; }
                set { m_sPosCode = value; }
            }

            private byte m_nSaleMode = (byte)SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(2).m_nDefaultValue;
            public byte SaleMode
            {
                get { return m_nSaleMode; }
                set { m_nSaleMode = value; }
            }

            private int m_nFixPrice = (int)SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(63).m_nDefaultValue;
            public int FixPrice
            {
                get { return m_nFixPrice; }
                set { m_nFixPrice = value; }
            }

            /// <summary>
            /// Integer price. CreateUpdateText passes it, together with the decimal digits
            /// configured for field 62, to SlpConvert.Int2String to get the text written in the
            /// price item.
            /// </summary>
            private int m_nUnitPrice = (int)SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(62).m_nDefaultValue;
            public int UnitPrice
            {
                get { return m_nUnitPrice; }
                set { m_nUnitPrice = value; }
            }

            /// <summary>
            /// Before being written, it passes through SlpDescTextUtils.GetAsText and its CR-LF
            /// pairs are replaced by spaces, so one item stays on one line of the I1 file.
            /// </summary>
            private string m_sDescription = string.Empty;
            public string Description
            {
                get { return m_sDescription; }
                set { m_sDescription = value; }
            }

            /// <summary>
            /// Numeric key looked up in the value list of setup field 177 by GetEslDispPattern. The
            /// record carries the matching name, or an empty value when nothing matches.
            /// </summary>
            private int m_nEslDispPattern;
            public int EslDispPattern
            {
                get { return m_nEslDispPattern; }
                set { m_nEslDispPattern = value; }
            }

            public EslSendData()
            {
            }
        }

        /// <summary>
        /// Guards the read-and-advance of SlpApp.theApp.m_nSeqNoForPFI, so two concurrent
        /// ExportFile calls cannot both read the same value before either one advances it.
        /// </summary>
        private static object syncObject = new object();
        /// <summary>
        /// Shared by every instance and used directly by the nested classes. It stays null until
        /// the first SlpPricerESL constructor runs.
        /// </summary>
        private static SlpEventLog m_PricerErrLog = null;
        /// <summary>
        /// Filled by ReadINI at the start of each ExportFile and handed to the three file operation
        /// objects, which only read it.
        /// </summary>
        PricerEslIniData m_IniData = new PricerEslIniData();
        /// <summary>
        /// Selects the INI file, whose name embeds this id.
        /// </summary>
        private int m_nDbId;

        /// <summary>
        /// Creating the static log here means the nested classes, which are reached only through an
        /// instance's ExportFile, can assume it exists.
        /// </summary>
        public SlpPricerESL(int nDbId)
        {
            m_nDbId = nDbId;
            if (m_PricerErrLog == null)
            {
                m_PricerErrLog = new SlpEventLog(PRICER_ESL_LOG_NAME, -1, SlpLogKeepType.MaxSize);
                
            }
        }

        /// <summary>
        /// Returns true only when both the I1 step and the M1 step report OK. The R7 watch runs on
        /// timers after this method returns, and its outcome only reaches the log. A null or empty
        /// list returns false without reading the INI or using a sequence number. Exceptions that
        /// escape the steps are logged and give false.
        /// </summary>
        public bool ExportFile(List<EslSendData> dataList)
        {
            bool bResult = false;

            I1FileOpe iFileOpe = null;
            M1FileOpe mFileOpe = null;
            R7FileOpe rFileOpe = null;
        
            if (dataList == null || dataList.Count == 0)
            {
                return false;
            }

            // A missing INI stops the export. Other read failures are logged inside ReadINI, which
            // then returns OK with default values, so the export continues on defaults.
            ErrCode nIniRet = m_IniData.ReadINI(m_nDbId);
            if (nIniRet == ErrCode.NotExistsIniFile)
            {
                m_PricerErrLog.LogMessage("Not found ini file: " + string.Format("PricerESL_{0}.ini", m_nDbId.ToString()));
                return false;
            }

            try
            {
                // All three operations are built from the same counter value before it is
                // advanced, so their I1, M1 and R7 names share one sequence number. Example:
                // counter 42 gives files ending in 0042 and leaves 43; counter 9999 gives 9999 and
                // resets the counter to 1.
                lock (syncObject)
                {
                    iFileOpe = new I1FileOpe(SlpApp.theApp.m_nSeqNoForPFI, m_IniData);
                    mFileOpe = new M1FileOpe(SlpApp.theApp.m_nSeqNoForPFI, m_IniData);
                    rFileOpe = new R7FileOpe(SlpApp.theApp.m_nSeqNoForPFI, m_IniData);

                    if (SlpApp.theApp.m_nSeqNoForPFI >= MAX_SEQ)
                    {
                        SlpApp.theApp.m_nSeqNoForPFI = 1;
                    }
                    else
                    {
                        ++SlpApp.theApp.m_nSeqNoForPFI;
                    }
                }

                // The I1 step sets IsUpdFileExported and IsDelFileExported. These flags decide
                // which result files are watched and which message files are written, so this call
                // must come first.
                nIniRet = iFileOpe.DoExport(dataList);
                if (nIniRet == ErrCode.OK)
                {
                    // Watching starts before the M1 message files are written, so polling is
                    // already running when they appear in the send folder. It runs only after the
                    // data files were written, and only when the INI enables it.
                    if (m_IniData.R7FileCheckEnabled)
                    {
                        rFileOpe.DoMonitoring(iFileOpe.IsUpdFileExported, iFileOpe.IsDelFileExported);
                    }
                    // Receives only the two flags and not the items; the message text is built
                    // from INI paths and the sequence number.
                    nIniRet = mFileOpe.DoExport(iFileOpe.IsUpdFileExported, iFileOpe.IsDelFileExported);
                }
                // A failure in either step leaves bResult false, and files already copied to a
                // send folder stay where they are.
                if (nIniRet == ErrCode.OK)
                {
                    bResult = true;
                }
            }
            catch (Exception e)
            {
                // Catches failures outside the step methods, such as building the operation
                // objects; the method then returns false.
                m_PricerErrLog.LogException(e);
            }
            
            return bResult;
        }

        /// <summary>
        /// Turns the item list into two line-per-item data files, one for adds and updates and one
        /// for deletes, both named with the sequence number given to the constructor.
        /// </summary>
        private class I1FileOpe
        {
            private PricerEslIniData m_PricerEslIniData;
            private string m_sSeqNo = string.Empty;

            /// <summary>
            /// Set only once a non-empty update file has been written in the work folder;
            /// ExportFile reads it after DoExport.
            /// </summary>
            public bool IsUpdFileExported
            {
                get;
                private set;
            }

            public bool IsDelFileExported
            {
                get;
                private set;
            }
            
            public I1FileOpe(int nSeqNo, PricerEslIniData iniData)
            {
                // Formatted once, so every name this object builds uses the same four digits; for
                // example, 7 becomes 0007.
                m_sSeqNo = nSeqNo.ToString("0000");
                m_PricerEslIniData = iniData;

                IsUpdFileExported = false;
                IsDelFileExported = false;
            }

            /// <summary>
            /// Chooses the encoding, authenticates to the send folder and builds the lines, then
            /// writes the update file and the delete file. The first two phases return at once on
            /// failure with nothing written. The two write phases are independent: a failure on the
            /// update file still lets the delete file be tried, and either failure makes the result
            /// FailedExport.
            /// </summary>
            public ErrCode DoExport(List<EslSendData> dataList)
            {
                ErrCode nRetVal = ErrCode.OK;

                List<string> updTextList = new List<string>();
                List<string> delTextList = new List<string>();

                // The work path and the send path share the file name, so the copy keeps its name
                // under I1FileSendDirPath.
                string sWork = Path.Combine(SlpApp.theApp.m_sWorkDirectory, PRICER_WORK_DIR_NAME);
                string updFileName = string.Format(FILENAME_FORMAT_I1, "UPDATE", m_sSeqNo);
                string updBackupFilePath = Path.Combine(m_PricerEslIniData.I1FileSendDirPath, updFileName);
                string updWorkFilePath = Path.Combine(sWork, updFileName);

                string delFileName = string.Format(FILENAME_FORMAT_I1, "DELETE", m_sSeqNo);
                string delBackupFilePath = Path.Combine(m_PricerEslIniData.I1FileSendDirPath, delFileName);
                string delWorkFilePath = Path.Combine(sWork, delFileName);

                FileStream fileStream;
                StreamWriter streamWriter;
                
                // UTF8 is only a starting value. An encoding name from the INI that the runtime
                // does not know makes GetEncoding throw, and the export ends with
                // FailedDesignatedEncoding before any file work.
                Encoding enc = Encoding.UTF8;
                try
                {
                    enc = Encoding.GetEncoding(m_PricerEslIniData.PFIEncodingType);
                }
                catch
                {
                    m_PricerErrLog.LogError("[SeqNo=" + m_sSeqNo + "] Designation of the encoding includes an error.");
                    return ErrCode.FailedDesignatedEncoding;
                }

                try
                {
                    if (!Directory.Exists(sWork))
                    {
                        Directory.CreateDirectory(sWork);
                    }

                    // A nonzero result is treated as a Win32 error code: it is logged as text, and
                    // the export stops before any item is converted.
                    int nRes = SlpUtils.NetworkAuthentication(m_PricerEslIniData.I1FileSendDirPath,
                                                  m_PricerEslIniData.LoginUser, m_PricerEslIniData.LoginPassword);
                    if (nRes != 0)
                    {
                        m_PricerErrLog.LogMessage(SlpUtils.GetWin32ErrorMessage(nRes));
                        return ErrCode.FailedCertification;
                    }
                    
                    // Add and Update share the update file, and other operation types are dropped.
                    // An item whose builder returns empty, because the code could not be derived
                    // or an exception occurred, has already been logged there and is skipped, so
                    // one bad item does not stop the rest.
                    foreach (EslSendData data in dataList)
                    {   
                        string sText = string.Empty;
                        switch (data.OpType)
                        {
                            case DataOpType.Add:
                            case DataOpType.Update:
                                sText = CreateUpdateText(data);
                                if (string.IsNullOrEmpty(sText))
                                {
                                    continue;
                                }
                                updTextList.Add(sText);
                                break;
                            case DataOpType.Delete:
                                sText = CreateDeleteText(data);
                                if (string.IsNullOrEmpty(sText))
                                {
                                    continue;
                                }
                                delTextList.Add(sText);
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[SeqNo=" + m_sSeqNo + "] Export Failed.");
                    return ErrCode.FailedExport;
                }

                // PFI-I1の更新ファイル出力
                try
                {
                    // With no update lines, no file is created and IsUpdFileExported stays false,
                    // so no update message or update result watch follows.
                    if (updTextList.Count > 0)
                    {
                        // CreateNew throws if a work file with this name is still present; that
                        // lands in the catch below and gives FailedExport.
                        using (fileStream = new FileStream(updWorkFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                        {
                            using (streamWriter = new StreamWriter(fileStream, enc))
                            {
                                foreach (string sLine in updTextList)
                                {
                                    streamWriter.WriteLine(sLine);
                                }
                                // Set inside the writer block, before the copy to the send folder.
                                // If the copy then throws, the flag stays true, but the
                                // FailedExport result keeps ExportFile from going on to the watch
                                // and message steps.
                                IsUpdFileExported = true;
                            }
                        }
                        if (File.Exists(updWorkFilePath))
                        {
                            // The work file still exists after this copy, so the finally block can
                            // back it up before deleting it.
                            SlpUtils.CopyFile(updWorkFilePath, updBackupFilePath, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    nRetVal = ErrCode.FailedExport;
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + updFileName + "] Export Failed.");
                }
                finally
                {
                    // Runs on success and on failure alike: whatever reached the work folder is
                    // copied to the dated backup and then removed, so this name is gone from the
                    // work folder before the next export.
                    if (File.Exists(updWorkFilePath))
                    {
                        BackupFile(updWorkFilePath);
                        SlpUtils.DeleteFile(updWorkFilePath);
                    }
                }

                // PFI-I1の削除ファイル出力
                try
                {
                    // Same steps as the update file, using the delete lines, file names and flag.
                    if (delTextList.Count > 0)
                    {
                        using (fileStream = new FileStream(delWorkFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                        {
                            using (streamWriter = new StreamWriter(fileStream, enc))
                            {
                                foreach (string sLine in delTextList)
                                {
                                    streamWriter.WriteLine(sLine);
                                }
                                IsDelFileExported = true;
                            }
                        }
                        if (File.Exists(delWorkFilePath))
                        {
                            SlpUtils.CopyFile(delWorkFilePath, delBackupFilePath, true);
                        }
                    }
                }
                catch (Exception e)
                {
                    nRetVal = ErrCode.FailedExport;
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + delFileName + "] Export Failed.");
                }
                finally
                {
                    if (File.Exists(delWorkFilePath))
                    {
                        BackupFile(delWorkFilePath);
                        SlpUtils.DeleteFile(delWorkFilePath);
                    }
                }
                return nRetVal;
            }

            /// <summary>
            /// Builds one update record as space-separated groups: a fixed 0001 and the derived
            /// code, then five items, each written as field number, a 0 and the value wrapped in
            /// the INI delimiter, with a closing comma. With the default INI a record reads 0001
            /// &lt;code&gt; 121 0 |&lt;pattern&gt;| 7 0 |&lt;desc&gt;| 45 0 |&lt;price&gt;| 101 0
            /// |&lt;plu&gt;| 102 0 |&lt;poscode&gt;|, and any failure returns an empty string.
            /// </summary>
            private string CreateUpdateText(EslSendData sendData)
            {
                string sResult = string.Empty;
                string sFileName = string.Format(FILENAME_FORMAT_I1, "UPDATE", m_sSeqNo);

                try
                {
                    // An empty result from SlpUtils.SetModulus10Weight3 means no code could be
                    // derived. The item is logged with its PLU number and PosCode, and DoExport
                    // skips it.
                    string econCode = SlpUtils.SetModulus10Weight3(sendData.PosCode);
                    if (string.IsNullOrEmpty(econCode))
                    {
                        m_PricerErrLog.LogMessage("[" + sFileName + "] Create EAN Code failed. Plu_No = " + sendData.PluNo.ToString()
                                + ", PosCode = " + sendData.PosCode.ToString());
                        return sResult;
                    }

                    // CR-LF pairs become spaces because each record is written with one WriteLine
                    // and must stay on one line.
                    string sDesc = SlpDescTextUtils.GetAsText(sendData.Description);
                    sDesc = sDesc.Replace("\r\n", " ");

                    int nUprice = sendData.UnitPrice;
                    int nDecimalDigits = SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(62).m_nDecPtDigits;
                    string sUnitPrice = SlpConvert.Int2String(nUprice, nDecimalDigits);

                    StringBuilder sb = new StringBuilder();
                    sb.Append("0001");
                    sb.Append(" ");
                    sb.Append(econCode);
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFINumIPF);
                    sb.Append(" ");
                    sb.Append("0"); //Kind of value(value of delimiter)
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(GetEslDispPattern(sendData.EslDispPattern));
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFINumDesc);
                    sb.Append(" ");
                    sb.Append("0"); //Kind of value(value of delimiter)
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(sDesc);
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFINumUnitPrice);
                    sb.Append(" ");
                    sb.Append("0"); //Kind of value(value of delimiter)
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(sUnitPrice);
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFINumPluNo);
                    sb.Append(" ");
                    sb.Append("0"); //Kind of value(value of delimiter)
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(sendData.PluNo.ToString());
                    sb.Append(m_PricerEslIniData.PFIDelimeter);
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFINumPosCode);
                    sb.Append(" ");
                    sb.Append("0"); //Kind of value(value of delimiter)
                    sb.Append(" ");
                    sb.Append(m_PricerEslIniData.PFIDelimeter);//ここまで項目
                    // The last item carries the PosCode as given, while the leading group carries
                    // the code derived from it.
                    sb.Append(sendData.PosCode);
                    sb.Append(m_PricerEslIniData.PFIDelimeter);//項目1（PosCode）設定終了
                    sb.Append(",");//ここまでレコード設定

                    sResult = sb.ToString();
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + sFileName + "] Create export data failed. Plu_No = " + sendData.PluNo.ToString()
                                            + ", PosCode = " + sendData.PosCode);
                }

                return sResult;
            }

            /// <summary>
            /// A delete record holds only the 0001 group and the derived code followed by a comma,
            /// e.g. 0001 &lt;code&gt;,. On failure it returns empty, and DoExport skips the item.
            /// </summary>
            private string CreateDeleteText(EslSendData sendData)
            {
                string sResult = string.Empty;
                string sFileName = string.Format(FILENAME_FORMAT_I1, "DELETE", m_sSeqNo);

                try
                {
                    string econCode = SlpUtils.SetModulus10Weight3(sendData.PosCode);
                    if (string.IsNullOrEmpty(econCode))
                    {
                        m_PricerErrLog.LogMessage("[" + sFileName + "] Create EAN Code failed. Plu_No = " + sendData.PluNo.ToString()
                            + ", PosCode = " + sendData.PosCode);
                        return sResult;
                    }

                    StringBuilder sb = new StringBuilder();
                    sb.Append("0001");
                    sb.Append(" ");
                    sb.Append(econCode);
                    sb.Append(",");
                    sResult = sb.ToString();
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + sFileName + "] Create export data failed. Plu_No = " + sendData.PluNo.ToString()
                                            + ", PosCode = " + sendData.PosCode);
                }
                return sResult;
            }

            /// <summary>
            /// Maps the item's number to a name from the value list of setup field 177. When the
            /// field has no value list, or has no entry for that number, the record gets nothing
            /// between the two delimiters.
            /// </summary>
            private string GetEslDispPattern(int nEslDispPattern)
            {
                string sEslDispPattern = string.Empty;
                SlpField slpField = SlpApp.theApp.theSetup.m_aPluFields.GetSlpField(177);
                if (slpField.HasValueList)
                {
                    SlpFieldValue slpFieldValue = slpField.GetValue(nEslDispPattern);
                    if (slpFieldValue != null)
                    {
                        sEslDispPattern = slpFieldValue.m_sName;
                    }
                }
                return sEslDispPattern;
            }

        }

        /// <summary>
        /// Writes one message file per exported data file. Each holds a single line naming the I1
        /// data file and the R7 result file, using the INI's I1FilePath and R7FilePath, which can
        /// differ from the send and receive folders used in this class.
        /// </summary>
        private class M1FileOpe
        {
            private PricerEslIniData m_PricerEslIniData;
            public string m_sSeqNo = string.Empty;

            public M1FileOpe(int nSeqNo, PricerEslIniData iniData)
            {
                m_sSeqNo = nSeqNo.ToString("0000");
                m_PricerEslIniData = iniData;
            }

            /// <summary>
            /// Authenticates to the M1 send folder, then writes the update message if an update
            /// data file was exported and the delete message if a delete data file was. The two are
            /// independent, and a failure in either gives FailedExport. Unlike the I1 files, these
            /// are written with Encoding.Default and are removed from the work folder without a
            /// backup copy.
            /// </summary>
            public ErrCode DoExport(bool bUpdFileExported, bool bDelFileExported)
            {
                ErrCode nRetVal = ErrCode.OK;

                string sWork = Path.Combine(SlpApp.theApp.m_sWorkDirectory, PRICER_WORK_DIR_NAME);

                string updFileName = string.Format(FILENAME_FORMAT_M1, "UPDATE", m_sSeqNo);
                string updBackupFilePath = Path.Combine(m_PricerEslIniData.M1FileSendDirPath, updFileName);
                string updWorkFilePath = Path.Combine(sWork, updFileName);

                string delFileName = string.Format(FILENAME_FORMAT_M1, "DELETE", m_sSeqNo);
                string delBackupFilePath = Path.Combine(m_PricerEslIniData.M1FileSendDirPath, delFileName);
                string delWorkFilePath = Path.Combine(sWork, updFileName);

                // A failure here stops both messages, while the data files already copied by
                // I1FileOpe stay in their send folder.
                int nRes = SlpUtils.NetworkAuthentication(m_PricerEslIniData.M1FileSendDirPath,
                                              m_PricerEslIniData.LoginUser, m_PricerEslIniData.LoginPassword);
                if (nRes != 0)
                {
                    m_PricerErrLog.LogMessage(SlpUtils.GetWin32ErrorMessage(nRes));
                    return ErrCode.FailedCertification;
                }

                // PFI-I1更新起動メッセージ発信
                try
                {
                    if (bUpdFileExported)
                    {
                        string sUpdText = CreateUpdateText();
                        if (!string.IsNullOrEmpty(sUpdText))
                        {
                            using (FileStream fileStream = new FileStream(updWorkFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                            {
                                using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                                {
                                    streamWriter.WriteLine(sUpdText);
                                }
                            }
                            if (File.Exists(updWorkFilePath))
                            {
                                SlpUtils.CopyFile(updWorkFilePath, updBackupFilePath, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    nRetVal = ErrCode.FailedExport;
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + updFileName + "] Export Failed.");
                }
                finally
                {
                    // Removes the work copy whether or not the copy to the send folder worked; the
                    // send folder keeps its own copy.
                    if (File.Exists(updWorkFilePath))
                    {
                        SlpUtils.DeleteFile(updWorkFilePath);
                    }
                }

                // PFI-I1更削除起動メッセージ発信
                try
                {
                    if (bDelFileExported)
                    {
                        string sDelText = CreateDeleteText();
                        if (!string.IsNullOrEmpty(sDelText))
                        {
                            using (FileStream fileStream = new FileStream(delWorkFilePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                            {
                                using (StreamWriter streamWriter = new StreamWriter(fileStream, Encoding.Default))
                                {
                                    streamWriter.WriteLine(sDelText);
                                }
                            }
                            if (File.Exists(delWorkFilePath))
                            {
                                SlpUtils.CopyFile(delWorkFilePath, delBackupFilePath, true);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    nRetVal = ErrCode.FailedExport;
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + delFileName + "] Export Failed.");
                }
                finally
                {
                    if (File.Exists(delWorkFilePath))
                    {
                        SlpUtils.DeleteFile(delWorkFilePath);
                    }
                }

                return nRetVal;
            }

            /// <summary>
            /// Builds UPDATE,0001,,&lt;I1 path&gt;,&lt;R7 path&gt;, where the field between the two
            /// commas after 0001 is left empty. With sequence 42 the paths end in SLPUPDATE0042.i1
            /// and SLPUPDATE0042.r7, the same names I1FileOpe writes and R7FileOpe watches.
            /// </summary>
            private string CreateUpdateText()
            {
                string sResult = string.Empty;
                string sFileName = string.Format(FILENAME_FORMAT_M1, "UPDATE", m_sSeqNo); 

                try
                {
                    string sI1FilePath = Path.Combine(m_PricerEslIniData.I1FilePath, string.Format(FILENAME_FORMAT_I1, "UPDATE", m_sSeqNo));
                    string sR7FilePath = Path.Combine(m_PricerEslIniData.R7FilePath, string.Format(FILENAME_FORMAT_R7, "UPDATE", m_sSeqNo));

                    StringBuilder sb = new StringBuilder();
                    sb.Append("UPDATE");
                    sb.Append(",");
                    sb.Append("0001");
                    sb.Append(",");
                    sb.Append(",");
                    sb.Append(sI1FilePath);
                    sb.Append(",");
                    sb.Append(sR7FilePath);
                    sResult = sb.ToString();
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + sFileName + "] Create export data failed.");
                }

                return sResult;
            }

            /// <summary>
            /// Same layout as the update message, with DELETE and the delete file names.
            /// </summary>
            private string CreateDeleteText()
            {
                string sResult = string.Empty;
                string sFileName = string.Format(FILENAME_FORMAT_M1, "DELETE", m_sSeqNo);

                try
                {
                    string sI1FilePath = Path.Combine(m_PricerEslIniData.I1FilePath, string.Format(FILENAME_FORMAT_I1, "DELETE", m_sSeqNo));
                    string sR7FilePath = Path.Combine(m_PricerEslIniData.R7FilePath, string.Format(FILENAME_FORMAT_R7, "DELETE", m_sSeqNo));

                    StringBuilder sb = new StringBuilder();
                    sb.Append("DELETE");
                    sb.Append(",");
                    sb.Append("0001");
                    sb.Append(",");
                    sb.Append(",");
                    sb.Append(sI1FilePath);
                    sb.Append(",");
                    sb.Append(sR7FilePath);
                    sResult = sb.ToString();
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + sFileName + "] Create export data failed.");
                }

                return sResult;
            }
        }

        /// <summary>
        /// Polls the receive folder on one-second timers for the result files of one export. Once a
        /// file appears, it reads the file, logs every line whose status is not accepted, and
        /// deletes it. The timers keep running after ExportFile returns, so results only reach the
        /// error log.
        /// </summary>
        private class R7FileOpe
        {
            private PricerEslIniData m_PricerEslIniData;
            /// <summary>
            /// One timer per direction, each with its own tick counter. A timer is created only
            /// when the matching data file was exported.
            /// </summary>
            private Timer m_UpdResultWatchTimer;
            private Timer m_DelResultWatchTimer;
            /// <summary>
            /// Ticks counted so far, compared with R7FileWatchTimeout to end the watch.
            /// </summary>
            private int m_nUpdWatchCount;
            private int m_nDelWatchCount;

            private string m_sSeqNo = string.Empty;
            private string m_sUpdResultFileName = string.Empty;
            private string m_sDelResultFileName = string.Empty;
            private string m_sUpdResultFilePath = string.Empty;
            private string m_sDelResultFilePath = string.Empty;
            private static object syncObject = new object();

            public R7FileOpe(int nSeqNo, PricerEslIniData iniData)
            {
                m_PricerEslIniData = iniData;
                m_sSeqNo = nSeqNo.ToString("0000");
                m_sUpdResultFileName = string.Format(FILENAME_FORMAT_R7, "UPDATE", m_sSeqNo);
                m_sDelResultFileName = string.Format(FILENAME_FORMAT_R7, "DELETE", m_sSeqNo);
                // Paths are fixed at construction from the INI read for this export, so later INI
                // edits do not change a watch that is already running.
                m_sUpdResultFilePath = Path.Combine(m_PricerEslIniData.R7FileReceivePath, m_sUpdResultFileName);
                m_sDelResultFilePath = Path.Combine(m_PricerEslIniData.R7FileReceivePath, m_sDelResultFileName);
            }

            /// <summary>
            /// On authentication failure nothing is watched, but the export itself goes on to the
            /// M1 step. The two timers are started independently.
            /// </summary>
            public void DoMonitoring(bool bUpdFileExported, bool bDelFileExported)
            {
                int nRes = SlpUtils.NetworkAuthentication(m_PricerEslIniData.R7FileReceivePath,
                                              m_PricerEslIniData.LoginUser, m_PricerEslIniData.LoginPassword);
                if (nRes != 0)
                {
                    m_PricerErrLog.LogMessage(SlpUtils.GetWin32ErrorMessage(nRes));
                    return;
                }

                try
                {
                    if (bUpdFileExported)
                    {
                        m_UpdResultWatchTimer = new Timer();
                        // Fires every second. The handler disables the timer while it works and
                        // re-enables it only to keep polling.
                        m_UpdResultWatchTimer.Interval = 1000;
                        m_UpdResultWatchTimer.Elapsed += new ElapsedEventHandler(m_UpdResultWatchTimer_Elapsed);
                        m_UpdResultWatchTimer.Enabled = true;
                    }
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + m_sUpdResultFileName + "] Receive result file failed: " + m_sUpdResultFilePath);
                }

                // Kept in its own try, so a failure starting the update watch still lets the
                // delete watch start.
                try
                {
                    if (bDelFileExported)
                    {
                        m_DelResultWatchTimer = new Timer();
                        m_DelResultWatchTimer.Interval = 1000;
                        m_DelResultWatchTimer.Elapsed += new ElapsedEventHandler(m_DelResultWatchTimer_Elapsed);
                        m_DelResultWatchTimer.Enabled = true;
                    }
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("[" + m_sDelResultFileName + "] Receive result file failed: " + m_sDelResultFilePath);
                }
            }

            /// <summary>
            /// Ends the watch when the file has been handled or when the tick count exceeds
            /// R7FileWatchTimeout; otherwise it re-arms. With the default 60, ticks 1 to 60 re-arm
            /// and tick 61 logs a timeout, about a minute after start plus any time spent waiting
            /// on a locked file.
            /// </summary>
            private void m_UpdResultWatchTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                // Disabled first because System.Timers.Timer raises Elapsed on thread-pool
                // threads, and another tick could otherwise start while this one is still reading.
                m_UpdResultWatchTimer.Enabled = false;
                m_nUpdWatchCount++;

                // True means the file was found and handled, including the case where it could not
                // be opened; false means it has not appeared yet.
                if (DoReceiveResult(m_sUpdResultFilePath, m_nUpdWatchCount))
                {
                    m_UpdResultWatchTimer.Elapsed -= new ElapsedEventHandler(m_UpdResultWatchTimer_Elapsed);
                    m_UpdResultWatchTimer.Close();
                    m_UpdResultWatchTimer.Dispose();
                }
                else
                {
                    if (m_nUpdWatchCount > m_PricerEslIniData.R7FileWatchTimeout)
                    {
                        m_PricerErrLog.LogMessage("[" + m_sUpdResultFileName + "] Receive timeout error: " + m_sUpdResultFilePath);
                        m_UpdResultWatchTimer.Elapsed -= new ElapsedEventHandler(m_UpdResultWatchTimer_Elapsed);
                        m_UpdResultWatchTimer.Close();
                        m_UpdResultWatchTimer.Dispose();
                    }
                    else
                    {
                        m_UpdResultWatchTimer.Enabled = true;
                    }
                }
            }

            /// <summary>
            /// Same polling rule as the update handler, for the delete result file.
            /// </summary>
            private void m_DelResultWatchTimer_Elapsed(object sender, ElapsedEventArgs e)
            {
                m_DelResultWatchTimer.Enabled = false;
                m_nDelWatchCount++;

                if (DoReceiveResult(m_sDelResultFilePath, m_nDelWatchCount))
                {
                    m_DelResultWatchTimer.Elapsed -= new ElapsedEventHandler(m_DelResultWatchTimer_Elapsed);
                    m_DelResultWatchTimer.Close();
                    m_DelResultWatchTimer.Dispose();
                }
                else
                {
                    if (m_nDelWatchCount > m_PricerEslIniData.R7FileWatchTimeout)
                    {
                        m_PricerErrLog.LogMessage("[" + m_sDelResultFileName + "] Receive timeout error: " + m_sDelResultFilePath);
                        m_DelResultWatchTimer.Elapsed -= new ElapsedEventHandler(m_UpdResultWatchTimer_Elapsed);
                        m_DelResultWatchTimer.Close();
                        m_DelResultWatchTimer.Dispose();
                    }
                    else
                    {
                        m_DelResultWatchTimer.Enabled = true;
                    }
                }
            }

            /// <summary>
            /// Returns false only while the file does not exist yet. Otherwise it tries up to ten
            /// times, one second apart, to open the file exclusively, checks every line, logs
            /// problems, deletes the file and returns true, so the caller stops polling even when
            /// the file could not be read. An exception is logged and also returns true.
            /// </summary>
            private bool DoReceiveResult(string sResultPath, int nWatchCount)
            {
                bool bIsRetry = false;
                bool bIsError = false;
                string sFileName = Path.GetFileName(sResultPath);
                FileStream fileStream = null;

                try
                {
                    if (File.Exists(sResultPath))
                    {
                        // File.Open either returns a stream or throws, so the loop ends on the
                        // first successful open. Ten failed attempts leave fileStream null after
                        // about ten seconds of sleeping.
                        for (int i = 0; i < 10; i++)
                        {
                            try
                            {
                                fileStream = File.Open(sResultPath, FileMode.Open, FileAccess.Read, FileShare.None);
                                if (fileStream != null)
                                {
                                    break;
                                }
                            }
                            catch
                            {
                                Thread.Sleep(1000);
                            }
                        }

                        if (fileStream != null)
                        {
                            using (StreamReader streamReader = new StreamReader(fileStream))
                            {
                                while (streamReader.Peek() >= 0)
                                {
                                    string sLine = streamReader.ReadLine();
                                    // A line needs at least 26 characters because the status is
                                    // the three characters at zero-based positions 23 to 25.
                                    // Shorter or empty lines are logged as format errors but do
                                    // not set bIsError.
                                    if (!string.IsNullOrEmpty(sLine) && sLine.Length >= 26)
                                    {
                                        string sStatus = sLine.Substring(23, 3);
                                        // A line whose status is neither of the two accepted codes
                                        // marks the file as failed. Reading continues, so every
                                        // failing line gets logged.
                                        if (sStatus != "E00" && sStatus != "E51")
                                        {
                                            bIsError = true;
                                            m_PricerErrLog.LogMessage("[" + sFileName + "] Status error: " + sLine);
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        m_PricerErrLog.LogMessage("[" + sFileName + "] Format error: " + sLine);
                                    }
                                }
                            }
                            if (bIsError)
                            {
                                // Names the data file by swapping the extension; for example,
                                // SLPUPDATE0042.r7 gives SLPUPDATE0042.i1.
                                m_PricerErrLog.LogMessage("The error I1 file: " + Path.GetFileNameWithoutExtension(sFileName) + ".i1");
                            }
                        }
                        else
                        {
                            m_PricerErrLog.LogMessage("[" + sFileName + "] Read timeout error: " + sResultPath);
                        }
                        // Set whether or not the file could be opened, so an unreadable result
                        // file also ends polling.
                        bIsRetry = true;
                    }
                }
                catch (Exception e)
                {
                    m_PricerErrLog.LogException(e);
                    bIsRetry = true;
                }
                finally
                {
                    if (fileStream != null)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }
                }

                // A handled result file is deleted so no later tick reads it again; a file that
                // never appeared is left alone.
                if (bIsRetry)
                {
                    SlpUtils.DeleteFile(sResultPath);
                }

                return bIsRetry;
            }
        }

        /// <summary>
        /// Settings for one export, read from a key = value INI file, with defaults for every key
        /// that is absent or has an empty value.
        /// </summary>
        private class PricerEslIniData
        {
            /// <summary>
            /// The placeholder takes the database id.
            /// </summary>
            public const string PRICER_ESL_INI_NAME = "PricerESL_{0}.ini";

            public string I1FileSendDirPath
            {
                get;
                private set;
            }

            public string M1FileSendDirPath
            {
                get;
                private set;
            }

            public string R7FileReceivePath
            {
                get;
                private set;
            }

            public string LoginUser
            {
                get;
                private set;
            }

            public string LoginPassword
            {
                get;
                private set;
            }

            public string I1FilePath
            {
                get;
                private set;
            }

            public string R7FilePath
            {
                get;
                private set;
            }

            /// <summary>
            /// Written before and after every value in an I1 update record.
            /// </summary>
            public string PFIDelimeter
            {
                get;
                private set;
            }

            /// <summary>
            /// Name passed to Encoding.GetEncoding for the I1 files; the M1 files do not use it.
            /// </summary>
            public string PFIEncodingType
            {
                get;
                private set;
            }

            public string PFINumIPF
            {
                get;
                private set;
            }

            public string PFINumDesc
            {
                get;
                private set;
            }

            public string PFINumUnitPrice
            {
                get;
                private set;
            }

            public string PFINumPluNo
            {
                get;
                private set;
            }

            public string PFINumPosCode
            {
                get;
                private set;
            }

            /// <summary>
            /// Only the exact value 1 in the INI turns result watching on.
            /// </summary>
            public bool R7FileCheckEnabled
            {
                get;
                private set;
            }

            /// <summary>
            /// Counted in watch ticks one second apart; the watch ends on the first tick whose
            /// count exceeds it.
            /// </summary>
            public int R7FileWatchTimeout
            {
                get;
                private set;
            }

            public PricerEslIniData()
            {
            }

            /// <summary>
            /// Looks for the file in the work directory and falls back to the install path.
            /// Defaults are applied first, and each recognised key overrides its value. Lines are
            /// trimmed; blank lines, lines starting with ;, and lines with no = or with = as the
            /// first character are skipped. Keys match case-insensitively, and the last occurrence
            /// wins. When no file is found it returns NotExistsIniFile and leaves the properties as
            /// they were.
            /// </summary>
            public ErrCode ReadINI(int nDbId)
            {
                ErrCode nRetVal = ErrCode.OK;

                string sFileName = string.Format(PRICER_ESL_INI_NAME, nDbId.ToString());
                string sPath = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sFileName);

                int value = 0;

                if (!System.IO.File.Exists(sPath))
                {
                    sPath = Path.Combine(SlpUtils.GetInstallPath(), sFileName);
                }

                try
                {
                    if (File.Exists(sPath))
                    {
                        // Defaults are reset on every read, so a key removed from the file goes
                        // back to its default instead of keeping a value from an earlier read.
                        SetDefaultValues();

                        // Read with Encoding.Default, the same encoding CreateDefaultIni writes
                        // with.
                        using (StreamReader streamReader = new StreamReader(sPath, Encoding.Default))
                        {
                            while (streamReader.Peek() >= 0)
                            {

                                // Peek >= 0 means more characters remain, so ReadLine returns a
                                // non-null line for Trim.
                                string _line = streamReader.ReadLine().Trim();

                                if (_line.Length == 0) continue;

                                if (_line.StartsWith(";")) continue;

                                // parameter?
                                int _i = _line.IndexOf('=');
                                if (_i > 0)
                                {
                                    string _temp = "";
                                    // The value is everything after the first =, trimmed; a line
                                    // ending in = leaves it empty, and every case below then
                                    // ignores the key. Example: "  pfiDelimeter = ;  " gives key
                                    // PFIDELIMETER and value ;.
                                    if ((_line.Length - (_i + 1)) > 0)
                                        _temp = _line.Substring(_i + 1, _line.Length - (_i + 1)).Trim();

                                    string _current = _line.Substring(0, _i).Trim().ToUpper();

                                    // Unknown keys fall through to default and are ignored.
                                    switch (_current)
                                    {
                                        case "I1FILESENDPATH":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                I1FileSendDirPath = _temp;
                                            }
                                            break;

                                        case "M1FILESENDPATH":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                M1FileSendDirPath = _temp;
                                            }
                                            break;

                                        case "R7FILERECEIVEPATH":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                R7FileReceivePath = _temp;
                                            }
                                            break;

                                        case "LOGINUSER":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                LoginUser = _temp;
                                            }
                                            break;

                                        case "LOGINPASSWORD":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                LoginPassword = _temp;
                                            }
                                            break;

                                        case "I1FILEPATH":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                I1FilePath = _temp;
                                            }
                                            break;

                                        case "R7FILEPATH":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                R7FilePath = _temp;
                                            }
                                            break;

                                        case "PFIDELIMETER":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFIDelimeter = _temp;
                                            }
                                            break;

                                        case "PFIENCODINGTYPE":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFIEncodingType = _temp;
                                            }
                                            break;

                                        case "PFINUM_IPF":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFINumIPF = _temp;
                                            }
                                            break;

                                        case "PFINUM_DESC":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFINumDesc = _temp;
                                            }
                                            break;

                                        case "PFINUM_UNITPRICE":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFINumUnitPrice = _temp;
                                            }
                                            break;

                                        case "PFINUM_PLUNO":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFINumPluNo = _temp;
                                            }
                                            break;

                                        case "PFINUM_POSCODE":
                                            if (!string.IsNullOrEmpty(_temp))
                                            {
                                                PFINumPosCode = _temp;
                                            }
                                            break;

                                        case "R7FILECHECKENABLED":
                                            // Any other value, such as 0 or true, leaves the flag
                                            // false.
                                            if (!string.IsNullOrEmpty(_temp) && _temp == "1")
                                            {
                                                R7FileCheckEnabled = true;
                                            }
                                            break;

                                        case "R7FILEWATCHTIMEOUT":
                                            // A value that is not an integer, such as abc, keeps
                                            // the value already set, which is 60 unless an earlier
                                            // line changed it.
                                            if (!string.IsNullOrEmpty(_temp) && int.TryParse(_temp, out value))
                                            {
                                                R7FileWatchTimeout = value;
                                            }
                                            break;

                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        nRetVal = ErrCode.NotExistsIniFile;
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and defaults replace any values parsed so far. The
                    // method still returns OK, so the export proceeds on defaults.
                    m_PricerErrLog.LogException(e);
                    m_PricerErrLog.LogMessage("Failed in the acquisition of INI file data. (" + sFileName + ")");
                    SetDefaultValues();
                }

                return nRetVal;
            }

            /// <summary>
            /// Values used when the INI leaves a key out or cannot be read; CreateDefaultIni writes
            /// these same values into its template.
            /// </summary>
            private void SetDefaultValues()
            {
                I1FileSendDirPath = @"C:\Pricer\PFIFiles\DataFiles";
                M1FileSendDirPath = @"C:\Pricer\PFIFiles\MessageFiles";
                R7FileReceivePath = @"C:\Pricer\PFIFiles\ResultFiles";
                LoginUser = string.Empty;
                LoginPassword = string.Empty;
                I1FilePath = @"C:\Pricer\PFIFiles\DataFiles";
                R7FilePath = @"C:\Pricer\PFIFiles\ResultFiles";
                PFIDelimeter = "|";
                PFIEncodingType = "UTF-8";
                PFINumIPF = "121";
                PFINumDesc = "7";
                PFINumUnitPrice = "45";
                PFINumPluNo = "101";
                PFINumPosCode = "102";
                R7FileCheckEnabled = false;
                R7FileWatchTimeout = 60;
            }

            /// <summary>
            /// Writes a template INI with the default values into the work directory, but only when
            /// no file exists there. An existing file is never overwritten, and a file in the
            /// install path is not checked. The keys match those ReadINI recognises once
            /// upper-cased; for example, PFINum_PLUNo becomes PFINUM_PLUNO. This also resets this
            /// object's properties to the defaults.
            /// </summary>
            public void CreateDefaultIni(int nDbId)
            {
                string sFileName = string.Format(PRICER_ESL_INI_NAME, nDbId.ToString());
                string sPath = Path.Combine(SlpApp.theApp.m_sWorkDirectory, sFileName);

                // Stays 0 with the current defaults, since SetDefaultValues turns result watching
                // off.
                string sCheckEnabled = "0";// default value

                if (!File.Exists(sPath))
                {
                    SetDefaultValues();

                    if(R7FileCheckEnabled)
                    {
                        sCheckEnabled = "1";
                    }

                    using (StreamWriter streamWriter = new StreamWriter(sPath, false, Encoding.Default))
                    {
                        streamWriter.WriteLine(";===================================================================================");
                        streamWriter.WriteLine("; Pricer ESL Settings for SLP-5");
                        streamWriter.WriteLine(";===================================================================================");
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("I1FileSendPath = " + I1FileSendDirPath);
                        streamWriter.WriteLine("M1FileSendPath = " + M1FileSendDirPath);
                        streamWriter.WriteLine("R7FileReceivePath = " + R7FileReceivePath);
                        streamWriter.WriteLine("LoginUser = " + LoginUser);
                        streamWriter.WriteLine("LoginPassword = " + LoginPassword);
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("I1FilePath = " + I1FilePath);
                        streamWriter.WriteLine("R7FilePath = " + R7FilePath);
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("PFIDelimeter = " + PFIDelimeter);
                        streamWriter.WriteLine("PFIEncodingType = " + PFIEncodingType);
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("PFINum_IPF = " + PFINumIPF);
                        streamWriter.WriteLine("PFINum_Desc = " + PFINumDesc);
                        streamWriter.WriteLine("PFINum_UnitPrice = " + PFINumUnitPrice);
                        streamWriter.WriteLine("PFINum_PLUNo = " + PFINumPluNo);
                        streamWriter.WriteLine("PFINum_PosCode = " + PFINumPosCode);
                        streamWriter.WriteLine("");
                        streamWriter.WriteLine("R7FileCheckEnabled = " + sCheckEnabled);
                        streamWriter.WriteLine("R7FileWatchTimeout = " + R7FileWatchTimeout.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Copies a work file into the backup folder under the name Backup, then the current date
        /// as year, month and day, then the original name, e.g. BackupYYYYMMDDSLPUPDATE0042.i1. A
        /// second copy with the same name on the same day overwrites the first. Errors are logged
        /// and not passed on, so a failed backup does not change the export result.
        /// </summary>
        private static void BackupFile(string sFilePath)
        {
            try
            {
                string sBackupDir = Path.Combine(
                    Teltavik.Slp.SlpApp.theApp.theSetup.m_GeneralSettings.m_sBackupDir, PRICER_BACKUP_DIR_NAME);

                // The lite version keeps these backups in the work directory's Backup folder
                // instead of the configured backup directory.
                if (SlpApp.theApp.m_bIsLiteVersion)
                {
                    sBackupDir = Path.Combine(SlpApp.theApp.m_sWorkDirectory, "Backup");
                }

                if (!Directory.Exists(sBackupDir))
                {
                    Directory.CreateDirectory(sBackupDir);
                }

                string sFileName = Path.GetFileName(sFilePath);
                int nTypPosi = sFileName.LastIndexOf('.');
                // A name without a dot, or whose only dot is its first character, gets no backup.
                if (nTypPosi <= 0 || nTypPosi + 1 >= sFilePath.Length)
                {
                    return;
                }

                string sFName = sFileName.Substring(0, nTypPosi);
                string sTyp = sFileName.Substring(nTypPosi + 1);
                DateTime dnow = DateTime.Now;
                // The six-character prefix followed by eight date digits is the layout
                // DeleteOldPfiFiles reads back at offsets 6, 10 and 12.
                string sBackup = "Backup" + string.Format("{0,4}{1:00}{2:00}", dnow.Year, dnow.Month, dnow.Day);
                string sBackupPFIFileName = Path.Combine(sBackupDir, (sBackup + sFName + "." + sTyp));

                if (File.Exists(sBackupPFIFileName))
                {
                    SlpUtils.CopyFile(sFilePath, sBackupPFIFileName, true);
                }
                else
                {
                    if (File.Exists(sFilePath))
                    {
                        SlpUtils.CopyFile(sFilePath, sBackupPFIFileName, true);
                    }
                    // Pruning runs only when a new backup name is created, not when an existing
                    // backup is overwritten.
                    DeleteOldPfiFiles(sBackupDir);
                }
            }
            catch (Exception e)
            {
                m_PricerErrLog.LogException(e);
            }

            return;
        }

        /// <summary>
        /// Reads a date from characters 6 to 13 of every file name in the folder and deletes the
        /// files more than KEEP_DAYS days old. Names that are too short or hold no valid date throw
        /// inside the loop and are skipped. In the lite version the folder is the work directory's
        /// Backup folder, so any file there with this name layout is pruned as well.
        /// </summary>
        private static void DeleteOldPfiFiles(string sBackupDir)
        {
            try
            {
                // 古いデータの削除
                DateTime keepBackdate = DateTime.Now;
                ArrayList oldFileList = new ArrayList();
                string sFileName = string.Empty;

                string[] dirFileList = Directory.GetFiles(sBackupDir);
                foreach (string dirFile in dirFileList)
                {
                    try
                    {
                        sFileName = Path.GetFileName(dirFile);
                        int nYear = Convert.ToInt32(sFileName.Substring(6, 4));
                        int nMonth = Convert.ToInt32(sFileName.Substring(10, 2));
                        int nDay = Convert.ToInt32(sFileName.Substring(12, 2));
                        keepBackdate = new DateTime(nYear, nMonth, nDay);
                    }
                    catch
                    {
                        continue;
                    }

                    if (keepBackdate != DateTime.MinValue)
                    {
                        // The parsed date is midnight of the named day, so with KEEP_DAYS 8 a file
                        // dated day D is deleted from just after midnight starting day D+8; at
                        // noon that day its age is 8.5 days.
                        if ((DateTime.Now - keepBackdate).TotalDays > KEEP_DAYS)
                        {
                            oldFileList.Add(dirFile);
                        }
                    }
                }
                // ファイル削除
                for (int index = 0; index < oldFileList.Count; index++)
                {
                    SlpUtils.DeleteFile((string)oldFileList[index]);
                }
            }
            catch (Exception e)
            {
                m_PricerErrLog.LogException(e);
            }
        }

        /// <summary>
        /// Writes the template INI for this instance's database id;
        /// PricerEslIniData.CreateDefaultIni decides whether anything is written.
        /// </summary>
        public void CreateDefaultIni()
        {
            m_IniData.CreateDefaultIni(m_nDbId);
        }
    }
}
