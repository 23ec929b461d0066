/*
 * Runs a credentials callback as an AsyncTask: any exception the callback throws is recorded, then
 * the base ThreadProc in the finally block raises ResultReady, so listeners are notified whether
 * or not the callback failed.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal class AsyncCredentialsTask : AsyncTask
    {
        private readonly Action _getCredentials;

        public AsyncCredentialsTask(Control owner, Action getCredentials) : base(owner)
        {
            _getCredentials = getCredentials;
        }

        public override void ThreadProc()
        {
            try
            {
                _getCredentials();
            }
            catch (Exception e)
            {
                SetException(e);
            }
            finally
            {
                base.ThreadProc();
            }
        }
    }
}
