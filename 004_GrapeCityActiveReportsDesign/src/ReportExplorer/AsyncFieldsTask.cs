/*
 * Runs a field-loading callback as an AsyncTask and exposes the result through Fields. On success
 * Fields holds the returned list; if the callback throws, Fields is left unassigned, the exception
 * is stored, and the base ThreadProc still raises ResultReady.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ReportExplorer.ARFields;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal class AsyncFieldsTask : AsyncTask
    {
        private readonly Func<List<FieldInfo>> _getFields;

        public AsyncFieldsTask(Control owner, Func<List<FieldInfo>> getFields) : base(owner)
        {
            _getFields = getFields;
        }

        public List<FieldInfo> Fields { get; private set; }

        public override void ThreadProc()
        {
            try
            {
                Fields = _getFields();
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
