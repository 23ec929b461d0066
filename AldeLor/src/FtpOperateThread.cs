/*
 * Runs one FTP exchange with a single scale and returns the final status code and a scale success
 * flag. DoAction resolves the file names, optionally downloads a file, uploads the send file, and
 * for some data types polls, downloads and then deletes the answer file. Each step is wrapped in a
 * retry loop that the step helper steers through two ref flags: one says whether to retry, the
 * other whether the scale exchange can still succeed. A failure clears the success flag, so every
 * later step is skipped. The connection is always closed with DisconnectFtp, and every step writes
 * to a per-scale log through LogMsg.
 */
using static AldeLor.TeltavikDriver;
using AldeLor.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
namespace AldeLor
{
    /// <summary>
    /// Keeps no instance fields; each call's state lives in its parameters, locals and the ref
    /// flags passed between DoAction and the helpers.
    /// </summary>
    public class FtpOperateThread
    {
        /// <summary>
        /// Chooses the remote name (receive or answer) and the local file name that ReceiveFile
        /// uses.
        /// </summary>
        public enum ReceiveFileType
        {
            ANSWER,
            DOWNLOAD
        }
        /// <summary>
        /// Used only as a label that LogMsg prints in code-10 log lines.
        /// </summary>
        public enum FTPOPERATION
        {
            NONE,
            DELETE,
            UPLOAD,
            DOWNLOAD,
            SIZECHECK
        }
        /// <summary>
        /// Returns sts 0 on success, 6 if name mapping failed, 7 if the local upload file could not
        /// be read, or 9 on an FTP failure. The isScaleSuccess flag is carried through every step,
        /// and a step whose retry flag starts false does nothing.
        /// </summary>
        public FtpOperateThreadRes DoAction(SETUP_DEF setupDef, FtpOperatePara paraCommon)
        {
            // The resolved file names are written to the object returned by Clone, not to
            // paraCommon.
            FtpOperatePara para = paraCommon.Clone();
            int status = 0;
            bool isScaleSuccess = true;
            FileNameMapping fileNameMapping = new FileNameMapping();
            fileNameMapping.setupDef = setupDef;
            fileNameMapping.processType = para.processType;
            fileNameMapping.dataType = para.dataType;
            isScaleSuccess = fileNameMapping.DoAction(paraCommon);
            para.receiveFileName = fileNameMapping.receiveFileName;
            para.sendFileName = fileNameMapping.sendFileName;
            para.answerFileName = fileNameMapping.answerFileName;
            // After a mapping failure every retry flag below starts false, so each loop body is
            // skipped and status stays 6.
            if (!isScaleSuccess)
            {
                this.LogMsg(6, setupDef, para);
                status = 6;
            }
            Thread.Sleep(Settings.Default.INTERVAL);
            // Only download processing fetches the receive file before the upload.
            if (para.processType == TeltavikDriver.Process.download)
            {
                int downloadAttempt = 1;
                bool isDownloadRetry = isScaleSuccess;
                // Runs at most EXCEPTION_COUNT attempts. It stops early when a helper clears the
                // retry flag or returns a nonzero status. With a count of 3 and a retryable error
                // on every try, attempts 1 and 2 retry and attempt 3 fails with status 9.
                do
                {
                    if (isDownloadRetry)
                    {
                        status = this.ReceiveFile(ReceiveFileType.DOWNLOAD, setupDef, para, downloadAttempt, ref isDownloadRetry, ref isScaleSuccess);
                        downloadAttempt++;
                    }
                }
                while (downloadAttempt <= Settings.Default.EXCEPTION_COUNT && status == 0 && isDownloadRetry);
                if (status == 0)
                {
                    this.LogMsg(17, setupDef, "Download file", para);
                }
                // Replace is case-sensitive and changes every occurrence, so "PLU.CSV" becomes
                // "PLU.DEL" for the upload and the answer steps that follow.
                para.sendFileName = para.sendFileName.Replace("CSV", "DEL");
                para.answerFileName = para.answerFileName.Replace("CSV", "DEL");
                Thread.Sleep(Settings.Default.INTERVAL);
            }
            int uploadAttempt = 1;
            bool isUploadRetry = isScaleSuccess;
            do
            {
                if (isUploadRetry)
                {
                    status = this.FileUpload(setupDef, para, uploadAttempt, ref isUploadRetry, ref isScaleSuccess);
                    uploadAttempt++;
                }
            }
            while (uploadAttempt <= Settings.Default.EXCEPTION_COUNT && status == 0 && isUploadRetry);
            if (status == 0)
            {
                this.LogMsg(17, setupDef, "Upload file", para);
            }
            Thread.Sleep(Settings.Default.INTERVAL);
            // Only data types whose numeric value is 15 or less go through the answer-file poll,
            // download and delete.
            if ((int)para.dataType <= 15)
            {
                Thread.Sleep(3000);
                int checkAttempt = 1;
                long answerFileSize = 0L;
                bool isCheckRetry = isScaleSuccess;
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // This loop has no attempt cap. It ends only when the size settles, when an error
                // is not retryable, or when CheckAnswerFile's 180 000 ms stopwatch limit is
                // passed. There is a 1000 ms pause between polls.
                do
                {
                    if (isCheckRetry)
                    {
                        status = this.CheckAnswerFile(setupDef, para, checkAttempt, ref answerFileSize, ref isCheckRetry, ref isScaleSuccess, stopwatch);
                        checkAttempt++;
                        if (isCheckRetry)
                        {
                            Thread.Sleep(1000);
                        }
                    }
                }
                while (status == 0 && isCheckRetry);
                if (status == 0)
                {
                    this.LogMsg(17, setupDef, "Check answer file", para);
                }
                Thread.Sleep(Settings.Default.INTERVAL);
                int answerAttempt = 1;
                bool isAnswerRetry = isScaleSuccess;
                do
                {
                    if (isAnswerRetry)
                    {
                        status = this.ReceiveFile(ReceiveFileType.ANSWER, setupDef, para, answerAttempt, ref isAnswerRetry, ref isScaleSuccess);
                        answerAttempt++;
                    }
                }
                while (answerAttempt <= Settings.Default.EXCEPTION_COUNT && status == 0 && isAnswerRetry);
                if (status == 0)
                {
                    this.LogMsg(17, setupDef, "Download answer file", para);
                }
                Thread.Sleep(Settings.Default.INTERVAL);
                int deleteAttempt = 1;
                bool isDeleteRetry = isScaleSuccess;
                do
                {
                    if (isDeleteRetry)
                    {
                        status = this.DeleteFile(setupDef, para, ref isScaleSuccess, deleteAttempt, ref isDeleteRetry);
                        deleteAttempt++;
                    }
                }
                while (deleteAttempt <= Settings.Default.EXCEPTION_COUNT && status == 0 && isDeleteRetry);
                if (status == 0)
                {
                    this.LogMsg(17, setupDef, "Delete answer file", para);
                }
                Thread.Sleep(Settings.Default.INTERVAL);
            }
            // Runs whatever the status, so the kept-alive connection is closed even after a
            // failure.
            this.DisconnectFtp(setupDef, para);
            Thread.Sleep(Settings.Default.INTERVAL);
            return new FtpOperateThreadRes
            {
                sts = status,
                isScaleSuccess = isScaleSuccess
            };
        }
        /// <summary>
        /// Sends the local file with STOR in 1024-byte chunks. It returns 0 on success or on a
        /// retryable 421, 9 on other FTP errors or on a 421 at the last attempt, and 7 for any
        /// other exception.
        /// </summary>
        private int FileUpload(SETUP_DEF setupDef, FtpOperatePara para, int attempt, ref bool isRetry, ref bool isScaleSuccess)
        {
            FTPOPERATION operation = FTPOPERATION.UPLOAD;
            int result = 0;
            FtpWebRequest ftpWebRequest = null;
            Stream requestStream = null;
            try
            {
                ftpWebRequest = Credential(ftpWebRequest, "STOR", setupDef, para.sendFileName);
                LogMsg(10, setupDef, ftpWebRequest.RequestUri.ToString(), para, operation);
                // By default the file sits next to the entry assembly. In slpLinkMode
                // originalFileName is used as the path exactly as given.
                string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + para.originalFileName;
                if (para.slpLinkMode)
                {
                    path = para.originalFileName;
                }
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    requestStream = ftpWebRequest.GetRequestStream();
                    byte[] buffer = new byte[1024];
                    while (true)
                    {
                        int bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                        if (bytesRead == 0)
                        {
                            break;
                        }
                        requestStream.Write(buffer, 0, bytesRead);
                    }
                }
                // Only reached after the whole file was written, which ends the retry loop.
                isRetry = false;
            }
            catch (InvalidOperationException ex)
            {
                // WebException derives from InvalidOperationException, so FTP errors land here. A
                // 421 reply stays retryable until attempt equals EXCEPTION_COUNT.
                isScaleSuccess = true;
                if (ex.Message.Contains("421"))
                {
                    LogMsg(18, setupDef, "FileUpload:" + ex.Message, para);
                    if (Settings.Default.EXCEPTION_COUNT == attempt)
                    {
                        isScaleSuccess = false;
                    }
                }
                else
                {
                    isScaleSuccess = false;
                }
                if (!isScaleSuccess)
                {
                    isRetry = false;
                    this.LogMsg(9, setupDef, "FileUpload:" + ex.Message, para);
                    result = 9;
                }
                else
                {
                    Thread.Sleep(Settings.Default.INTERVAL);
                }
            }
            catch
            {
                // Covers errors such as the local file failing to open. isRetry is left as is, but
                // the nonzero result ends DoAction's loop.
                isScaleSuccess = false;
                this.LogMsg(7, para);
                result = 7;
            }
            finally
            {
                // The request stream is closed here whichever path ran.
                if (requestStream != null)
                {
                    requestStream.Close();
                    requestStream.Dispose();
                    requestStream = null;
                }
                if (ftpWebRequest != null)
                {
                    ftpWebRequest = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Polls the answer file's size with SIZE and treats it as ready once two consecutive
        /// nonzero readings match. answerFileSize holds the previous reading between calls. For
        /// example, readings of 0, 120, 240 and 240 stop the poll on the fourth call.
        /// </summary>
        private int CheckAnswerFile(SETUP_DEF setupDef, FtpOperatePara para, int attempt, ref long answerFileSize, ref bool isRetry, ref bool isScaleSuccess, Stopwatch sw)
        {
            FTPOPERATION operation = FTPOPERATION.SIZECHECK;
            int result = 0;
            FtpWebRequest ftpWebRequest = null;
            FtpWebResponse ftpWebResponse = null;
            try
            {
                // Uses ANSWERCHECK_TIMEOUT instead of the connection timeout that the other
                // requests use.
                ftpWebRequest = Credential(ftpWebRequest, "SIZE", setupDef, para.answerFileName, Settings.Default.ANSWERCHECK_TIMEOUT);
                ftpWebRequest.KeepAlive = true;
                ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                // A zero size leaves answerFileSize untouched, so the next nonzero reading can
                // never count as settled on its own.
                if (ftpWebResponse.ContentLength == 0L)
                {
                    Thread.Sleep(Settings.Default.INTERVAL);
                }
                else
                {
                    // answerFileSize starts at 0, so the first nonzero reading always falls
                    // through to the else branch and is only stored.
                    if (answerFileSize == ftpWebResponse.ContentLength)
                    {
                        LogMsg(10, setupDef, ftpWebRequest.RequestUri.ToString(), para, operation);
                        isRetry = false;
                    }
                    else
                    {
                        Thread.Sleep(Settings.Default.INTERVAL);
                    }
                    answerFileSize = ftpWebResponse.ContentLength;
                }
                // A size that settled on this call is accepted even after 180 000 ms. Otherwise
                // the poll fails with status 9.
                if (isRetry && sw.ElapsedMilliseconds > 180000)
                {
                    sw.Stop();
                    isScaleSuccess = false;
                    isRetry = false;
                    this.LogMsg(9, setupDef, "CheckAnswerFile:answer file size did not settle in time.", para);
                    result = 9;
                }
            }
            catch (Exception ex)
            {
                // Up to EXCEPTION_COUNT attempts any error is retried. After that only messages
                // containing "550" keep the poll going, and they are still subject to the time
                // limit below.
                isScaleSuccess = true;
                if (Settings.Default.EXCEPTION_COUNT < attempt)
                {
                    if (!ex.Message.Contains("550"))
                    {
                        isScaleSuccess = false;
                    }
                }
                // The 180-second limit applies to errors here and to unsettled sizes in the try
                // block above.
                if (sw.ElapsedMilliseconds > 180000)
                {
                    isScaleSuccess = false;
                    sw.Stop();
                }
                if (!isScaleSuccess)
                {
                    isRetry = false;
                    this.LogMsg(9, setupDef, "CheckAnswerFile:" + ex.Message, para);
                    result = 9;
                }
                else
                {
                    Thread.Sleep(Settings.Default.INTERVAL);
                }
            }
            finally
            {
                if (ftpWebResponse != null)
                {
                    ftpWebResponse.Close();
                    ftpWebResponse = null;
                }
                if (ftpWebRequest != null)
                {
                    ftpWebRequest = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Downloads with RETR in 1024-byte chunks. Every exception is retried until attempt equals
        /// EXCEPTION_COUNT, and then the result is 9.
        /// </summary>
        private int ReceiveFile(ReceiveFileType type, SETUP_DEF setupDef, FtpOperatePara para, int attempt, ref bool isRetry, ref bool isScaleSuccess)
        {
            FTPOPERATION operation = FTPOPERATION.DOWNLOAD;
            int result = 0;
            FtpWebRequest ftpWebRequest = null;
            FtpWebResponse ftpWebResponse = null;
            Stream stream = null;
            FileStream fileStream = null;
            try
            {
                string filename = (ReceiveFileType.DOWNLOAD == type) ? para.receiveFileName : para.answerFileName;
                ftpWebRequest = Credential(ftpWebRequest, "RETR", setupDef, filename);
                LogMsg(10, setupDef, ftpWebRequest.RequestUri.ToString(), para, operation);
                ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                stream = ftpWebResponse.GetResponseStream();
                // The downloaded receive file is saved as ScaleName(Ip) followed by the remote
                // name, while the answer file keeps its remote name.
                string path = ((ReceiveFileType.DOWNLOAD == type) ? (setupDef.ScaleName + "(" + setupDef.Ip + ")" + para.receiveFileName) : para.answerFileName);
                string localPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + path;
                if (para.slpLinkMode)
                {
                    // In slpLinkMode the file goes beside originalFileName and takes its base name
                    // as a prefix. For example, C:\x\plu.csv with answer file ANS.CSV gives
                    // C:\x\plu_ANS.CSV.
                    localPath = Path.GetDirectoryName(para.originalFileName) + Path.DirectorySeparatorChar.ToString() + Path.GetFileNameWithoutExtension(para.originalFileName) + "_" + path;
                }
                // FileMode.Create overwrites any earlier copy with the same name.
                fileStream = new FileStream(localPath, FileMode.Create, FileAccess.Write);
                byte[] buffer = new byte[1024];
                while (true)
                {
                    int bytesRead = stream.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    fileStream.Write(buffer, 0, bytesRead);
                }
                // Success clears the retry flag and leaves result 0.
                isRetry = false;
            }
            catch (Exception ex)
            {
                isScaleSuccess = true;
                if (attempt == Settings.Default.EXCEPTION_COUNT)
                {
                    isScaleSuccess = false;
                }
                if (!isScaleSuccess)
                {
                    isRetry = false;
                    this.LogMsg(9, setupDef, "ReceiveFile" + ex.Message, para);
                    result = 9;
                }
                else
                {
                    Thread.Sleep(Settings.Default.INTERVAL);
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                    stream = null;
                }
                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                    fileStream = null;
                }
                if (ftpWebResponse != null)
                {
                    ftpWebResponse.Close();
                    ftpWebResponse = null;
                }
                if (ftpWebRequest != null)
                {
                    ftpWebRequest = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Removes the answer file with DELE. A 550 reply counts as success because the file is
        /// already absent.
        /// </summary>
        private int DeleteFile(SETUP_DEF setupDef, FtpOperatePara para, ref bool isScaleSuccess, int attempt, ref bool isRetry)
        {
            FTPOPERATION operation = FTPOPERATION.DELETE;
            int result = 0;
            FtpWebRequest ftpWebRequest = null;
            FtpWebResponse ftpWebResponse = null;
            try
            {
                ftpWebRequest = Credential(ftpWebRequest, "DELE", setupDef, para.answerFileName);
                LogMsg(10, setupDef, ftpWebRequest.RequestUri.ToString(), para, operation);
                ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse();
                isRetry = false;
            }
            catch (InvalidOperationException ex)
            {
                isScaleSuccess = true;
                // A 421 is retried until the last attempt. A 550 stops retrying with result 0, and
                // any other FTP error fails at once.
                if (ex.Message.Contains("421"))
                {
                    LogMsg(18, setupDef, "DeleteFile:" + ex.Message, para);
                    if (Settings.Default.EXCEPTION_COUNT == attempt)
                    {
                        isScaleSuccess = false;
                    }
                }
                else if (ex.Message.Contains("550"))
                {
                    LogMsg(10, setupDef, "Normal:" + para.answerFileName + " file is not exist on sclase.", para, operation);
                    isRetry = false;
                }
                else
                {
                    isScaleSuccess = false;
                }
                if (!isScaleSuccess)
                {
                    isRetry = false;
                    this.LogMsg(9, setupDef, "DeleteFile:" + ex.Message, para);
                    result = 9;
                }
                else
                {
                    Thread.Sleep(Settings.Default.INTERVAL);
                }
            }
            catch (Exception ex2)
            {
                // Non-FTP exceptions fail without clearing isRetry. The nonzero result still stops
                // DoAction's loop.
                isScaleSuccess = false;
                this.LogMsg(9, setupDef, "DeleteFile:" + ex2.Message, para);
                result = 9;
            }
            finally
            {
                if (ftpWebResponse != null)
                {
                    ftpWebResponse.Close();
                    ftpWebResponse = null;
                }
                if (ftpWebRequest != null)
                {
                    ftpWebRequest = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Applies CONNECTION_TIMEOUT. Only the answer-size check passes its own timeout.
        /// </summary>
        private FtpWebRequest Credential(FtpWebRequest ftpReq, string method, SETUP_DEF setupDef, string filename)
        {
            return Credential(ftpReq, method, setupDef, filename, Settings.Default.CONNECTION_TIMEOUT);
        }
        private FtpWebRequest Credential(FtpWebRequest ftpReq, string method, SETUP_DEF setupDef, string filename, int timeOut)
        {
            // The incoming ftpReq is replaced, so callers use the returned request. FTP_FOLDER is
            // formatted with Ip and Port, and filename is appended when it is not null or empty.
            ftpReq = (FtpWebRequest)WebRequest.Create(string.Format(Settings.Default.FTP_FOLDER, setupDef.Ip, setupDef.Port) + (string.IsNullOrEmpty(filename) ? string.Empty : filename));
            ftpReq.Credentials = new NetworkCredential(setupDef.User, setupDef.Password);
            ftpReq.Method = method;
            // Binary, passive, no proxy and kept alive, so later requests to the same scale can
            // reuse the control connection.
            ftpReq.KeepAlive = true;
            ftpReq.UseBinary = true;
            ftpReq.UsePassive = true;
            ftpReq.Proxy = null;
            ftpReq.Timeout = timeOut;
            return ftpReq;
        }
        /// <summary>
        /// Sends a PWD with KeepAlive false so that the connection is closed after this request.
        /// Errors are only logged, with code 15.
        /// </summary>
        private void DisconnectFtp(SETUP_DEF setupDef, FtpOperatePara para)
        {
            FtpWebRequest ftpWebRequest = null;
            try
            {
                ftpWebRequest = Credential(ftpWebRequest, "PWD", setupDef, null);
                ftpWebRequest.KeepAlive = false;
                ftpWebRequest.Method = "PWD";
                using (FtpWebResponse ftpWebResponse = (FtpWebResponse)ftpWebRequest.GetResponse())
                {
                    if (ftpWebResponse != null)
                    {
                        ftpWebResponse.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogMsg(15, setupDef, "DisconnectFtp:" + ex.Message, para);
            }
            ftpWebRequest = null;
        }
        /// <summary>
        /// Each overload fills in a default SETUP_DEF, a null message or FTPOPERATION.NONE and
        /// forwards the call to the five-argument version.
        /// </summary>
        public void LogMsg(int sts, FtpOperatePara para)
        {
            LogMsg(sts, default(SETUP_DEF), para);
        }
        public void LogMsg(int sts, SETUP_DEF setupDef, FtpOperatePara para)
        {
            LogMsg(sts, setupDef, null, para);
        }
        public void LogMsg(int sts, string str, FtpOperatePara para)
        {
            LogMsg(sts, default(SETUP_DEF), str, para);
        }
        public void LogMsg(int sts, SETUP_DEF setupDef, string str, FtpOperatePara para)
        {
            LogMsg(sts, setupDef, str, para, FTPOPERATION.NONE);
        }
        /// <summary>
        /// Picks the LOG_SENTENCE template indexed by sts, fills it in for that code, and writes it
        /// to the console and to a log file.
        /// </summary>
        public void LogMsg(int sts, SETUP_DEF setupDef, string str, FtpOperatePara para, FTPOPERATION FtpOp)
        {
            string format = Settings.Default.LOG_SENTENCE[sts];
            string scaleName = "";
            string processName = string.Empty;
            string scaleNoText = string.Empty;
            // The process name is computed here but not used in any of the format calls below.
            if (para.processType == TeltavikDriver.Process.upload)
            {
                processName = "additions";
            }
            else if (para.processType == TeltavikDriver.Process.delete)
            {
                processName = "deletions";
            }
            else if (para.processType == TeltavikDriver.Process.download)
            {
                processName = "download";
            }
            // int.Parse runs outside the try below, so a non-empty, non-numeric ScaleNo throws to
            // the caller.
            if (!string.IsNullOrEmpty(setupDef.ScaleNo) && int.Parse(setupDef.ScaleNo) > -1)
            {
                scaleNoText = "ScaleNo=" + setupDef.ScaleNo;
            }
            if (!string.IsNullOrEmpty(setupDef.ScaleName))
            {
                scaleName = setupDef.ScaleName;
            }
            // Each code fills its template with a different set of arguments. Code 15 keeps the
            // template unchanged, and unknown codes log an empty line.
            switch (sts)
            {
                case 6:
                    format = string.Format(format, Settings.Default.DATATYPE[(int)para.dataType], scaleNoText);
                    break;
                case 7:
                    format = string.Format(format, para.originalFileName);
                    break;
                case 9:
                    format = string.Format(format, setupDef.Ip, setupDef.Port, "\r\n" + str, scaleName);
                    break;
                case 10:
                    {
                        string[] urlParts = str.Split('/');
                        string logUrl = string.Empty;
                        foreach (string urlPart in urlParts)
                        {
                            if (urlPart == "ftp:")
                            {
                                logUrl = logUrl + urlPart + "//" + scaleName + "(";
                            }
                            else if (new Regex("[0-9]+.[0-9]+.[0-9]+.[0-9]+").IsMatch(urlPart))
                            {
                                logUrl = logUrl + urlPart + ")/";
                            }
                            else
                            {
                                logUrl += urlPart;
                            }
                        }
                        format = string.Format(format, FtpOp, logUrl);
                        break;
                    }
                case 17:
                    format = string.Format(format, str);
                    break;
                case 18:
                    format = string.Format(format, scaleName);
                    break;
                case 15:
                    break;
                default:
                    format = string.Empty;
                    break;
            }
            try
            {
                // By default the log is ScaleName(Ip)FtpLog.txt next to the entry assembly. In
                // slpLinkMode it is the shared LOGFILENAME.
                string path = setupDef.ScaleName + "(" + setupDef.Ip + ")FtpLog.txt";
                string logPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\" + path;
                if (para.slpLinkMode)
                {
                    logPath = Settings.Default.LOGFILENAME;
                }
                // Appends to the log, writing an RFC1123 ("R") timestamp and a blank line in
                // normal mode, or a "G" timestamp in slpLinkMode.
                using (StreamWriter streamWriter = new StreamWriter(logPath, append: true, System.Text.Encoding.Default))
                {
                    Console.WriteLine(format);
                    if (!para.slpLinkMode)
                    {
                        streamWriter.WriteLine(DateTime.Now.ToString("R") + " : " + format);
                        streamWriter.WriteLine();
                    }
                    else
                    {
                        streamWriter.WriteLine(DateTime.Now.ToString("G") + "  " + format);
                    }
                }
            }
            catch
            {
                // A log write failure is reported only on the console and never reaches the
                // caller.
                Console.WriteLine("Failed to create log files.");
                Console.WriteLine();
            }
        }
    }
}
