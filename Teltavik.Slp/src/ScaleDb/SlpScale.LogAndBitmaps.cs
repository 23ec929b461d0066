/*
 * Keeps a scale's command queue and connection state in step with the last command result, writes
 * the scale's logs, and builds description-text bitmap rows for sending. UpdateScaleStatus reads
 * m_nCmdResult, logs online/offline changes, and marks queued commands as failed or due for
 * resend. RemoveFinishedCmds then trims the queue under the same lock on m_aCmdQueue. The logging
 * methods and CompactLogFile share m_sLogFileName and lock on the instance, so appends and
 * compaction on one scale do not overlap. GetDescBitmapSendRow uses the private label-data helpers
 * to pick text, font and width from PLU, label and extra-message tables, then renders a bitmap
 * into column 5 of a new row.
 */
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;

using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;

namespace Teltavik.Slp.ScaleDb
{
    public abstract partial class SlpScale
    {
        /// <summary>
        /// These sizes are static, so they are shared by every SlpScale instance, and a change made
        /// through one scale applies to all of them.
        /// </summary>
        public static int m_nBufferSize = 38450;
        public static int m_nUni7BufSize = 131072;
        public static int m_nIzbufSize = 13107200;
        public static int m_nNet4BufferSize = 2300000;

        /// <summary>
        /// Removes commands from the front of m_aCmdQueue while holding its lock. For example, a
        /// queue of [finished, finished, pending, finished] becomes [pending, finished].
        /// Flagged-resend commands are an exception: when resending is disabled they are purged
        /// from anywhere in the queue first.
        /// </summary>
        protected void RemoveFinishedCmds()
        {
            lock(m_aCmdQueue)
            {

                // Call the 'removal' routine to remove any resend commands that are flagged to be
                // resent.  This has to be done at the beginning of the routine as the standard routine
                // will halt at the first non-finished command found in the command queue.  The command
                // queue may contain flagged-to-resend commands after non-flagged-to-resend commands
                // which would cause the routine to be exited before it reaches the flagged-to-resend commands.
                // Note: this is only done if the setting is set to disable resending of a command
                if (SlpUtils.GetSetting(SlpSettingId.DisableResendUnsendData) == true)
                {
                    for (int i = 0; i < m_aCmdQueue.Count; i++)
                    {

                        SlpScaleCmd cmd = (SlpScaleCmd)m_aCmdQueue[i];
                        if (cmd.m_nStatus == SlpScaleCmdStatus.DoneNeedsResend)
                        {
                            RemoveCommand(cmd);
                            // The index is stepped back so the entry that slides into slot i is
                            // checked next. This relies on RemoveCommand taking cmd out of
                            // m_aCmdQueue.
                            i--;
                        }
                    }
                }

                bool bDone = false;
                // bDone stops the scan at the first unfinished command, so only a leading run of
                // finished commands is removed.
                for (int i = 0; i < m_aCmdQueue.Count && bDone == false; i++)
                {

                    SlpScaleCmd cmd = (SlpScaleCmd)m_aCmdQueue[i];
                    if (cmd.IsFinished)
                    {
                        RemoveCommand(cmd);
                        i--;
                    }
                    else
                    {
                        bDone = true;
                    }
                }
            }
        }
        /// <summary>
        /// Maps m_nCmdResult onto the connection flags and the queued commands. OK and the
        /// scale/SLP error results only bring the scale back online. Busy, offline, comms error,
        /// operating-on-indicator and OS-update error each fail every queued command. A resend
        /// command is parked as DoneNeedsResend instead, and each command gets the error recorded
        /// through UpdateRequestError.
        /// </summary>
        protected void UpdateScaleStatus()
        {
            switch (m_nCmdResult)
            {
                case SlpScaleCmdResult.slpScaleCmdResultOK:
                case SlpScaleCmdResult.slpScaleCmdResultErrorOnScale:
                case SlpScaleCmdResult.slpScaleCmdResultErrorOnSlp:
                    // Online and offline messages are logged only when m_bIsConnected actually
                    // changes, so repeated results of the same kind do not flood the history.
                    if (m_bIsConnected == false)
                    {
                        LogScaleHistory(SlpErrCode.ScaleOnLine);
                        m_bIsConnected = true;
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultBusyOnScale:
                    if (m_bIsConnected == false)
                    {
                        LogScaleHistory(SlpErrCode.ScaleOnLine);
                        m_bIsConnected = true;
                    }
                    lock (m_aCmdQueue)
                    {
                        foreach (SlpScaleCmd cmdExamine in m_aCmdQueue)
                        {
                            if (!cmdExamine.IsResendCommand) cmdExamine.m_nStatus = SlpScaleCmdStatus.FinishedWithErrors;
                            else cmdExamine.m_nStatus = SlpScaleCmdStatus.DoneNeedsResend;
                            UpdateRequestError(cmdExamine, m_nCmdResult);
                        }
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultScaleOffline:
                case SlpScaleCmdResult.slpScaleCmdResultScaleCommsError:
                    if (m_bIsConnected)
                    {
                        LogScaleHistory(SlpErrCode.ScaleOffLine);
                        m_bIsConnected = false;
                    }
                    lock (m_aCmdQueue)
                    {
                        foreach (SlpScaleCmd cmdExamine in m_aCmdQueue)
                        {
                            if (!cmdExamine.IsResendCommand) cmdExamine.m_nStatus = SlpScaleCmdStatus.FinishedWithErrors;
                            else cmdExamine.m_nStatus = SlpScaleCmdStatus.DoneNeedsResend;
                            UpdateRequestError(cmdExamine, m_nCmdResult);
                        }
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultOperatingOnIndicator:
                    // Unlike the online/offline cases, this is logged on every such result, not
                    // only on a change of state.
                    LogScaleHistory(SlpErrCode.OperatingOnIndicator);
                    m_bIsInOperation = true;
                    lock (m_aCmdQueue)
                    {
                        foreach (SlpScaleCmd cmdExamine in m_aCmdQueue)
                        {
                            if (!cmdExamine.IsResendCommand) cmdExamine.m_nStatus = SlpScaleCmdStatus.FinishedWithErrors;
                            else cmdExamine.m_nStatus = SlpScaleCmdStatus.DoneNeedsResend;
                            UpdateRequestError(cmdExamine, m_nCmdResult);
                        }
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultOpdateOSError:
                    LogScaleHistory(SlpErrCode.OSUpdateError);
                    // The flag is cleared without a ScaleOffLine entry; the OS update error
                    // message stands in its place.
                    m_bIsConnected = false;
                    lock (m_aCmdQueue)
                    {
                        foreach (SlpScaleCmd cmdExamine in m_aCmdQueue)
                        {
                            if (!cmdExamine.IsResendCommand) cmdExamine.m_nStatus = SlpScaleCmdStatus.FinishedWithErrors;
                            else cmdExamine.m_nStatus = SlpScaleCmdStatus.DoneNeedsResend;
                            UpdateRequestError(cmdExamine, m_nCmdResult);
                        }
                    }
                    break;

                case SlpScaleCmdResult.slpScaleCmdResultNone:
                default:
                    break;
            }

            // The error-on-scale result also gets a second history entry carrying
            // m_nScaleErrorCode, formatted into the message text.
            if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultErrorOnScale)
            {
                string sMsg = string.Format(SlpUtils.GetErrorMessage(SlpErrCode.ErrorOnScale), m_nScaleErrorCode.ToString());
                LogScaleHistory(sMsg);
            }
        }
        /// <summary>
        /// Writes to the scale's own history log when one is attached, then always to the
        /// application event log. The scale name is prefixed only in the event-log copy.
        /// </summary>
        public void LogScaleHistory(string sMsg)
        {
            // log to the scale native history log
            if (m_HistoryLog != null)
            {
                m_HistoryLog.LogMessage(sMsg);
            }
            sMsg = m_sName + " : " + sMsg;
            SlpApp.theApp.m_EventLog.LogMessage(sMsg);
        }
        /// <summary>
        /// Turns the error code into its message text and logs it through the string overload.
        /// </summary>
        public void LogScaleHistory(SlpErrCode nEvent)
        {
            string sMsg = SlpUtils.GetErrorMessage(nEvent);
            LogScaleHistory(sMsg);
        }
        /// <summary>
        /// Appends a hex dump of the first nLen bytes of aData to the scale log file for send or
        /// receive events. Nothing is written when logging is off, when nLen is zero or less, or
        /// for any other event id. With bWriteLog false, the dump stops after 21 full lines, about
        /// 336 bytes, and a notice is written instead. Any I/O failure is swallowed after the
        /// streams are closed, so that entry is simply lost.
        /// </summary>
        public void LogEvent(SlpScaleLog nEventId, byte[] aData, int nLen, bool bWriteLog = true)
        {
            if (!m_bIsLogOn) return;

            DateTime dateTime = DateTime.Now;
            int i;
            ASCIIEncoding oAscii = new ASCIIEncoding();
            byte[] aStr = new byte[16];

            string sPreamble;

            if (nLen <= 0) return;

            switch (nEventId)
            {
                case SlpScaleLog.LogSend:
                    sPreamble = string.Format("  Sent {0} bytes", nLen);
                    break;

                case SlpScaleLog.LogReceive:
                    // A receive logged after the scale timed out writes only a notice line, not
                    // the dump.
                    if (m_nCmdResult == SlpScaleCmdResult.slpScaleCmdResultScaleOffline)
                    {
                        LogEvent(SlpScaleLog.LogNotify, "Timed out waiting to receive from scale.");
                        return;
                    }
                    sPreamble = string.Format("  Received {0} bytes", nLen);
                    break;

                default:
                    return;
            }

            FileStream oLogFileIo = null;
            StreamWriter oLogFile = null;
            try
            {
                // When the full setup is loaded and not running the lite version, the log file is
                // moved into the configured log directory, keeping its file name. The next append
                // then goes to the new place.
                if(!SlpApp.theApp.m_bIsLiteVersion && SlpApp.theApp.theSetup != null && SlpApp.theApp.theSetup.m_GeneralSettings != null)
                {
                    if ( Path.GetDirectoryName(m_sLogFileName) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir )
                    {
                        m_sLogFileName = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, Path.GetFileName(m_sLogFileName));
                    }
                }

                // Locking the instance serialises this append with the other LogEvent overload and
                // with CompactLogFile on the same scale.
                lock (this)
                {
                    oLogFileIo = new FileStream(m_sLogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    oLogFile = new StreamWriter(oLogFileIo);

                    // Write.
                    oLogFile.WriteLine("");
                    // The "G" format gives the current culture's short date with long time.
                    oLogFile.WriteLine(dateTime.ToString("G") + sPreamble);
                    sPreamble = "";

                    int lineCnt = 0;
                    for (i = 0; i < nLen; i++)
                    {
                        // Each byte is written as two hex digits. Its character goes into slot i %
                        // 16 of aStr, with control bytes below 0x20 shown as '.'. ASCIIEncoding
                        // shows bytes of 0x80 and above as '?'.
                        sPreamble += " " + aData[i].ToString("x2");
                        if (aData[i] >= 0x20) aStr[i % 16] = aData[i];
                        else aStr[i % 16] = (byte)'.';
                        // Every 16th byte completes a line: the hex column, two spaces, then the
                        // 16 characters.
                        if (i % 16 == 15)
                        {
                            oLogFile.WriteLine(sPreamble + "  " + oAscii.GetString(aStr));
                            sPreamble = "";
                            lineCnt++;
                            if ((!bWriteLog) && (lineCnt > 20))
                            {
                                oLogFile.WriteLine("   .");
                                oLogFile.WriteLine("   .");
                                oLogFile.WriteLine("   .");
                                oLogFile.WriteLine(" Log output is omitted because the size is large.");
                                oLogFile.WriteLine();
                                break;
                            }
                        }
                    }

                    // A final partial line is written unless the dump was cut short, because a cut
                    // leaves lineCnt at 21.
                    if (bWriteLog == true || lineCnt <= 20)
                    {
                        if (i % 16 != 0)
                        {
                            // The hex column is padded with three spaces per missing byte so the
                            // character column lines up. For nLen 20, i is 20, nLeft is 4, and 12
                            // pads are added before the 4 characters.
                            int nLeft = i % 16;
                            while (i % 16 != 0)
                            {
                                sPreamble += "   ";
                                i++;
                            }
                            oLogFile.WriteLine(sPreamble + "  " + oAscii.GetString(aStr, 0, nLeft));
                            lineCnt++;
                        }
                    }

                    oLogFile.WriteLine();
                    oLogFile.Close();
                    oLogFileIo.Close();
                }
            }
            catch (Exception)
            {
                if (oLogFile != null) oLogFile.Close();
                if (oLogFileIo != null) oLogFileIo.Close();
            }
        }
        /// <summary>
        /// Appends a single timestamped text line to the scale log file. Errors get an "  Error : "
        /// prefix and notifications two spaces; every other event id writes nothing. Like the byte
        /// overload, it follows the configured log directory and drops the entry silently on
        /// failure.
        /// </summary>
        public void LogEvent(SlpScaleLog nEventId, string sMsg)
        {
            if (!m_bIsLogOn) return;

            DateTime dateTime = DateTime.Now;
            FileStream oLogFileIo = null;
            StreamWriter oLogFile = null;

            string sPreamble;

            switch (nEventId)
            {
                case SlpScaleLog.LogError:
                    sPreamble = "  Error : ";
                    break;

                case SlpScaleLog.LogNotify:
                    sPreamble = "  ";
                    break;

                // We can ignore those log entries.  They're taken care
                // of elsewhere.
                case SlpScaleLog.LogSend:
                case SlpScaleLog.LogReceive:
                    return;
                default:
                    return;
            }
            try
            {
                if (!SlpApp.theApp.m_bIsLiteVersion && SlpApp.theApp.theSetup != null && SlpApp.theApp.theSetup.m_GeneralSettings != null)
                {
                    if (Path.GetDirectoryName(m_sLogFileName) != SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir)
                    {
                        m_sLogFileName = Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, Path.GetFileName(m_sLogFileName));
                    }
                }

                lock (this)
                {
                    oLogFileIo = new FileStream(m_sLogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                    oLogFile = new StreamWriter(oLogFileIo);

                    // Write.
                    oLogFile.WriteLine("");
                    oLogFile.WriteLine(dateTime.ToString("G") + sPreamble + sMsg);
                    oLogFile.Close();
                    oLogFileIo.Close();
                }

            }
            catch (Exception)
            {
                if (oLogFile != null) oLogFile.Close();
                if (oLogFileIo != null) oLogFileIo.Close();
            }
        }
        /// <summary>
        /// Shrinks the scale log once it reaches m_nMaxLogSize * 1024 bytes, keeping only the
        /// newest half of that limit. A limit of zero deletes the file, and a file below the limit
        /// is left alone. Exceptions are not caught here; the finally block only closes the stream
        /// before they reach the caller.
        /// </summary>
        public void CompactLogFile()
        {
            FileStream oLogFileIo = null;
            lock (this)
            {
                try
                {
                    long nNewSize;

                    nNewSize = m_nMaxLogSize * 1024;

                    // Make sure we don't overflow an Int32.
                    if (nNewSize > Int32.MaxValue) nNewSize = Int32.MaxValue - 1;

                    if (!File.Exists(m_sLogFileName)) return;

                    if (nNewSize == 0)
                    {
                        File.Delete(m_sLogFileName);
                        return;
                    }
                    oLogFileIo = new FileStream(m_sLogFileName, FileMode.Open, FileAccess.Read, FileShare.None);
                    // A file exactly at the limit is compacted, since only a smaller file returns
                    // here.
                    if (oLogFileIo.Length < nNewSize)
                    {
                        oLogFileIo.Close();
                        return;
                    }
                    // With m_nMaxLogSize 100 the limit is 102400. A 150000-byte file then keeps
                    // its last 51200 bytes, read by seeking back that far from the end.
                    nNewSize = nNewSize / 2;
                    oLogFileIo.Seek(-1 * nNewSize, SeekOrigin.End);
                    byte[] aData = new byte[nNewSize];
                    oLogFileIo.Read(aData, 0, (int)nNewSize);
                    oLogFileIo.Close();
                    oLogFileIo = null;

                    // The cut usually lands mid-line. The first loop skips that partial line's
                    // printable bytes, and the second skips the line-break and other control
                    // bytes, so the kept text starts on a whole line.
                    int i = 0;
                    while (i < nNewSize && aData[i] >= 0x20) i++;
                    while (i < nNewSize && aData[i] < 0x20) i++;
                    // The kept tail is written to a .tmp file and copied over the log. If no line
                    // start was found in the tail, the log is deleted instead.
                    if (i < nNewSize)
                    {
                        oLogFileIo = new FileStream(m_sLogFileName + ".tmp", FileMode.Create, FileAccess.Write, FileShare.None);
                        oLogFileIo.Write(aData, i, (int)nNewSize - i);
                        oLogFileIo.Close();
                        oLogFileIo = null;

                        File.Copy(m_sLogFileName + ".tmp", m_sLogFileName, true);
                        File.Delete(m_sLogFileName + ".tmp");
                    }
                    else
                    {
                        File.Delete(m_sLogFileName);
                    }

                }
                finally
                {
                    if (oLogFileIo != null) oLogFileIo.Close();
                }
            }
        }
        /// <summary>
        /// Records when this scale last sent or received data for a database command. Null,
        /// non-database and compare commands leave both times unchanged. A failure is written to
        /// both the event log and the scale log rather than thrown.
        /// </summary>
        protected void SaveCommunicateDateTime(SlpScaleCmd cmd)
        {
            try
            {
                if (cmd == null || cmd.IsNonDbCommand || cmd.IsCompareCmd) return;

                if (cmd.IsSendCmd)
                {
                    m_LastSendDateTime = DateTime.Now;
                }
                else
                {
                    m_LastRecvDateTime = DateTime.Now;
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                this.LogEvent(SlpScaleLog.LogError, "It failed to save the last send (or receive) date & time.");
            }
        }
        /// <summary>
        /// Builds a one-row table whose column 0 holds sSendCode and column 5 holds a BMP image of
        /// the PLU or extra-message description. sNextSendCode is always MAX_KEYCODE. When a lookup
        /// fails with the local error, sSendCode is also set to MAX_KEYCODE and null is returned;
        /// any other exception propagates.
        /// </summary>
        public DataRow GetDescBitmapSendRow(ref string sSendCode, SlpScaleCmd cmd, SlpDbServerTable table, SlpDb db, out string sNextSendCode)
        {
            sNextSendCode = MAX_KEYCODE;
            string sErr = "local error";

            DataTable dataTbl = new DataTable();

            try
            {

                // Only column 5 is typed as a byte array; every other column is a string. Writing
                // dataRow[5] later needs FieldCnt to be at least six.
                for (int i = 0; i < table.m_clientTable.FieldCnt; i++)
                {
                    if (i != 5)
                    {
                        dataTbl.Columns.Add(i.ToString(), System.Type.GetType("System.String"));
                    }
                    else
                    {
                        dataTbl.Columns.Add(i.ToString(), System.Type.GetType("System.Byte[]"));
                    }
                }

                DataRow dataRow = dataTbl.NewRow();

                string sDescText = "";
                int nNoFeedCut = 0;
                int nLabelWidth = 10;
                // The PLU number is taken from the send code by DescBitmapUtil.
                int nPluNo = DescBitmapUtil.GetPluNoFromKey(sSendCode);

                // For an empty bitmap the lookups are skipped. The image is then drawn from empty
                // text, width 10 and the 20-point default height.
                if (!cmd.m_bIsEmptyBitmap)
                {
                    SlpDbServerTable pluTbl = db.GetServerTable(1);
                    if (pluTbl == null) throw new Exception(sErr);
                    DataTable dtPluTbl = pluTbl.GetDataTable();
                    DataRow dtPluRow = pluTbl.FindRow(dtPluTbl, nPluNo);
                    if (dtPluRow == null) throw new Exception(sErr);
                    // A PLU key takes its text and width from the PLU's own label; any other key
                    // uses the PLU's extra message.
                    if (DescBitmapUtil.IsPluKey(sSendCode))
                    {
                        if (!GetPluLabelData(db, pluTbl, dtPluRow, out sDescText, out nNoFeedCut, out nLabelWidth)) throw new Exception(sErr);
                    }
                    else
                    {
                        if (!GetExtraMsgLabelData(db, pluTbl, dtPluRow, out sDescText, out nNoFeedCut, out nLabelWidth)) throw new Exception(sErr);
                    }
                }

                SlpScaleModel scale = SlpApp.theApp.theSetup.m_GeneralSettings.m_nDefaultScaleModel;
                SlpSetupLabel setup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(scale);

                // Get default printing density.
                int nPrintDensity = SlpApp.theApp.theSetup.m_LabelSizeSettings.m_nDefaultLineSpacing;

                // Check printer type. 12 dots/mm printer or 8 dots/mm printer.
                bool is12DotPrinter = setup.m_bIs12DotPrinter;
                SlpScaleFont font = null;
                // The font id returned by the helpers lands in nNoFeedCut. Zero skips the font
                // lookup, so the height falls back to 20.
                if (nNoFeedCut != 0)
                {
                    // Refer scale font settings.
                    font = SlpApp.theApp.theSetup.m_ScaleFontSettings.GetFont(nNoFeedCut);
                }

                // Calculate font height
                int nFontHeight = 0;
                if (font != null)
                {
                    nFontHeight = font.m_nWinFontSize;
                }
                else
                {
                    nFontHeight = 20; // default font size.
                }

                using (Bitmap b = DescBitmap.createBitmap(sDescText, nLabelWidth, nFontHeight, nPrintDensity, is12DotPrinter, false))
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        // The bitmap is stored as BMP bytes in the row.
                        b.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
                        dataRow[5] = stream.ToArray();
                    }

                    dataRow[0] = sSendCode;
                }
                return dataRow;
            }
            catch (Exception ex)
            {
                if (ex.Message == sErr)
                {
                    sSendCode = MAX_KEYCODE;
                    return null;
                }
                throw;
            }
        }

        #region FunctionForGetDescBitmapSend
        /// <summary>
        /// Gets the PLU description text, font id (field 185) and label width, the width divided by
        /// 10 and rounded up, so 583 gives 59. The width starts from GetPluDefLabelWidth. When the
        /// PLU names a label (field 59), the width is replaced by the header width of the matching
        /// stored label format. Returns false if a needed table or the language/scale row is
        /// missing, or the format fails to convert.
        /// </summary>
        private bool GetPluLabelData(SlpDb db, SlpDbServerTable pluTbl, DataRow pluRow, out string sDescText, out int nFontId, out int nLabelWidth)
        {
            SlpScaleModel scale = SlpApp.theApp.theSetup.m_GeneralSettings.m_nDefaultScaleModel;
            SlpSetupLabel setup = SlpApp.theApp.theSetup.m_LabelFormatSetup.GetSetupForScale(scale);

            sDescText = "";
            nFontId = 0;
            nLabelWidth = 0;

            // Get Label number of the PLU
            int nLabelNo = pluTbl.m_clientTable.GetNumericValue(pluRow, 59);

            nLabelWidth = GetPluDefLabelWidth(pluTbl, pluRow);
            nLabelWidth = (int)Math.Ceiling(nLabelWidth / 10.0);

            // A label number of zero keeps the default width and skips all format lookups.
            if (nLabelNo != 0)
            {
                SlpDbServerTable labelTbl = db.GetServerTable(115);
                if (labelTbl == null) return false;

                // Search for default label format.
                ArrayList keys = new ArrayList();
                ArrayList keyValues = new ArrayList();

                // Get language & scale for label.
                keys.Add(3);
                // Table 115 is searched on fields 3 and 2, matched to the country version and the
                // default scale model, in that order of keys and values.
                keys.Add(2);
                keyValues.Add((int)SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                keyValues.Add((int)scale);

                DataTable labelDataTable = labelTbl.GetDataTable();
                DataRow labelRow = labelTbl.FindRow(labelDataTable, keys, keyValues);
                if (labelRow == null) return false;

                // Get Label Format No.
                int nLabelFormatNo = labelTbl.m_clientTable.GetNumericValue(labelRow, 0);

                // Get Label format data
                SlpDbServerTable labelFormatTbl = db.GetServerTable(116);
                if (labelFormatTbl == null) return false;
                keys.Clear(); keyValues.Clear();
                // Table 116 is matched on field 2 against the format number and field 0 against
                // the PLU's label number.
                keys.Add(2); keys.Add(0);
                keyValues.Add(nLabelFormatNo); keyValues.Add(nLabelNo);
                DataTable labelFormatDataTable = labelFormatTbl.GetDataTable();
                DataRow labelFormatRow = labelFormatTbl.FindRow(labelFormatDataTable, keys, keyValues);

                // A missing format row is not an error; the default width from GetPluDefLabelWidth
                // is kept and true is still returned.
                if (labelFormatRow != null)
                {
                    byte[] aFormatBody = labelFormatTbl.m_clientTable.GetBinValue(labelFormatRow, 25);
                    SlpLabelFormat labelFormat = new SlpLabelFormat();
                    // Convert from scale format to SLP format.
                    labelFormat.m_sLabelName = labelFormatTbl.m_clientTable.GetStringValue(labelFormatRow, 1);
                    labelFormat.m_LabelSetup = setup;
                    if (labelFormat.ConvertFromScale(aFormatBody, aFormatBody.Length, scale) != SlpErrCode.OK)
                    {
                        return false;
                    }
                    nLabelWidth = (int)Math.Ceiling(labelFormat.m_Header.m_nWidth / 10.0);
                }
            }
            sDescText = SlpDescTextUtils.GetAsText(pluTbl.m_clientTable.GetStringValue(pluRow, 94));
            nFontId = pluTbl.m_clientTable.GetNumericValue(pluRow, 185);
            return true;
        }
        /// <summary>
        /// Returns the raw description width of the PLU's label size, before any division by 10.
        /// Field 59 is consulted only when the automatic label selection setting is on. Field 51 is
        /// used when that gives zero. A label number unknown to the label-size settings falls back
        /// to the default size for the PLU number and department number.
        /// </summary>
        private int GetPluDefLabelWidth(SlpDbServerTable pluTbl, DataRow pluRow)
        {
            int nLabelSize;
            int nLabelNo = 0;

            if (SlpApp.theApp.theSetup.m_GeneralSettings.m_aSettings.GetSetting((int)SlpSettingId.AutomaticLabelSelectionForThaiPO21) == true)
            {
                nLabelNo = pluTbl.m_clientTable.GetNumericValue(pluRow, 59);
            }

            if (nLabelNo == 0)
            {
                nLabelNo = pluTbl.m_clientTable.GetNumericValue(pluRow, 51);
            }
            if (!SlpApp.theApp.theSetup.m_LabelSizeSettings.LabelNoExists(nLabelNo))
            {
                int nPluNo = pluTbl.m_clientTable.GetNumericValue(pluRow, 0);
                int nDeptNo = pluTbl.m_clientTable.GetNumericValue(pluRow, 71);
                nLabelSize = SlpApp.theApp.theSetup.m_LabelSizeSettings.GetDefaultLabelSize(nPluNo, nDeptNo).m_nDescWidth;
            }
            else
            {
                nLabelSize = SlpApp.theApp.theSetup.m_LabelSizeSettings.GetLabelSize(nLabelNo).m_nDescWidth;
            }
            return nLabelSize;
        }
        /// <summary>
        /// Gets text (field 4), font id (field 5) and label width for the PLU's extra message (PLU
        /// field 74) from table 2. The width is the message's label-size description width divided
        /// by 10 and rounded up. Returns false only when table 2 is missing; an unknown message
        /// number gives the default width, empty text and font 0.
        /// </summary>
        private bool GetExtraMsgLabelData(SlpDb db, SlpDbServerTable pluTbl, DataRow pluRow, out string sDescText, out int nFontId, out int nLabelWidth)
        {
            sDescText = "";
            nFontId = 0;
            nLabelWidth = 0;

            int nExtraMessageNo = pluTbl.m_clientTable.GetNumericValue(pluRow, 74);
            SlpDbServerTable extraMessageTbl = db.GetServerTable(2);
            if (extraMessageTbl == null) return false;

            DataTable extraTableData = extraMessageTbl.GetDataTable();
            DataRow extraMessageRow = extraMessageTbl.FindRow(extraTableData, nExtraMessageNo);
            if (extraMessageRow != null)
            {
                int nLabelSizeNo = extraMessageTbl.m_clientTable.GetNumericValue(extraMessageRow, 1);
                SlpLabelSize labelSize = SlpApp.theApp.theSetup.m_LabelSizeSettings.GetLabelSize(nLabelSizeNo);
                nLabelWidth = (int)Math.Ceiling(labelSize.m_nDescWidth / 10.0);
                sDescText = SlpDescTextUtils.GetAsText(extraMessageTbl.m_clientTable.GetStringValue(extraMessageRow, 4));
                nFontId = extraMessageTbl.m_clientTable.GetNumericValue(extraMessageRow, 5);
            }
            else
            {
                nLabelWidth = (int)Math.Ceiling(SlpApp.theApp.theSetup.m_LabelSizeSettings.m_nDefaultDescWidth / 10.0);
                sDescText = "";
                nFontId = 0;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Saves an OS-update reply to a new text file in the log directory, named from the scale
        /// id, host name and a timestamp. The first 128 bytes and the last 2 are left out, so a
        /// 1000-byte reply writes 870 bytes from offset 128. A reply under 130 bytes gives a
        /// negative count, and that exception, like any other, is logged and returned as
        /// InternalSoftError.
        /// </summary>
        private SlpErrCode ProcessReceivedUpdateOSResult(SlpScaleCmd cmd, byte[] aRcvData, int nDataSize)
        {
            SlpErrCode nErr = SlpErrCode.OK;
            try
            {
                SlpDescTextUtils.GetEncoding(SlpApp.theApp.theSetup.m_GeneralSettings.m_nCountryVersion);
                int nHeaderSize = 128;
                string sFileName = string.Format("Scale{0}({1})OSUPDATE_{2}.txt", m_nId, ((SlpStreamScale)this).m_sHostName, DateTime.Now.ToString("yyyyMMddHHmmss"));
                using (FileStream oResultFile = new FileStream(Path.Combine(SlpApp.theApp.theSetup.m_GeneralSettings.m_sLogDir, sFileName), FileMode.Append, FileAccess.Write, FileShare.None))
                {
                    oResultFile.Write(aRcvData, nHeaderSize, nDataSize - nHeaderSize - 2);
                }
            }
            catch (Exception e)
            {
                SlpApp.theApp.m_EventLog.LogException(e);
                nErr = SlpErrCode.InternalSoftError;
            }
            return nErr;
        }

        /// <summary>
        /// This structure has record formats for the purchase data and process information
        /// </summary>
        public struct sMeatCutBuyExp
        {
            public int testNo;          /* Purchases data number: To process */
            public int ProdNo;          /* PLU No. assigned to purchase items */
            public int VenderNo;        /* No. of the supplier */
            public int OperatorNo;      /* No. of the person who entered purchases */
            public int ProdCose;        /* Cost price of purchase items */
            public int ProdWeight;      /* Unit of the purchased items (specific quantity) */
        }

        /// <summary>
        /// This structure is the record format for the statement information of the purchase process
        /// </summary>
        private struct sMeatCutSellExp
        {
            public int testNo;          /*  Debit No: processing */
            public int ProdNo;          /*  PLU No. declaration for debit item */
            public int Weight;          /*  Weight at debit */
            public int Price;           /*  For the unit price of debit item */
            public int UnitPrice;       /*  Unit price of articles to be debited */
            public string Dates;        /*  Date */
        }

    }
}
