/*
 * Runs one FTP job per target scale in parallel and counts how many scales succeeded and how many
 * failed. DoAction starts FtpOperateThread.DoAction asynchronously through a delegate for each
 * SETUP_DEF in the list. All of these calls share one job object and the same parameter object.
 * DoAction then polls on the calling thread until every call has completed, collecting each result
 * with EndInvoke. OnFinishedThread tallies the results into counters, which are returned in an
 * FtpOperateRes.
 */
using static AldeLor.TeltavikDriver;
using System;
using System.Collections.Generic;
using System.Threading;

namespace AldeLor
{
    public class FtpOperate
    {
        /// <summary>
        /// Matches FtpOperateThread.DoAction so that it can be run through BeginInvoke and
        /// EndInvoke.
        /// </summary>
        private delegate FtpOperateThreadRes FtpOperateDelegate(SETUP_DEF setupDef, FtpOperatePara para);

        public enum FTPOPERATION
        {
            NONE = 0,   // フリー
            DELETE,     // 削除
            UPLOAD,     // アップロード
            DOWNLOAD,   // ダウンロード
            SIZECHECK,  // サイズチェック
        }

        private List<SETUP_DEF> listSetupDef = null;    // 対象計重器情報リスト
        
        /// <summary>
        /// Only the constructor resets these, so repeated DoAction calls on one instance add to the
        /// same counts.
        /// </summary>
        private int scaleSuccessProc = 0;                // 計重器ごとの成功処理数
        private int scaleFailProc = 0;                   // 計重器ごとの失敗処理数

        public FtpOperate(List<SETUP_DEF> _listSetupDef)
        {
            listSetupDef = _listSetupDef;
            scaleSuccessProc = 0;
            scaleFailProc = 0;
        }


        public FtpOperateRes DoAction(FtpOperatePara para)
        {
            FtpOperateThread ftpThreadJob = new FtpOperateThread();

            FtpOperateDelegate FtpThreadDelegate = new FtpOperateDelegate(ftpThreadJob.DoAction);
            List<IAsyncResultInfo> listAsyncResultInfo = new List<IAsyncResultInfo>();

            int idx = 0;
            foreach (SETUP_DEF setupDef in listSetupDef)
            {
                // Every scale's call receives the same para instance and the same job object.
                IAsyncResult ar = FtpThreadDelegate.BeginInvoke(setupDef, para, null, setupDef);
                listAsyncResultInfo.Add(new IAsyncResultInfo(idx, ar));
                idx++;
            }

            // Polls rather than blocks. With an empty list, the first pass finds nothing pending
            // and the loop exits without sleeping.
            while (true)
            {
                foreach (IAsyncResultInfo info in listAsyncResultInfo)
                {
                    if(info.isFin)
                    {
                        continue;
                    }
                    if (info.ar.IsCompleted)
                    {
                        // EndInvoke rethrows any exception the job threw, which would leave
                        // DoAction before the remaining results are collected.
                        FtpOperateThreadRes res = FtpThreadDelegate.EndInvoke(info.ar);
                        OnFinishedThread(res);
                        // Marked as finished so that EndInvoke is called only once for each call.
                        info.isFin = true;
                    }

                }
                bool bIsFin = true;
                foreach (IAsyncResultInfo info in listAsyncResultInfo)
                {
                    if(!info.isFin)
                    {
                        bIsFin = false;
                        break;
                    }
                }
                if (bIsFin)
                {
                    break;
                }
                // Waits INTERVAL milliseconds, taken from the settings, between polling passes.
                System.Threading.Thread.Sleep(Properties.Settings.Default.INTERVAL);
            }

            FtpOperateRes ret = new FtpOperateRes();
            // sts is always 0 here; success and failure are reported only through the two counts.
            ret.sts = 0;
            ret.scaleSuccessProc = scaleSuccessProc;
            ret.scaleFailProc = scaleFailProc;

            return ret;
        }

        /// <summary>
        /// Runs on the thread that called DoAction, inside the polling loop, so the counters are
        /// changed only from that thread.
        /// </summary>
        private void OnFinishedThread(FtpOperateThreadRes res)
        {
            if(res.isScaleSuccess)
            {
                scaleSuccessProc++;
            }
            else
            {
                scaleFailProc++;
            }

        }
        /// <summary>
        /// Pairs each pending call with its position in the list and a flag that stops it from
        /// being collected twice.
        /// </summary>
        private class IAsyncResultInfo
        {
            public int idx
            {
                get
                {
                    return _idx;
                }
            }
            public IAsyncResult ar
            {
                get
                {
                    return _ar;
                }


            }
            public bool isFin
            {
                get;
                set;
            }
            private int _idx = 0;
            private IAsyncResult _ar = null;

            public IAsyncResultInfo(int idx, IAsyncResult ar)
            {
                _idx = idx;
                _ar = ar;
                isFin = false;
            }
        }
    }
    /// <summary>
    /// One request, passed as the same object to every scale's job. FileNameMapping.DoAction reads
    /// originalFileName from it for format and logo data.
    /// </summary>
    public class FtpOperatePara
    {
        public Process processType { get; set; }
        public DATATYPE dataType { get; set; }
        public string originalFileName { get; set; }
        public string sendFileName { get; set; }
        public string answerFileName { get; set; }
        public string receiveFileName { get; set; }

        public bool slpLinkMode { get; set; }     // STソフト連携モードか

        public FtpOperatePara()
        {
            processType = Process.upload;
            dataType = DATATYPE.ISHDRV_SCALEDATA_NONE;
            originalFileName = string.Empty;
            sendFileName = string.Empty;
            answerFileName = string.Empty;
            receiveFileName = string.Empty;
            slpLinkMode = false;
        }

        /// <summary>
        /// Copies all seven properties into a new object, so the copy can be changed without
        /// changing the original.
        /// </summary>
        public FtpOperatePara Clone()
        {
            FtpOperatePara para = new FtpOperatePara();

            para.processType = this.processType;
            para.dataType = this.dataType;
            para.originalFileName = this.originalFileName;
            para.sendFileName = this.sendFileName;
            para.answerFileName = this.answerFileName;
            para.receiveFileName = this.receiveFileName;
            para.slpLinkMode = this.slpLinkMode;

            return para;
        }

    }
    public class FtpOperateRes
    {
        public int sts { get;set;}
        public int scaleSuccessProc { get; set; }
        public int scaleFailProc { get; set; }

        public FtpOperateRes()
        {
            sts = 0;
            scaleSuccessProc = 0;
            scaleFailProc = 0;
        }
    }
}
