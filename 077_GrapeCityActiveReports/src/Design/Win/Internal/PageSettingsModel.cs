/*
 * Carries the page options the wizard gathers (orientation, paper size, margins, and header and
 * footer choices) as plain settable properties with no checks or change notification.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class PageSettingsModel
    {
        public PaperOrientation Orientation { get; set; }

        public DdrDesigner.Designers.DesignPaperSize PaperSize { get; set; }

        public Margin MarginValue { get; set; }

        public bool IncludePageHeader { get; set; }

        public bool IncludePageFooter { get; set; }

        public bool ShowPageNumbers { get; set; }

        public bool ShowCurrentDate { get; set; }

        public bool ShowReportName { get; set; }
    }
}
