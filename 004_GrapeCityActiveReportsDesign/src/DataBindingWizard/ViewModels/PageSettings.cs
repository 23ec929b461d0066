/*
 * Plain data holder for the page choices the wizard passes on: orientation, paper size, margins
 * and which header or footer items to include. Nothing here validates or links the values.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class PageSettings
    {
        public PaperOrientation Orientation { get; set; }
        public DesignPaperSize PaperSize { get; set; }
        public Margin MarginValue { get; set; }

        public bool IncludePageHeader { get; set; }
        public bool IncludePageFooter { get; set; }
        public bool ShowPageNumbers { get; set; }
        public bool ShowCurrentDate { get; set; }
        public bool ShowReportName { get; set; }
    }
}
