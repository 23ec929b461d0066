using System;  
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using System.Runtime.CompilerServices;

using System.ComponentModel;

namespace TORLARA
{
    /// <summary>
    /// Summary description for rptRezeptList.
    /// </summary>
    public partial class rptRezeptList : GrapeCity.ActiveReports.SectionReport
    {
        private PageHeader PageHeader
        {
            get { return _PageHeader; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                 EventHandler handler = new EventHandler(PageHeader_Format); if (_PageHeader != null)
                    _PageHeader.Format -= handler;
                _PageHeader = value;
                if (_PageHeader != null)
                    _PageHeader.Format += handler;
            }
        }
        private Detail Detail
        {
            get { return _Detail; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Detail = value; }
        }
        private PageFooter PageFooter
        {
            get { return _PageFooter; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set
            {
                 EventHandler handler = new EventHandler(PageFooter_Format); if (_PageFooter != null)
                    _PageFooter.Format -= handler;
                _PageFooter = value;
                if (_PageFooter != null)
                    _PageFooter.Format += handler;
            }
        }
        public rptRezeptList()
        {
            //
            // Required for Windows Form Designer support
            //
            FetchData += new FetchEventHandler(this.rptRezeptList_FetchData);
            this.DataSourceChanged += new EventHandler(this.UserReport_DataSourceChanged);
            cursors = 0;
            pageHeaderFlg = false;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

    }
}
