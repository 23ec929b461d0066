/*
 * Extends the base page-size model with the wizard's margin choice and header and footer options,
 * and exposes them through IPageSettings. The constructor sets defaults by report type. Dashboards
 * get a fixed 9 by 6 inch custom paper; every other type gets the first size source, Normal
 * margins and the default paper. The margin is chosen by display name and kept both as an enum and
 * as its Margin value.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Printing;
using GrapeCity.Viewer.Common;
using Margin = GrapeCity.Viewer.Common.Margin;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class PageSettingsViewModel : PageSettingsBase, IPageSettings
    {
        private MarginType marginType;
        private Margin marginValue;

        private bool includePageHeader;
        private bool includePageFooter;
        private bool showPageNumbers;
        private bool showCurrentDate;
        private bool showReportName;
        private bool isPageReport;

        public PageSettingsViewModel(ReportWizardReportType reportType)
        {
            // Captured before the defaults are set; only Page reports set this flag.
            isPageReport = reportType == ReportWizardReportType.Page;
            InitializeDefaultValues(reportType);
        }

        private void InitializeDefaultValues(ReportWizardReportType reportType)
        {
            if (reportType == ReportWizardReportType.RdlDashboard)
            {
                // Dashboard returns early, so the size source, margin type and paper name setters
                // never run. marginValue stays unassigned and no Orientation is derived from this
                // paper.
                PaperSize = new DesignPaperSize(PaperSizeResolver.CustomPaperName, 
                    UnitConverter.ConvertToGlobalUnits(new Length("9in")), 
                    UnitConverter.ConvertToGlobalUnits(new Length("6in")), 
                    PaperKind.Custom
                    );
                return;
            }

            // The first source starts a reload only if it differs from the current one. That
            // reload finishes later and picks its paper by kind, while the PaperName line below
            // sets the default paper right away.
            SelectedSizeSource = SizeSourceNames[0];
            MarginType = MarginTypeMapper.GetMarginName(ViewModels.MarginType.Normal);
            PaperName = PageSettingsHelper.GetDefaultPaperName(PaperSizeResolver);            
        }
        
        internal bool IsPageReport => isPageReport;
        
        public Margin MarginValue => marginValue;
        
        public void SetOrientation()
        {
            if (Width.ToPoints() > Height.ToPoints())
            {
                Orientation = PaperOrientation.Landscape;
            }
            else
            {
                Orientation = PaperOrientation.Portrait;
            }
        }
        
        public string[] MarginTypeNames => MarginTypeMapper.GetMarginNames();
        
        public string MarginType
        {
            // Reads back through the mapper, so the name shown is the resource text for the stored
            // enum.
            get => MarginTypeMapper.GetMarginName(this.marginType);
            set
            {
                // The result is not checked. An unknown name leaves marginType at Normal, so
                // marginValue becomes 1.0 on all four sides.
                MarginTypeMapper.TryGetMarginType(value, out marginType);
                marginValue = MarginTypeMapper.GetMarginValue(marginType);
                RaisePropertyChanged(nameof(MarginType));
            }
        }

        public bool IncludePageHeader
        {
            get  => includePageHeader;
            set
            {
                includePageHeader = value;
                RaisePropertyChanged(nameof(IncludePageHeader));
            }
        }

        public bool IncludePageFooter
        {
            get => includePageFooter;
            set
            {
                includePageFooter = value;
                RaisePropertyChanged(nameof(IncludePageFooter));
            }
        }

        public bool ShowPageNumbers
        {
            get => showPageNumbers;
            set
            {
                showPageNumbers = value;
                RaisePropertyChanged(nameof(ShowPageNumbers));
            }
        }

        public bool ShowCurrentDate
        {
            get => showCurrentDate;
            set
            {
                showCurrentDate = value;
                RaisePropertyChanged(nameof(ShowCurrentDate));
            }
        }

        public bool ShowReportName
        {
            get => showReportName;
            set
            {
                showReportName = value;
                RaisePropertyChanged(nameof(ShowReportName));
            }
        }
    }
}
