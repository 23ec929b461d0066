/*
 * Applies the wizard's page settings to a report's first section. It sets the paper size,
 * orientation, the section width and the body height, then stops there for dashboard reports.
 * Other reports also get margins, a page footer and header filled with information boxes, and a
 * custom property. The header and footer setup ask the mapper which panels belong in each band,
 * then create them through the factory. Their show conditions must stay in step with the mapper,
 * since every panel is looked up with First, which throws if the mapper left it out.
 */
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IInfoPanelFactory = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.IPageSettingsInfoPanelsFactory;
    internal sealed class ReportPageSettingsBuilder : PageSettingsProcessorBase
    {
        private IInfoPanelFactory _panelsFactory;
        private InfoPanelControlsMapper _panelControlsMapper;
        private ReportWizardReportType _reportType;

        public ReportPageSettingsBuilder(PageSettingsModel pageSettings, ReportWizardReportType reportType) : base(pageSettings)
        {
            // The factory uses the base class's CreateTextBox, and the mapper shares the same
            // settings as this builder.
            _panelsFactory = new InfoPanelFactory2(CreateTextBox);
            _panelControlsMapper = new InfoPanelControlsMapper(pageSettings);
            _reportType = reportType;
        }

        internal override Report SetupPageSettings(Report report)
        {
            // Runs first because the footer and header read the section width that this step sets.
            SetupSize(report);

            // Dashboards get only the paper size, without margins, bands or information boxes.
            if (_reportType == ReportWizardReportType.RdlDashboard)
            {
                return report;
            }

            SetupMargins(report);
            SetupPageFooterComponents(report);
            SetupPageHeaderComponents(report);
            AddCustomProperty(report);

            return report;
        }

        private void SetupSize(Report report)
        {
            // Everything here touches only the first section, and a report with no sections is
            // left unchanged.
            if (report.ReportSections.Count > 0)
            {
                report.ReportSections[0].Page.PageWidth = this.PageSettings.PaperSize.Width.ConvertToGlobalUnits();
                report.ReportSections[0].Page.PageHeight = this.PageSettings.PaperSize.Height.ConvertToGlobalUnits();
                report.ReportSections[0].Page.PaperOrientation = this.PageSettings.Orientation;

                // Section width is the paper width minus the left and right margins. For example,
                // 8.5 inches with 1 inch margins gives 6.5 inches, and an invalid or negative
                // result keeps the existing width.
                var sectionWidth = this.PageSettings.PaperSize.Width - new Length(this.PageSettings.MarginValue.Left + this.PageSettings.MarginValue.Right, Length.Unit.Inches);
                if (sectionWidth.IsValid && sectionWidth.ToInches() >= 0)
                {
                    report.ReportSections[0].Width = sectionWidth.ConvertToGlobalUnits();
                }

                // Body height is worked out the same way: for example, 11 inches with 1 inch top
                // and bottom margins gives 9 inches.
                var bodyHeight = this.PageSettings.PaperSize.Height - new Length(this.PageSettings.MarginValue.Top + this.PageSettings.MarginValue.Bottom, Length.Unit.Inches);

                if (bodyHeight.IsValid && bodyHeight.ToInches() >= 0)
                {
                    report.ReportSections[0].Body.Height = bodyHeight.ConvertToGlobalUnits();
                }
            }
        }

        private void SetupMargins(Report report)
        {
            if (report.ReportSections.Count > 0)
            {
                report.ReportSections[0].Page.BottomMargin = new Length(PageSettings.MarginValue.Bottom, Length.Unit.Inches).ConvertToGlobalUnits();
                report.ReportSections[0].Page.TopMargin = new Length(PageSettings.MarginValue.Top, Length.Unit.Inches).ConvertToGlobalUnits();
                report.ReportSections[0].Page.LeftMargin = new Length(PageSettings.MarginValue.Left, Length.Unit.Inches).ConvertToGlobalUnits();
                report.ReportSections[0].Page.RightMargin = new Length(PageSettings.MarginValue.Right, Length.Unit.Inches).ConvertToGlobalUnits();
            }
        }

        private void SetupPageFooterComponents(Report report)
        {
            if (!PageSettings.IncludePageFooter || report.ReportSections.Count <= 0)
            {
                return;
            }

            // Replaces any existing footer with a new band that uses the default height and print
            // options.
            report.ReportSections[0].Page.PageFooter = new PageHeaderFooter()
            {
                Height = ReportDefaults.PageSettingsFooterHeaderHeight.ConvertToGlobalUnits(),
                PrintOnFirstPage = ReportDefaults.PageSettingsFooterHeaderPrintOnFirtsPage,
                PrintOnLastPage = ReportDefaults.PageSettingsFooterHeaderPrintOnLastPage,
            };

            var footerHeight = report.ReportSections[0].Page.PageFooter.Height;
            var bodyWidth = report.ReportSections[0].Width;
            var footerCollection = report.ReportSections[0].Page.PageFooter.ReportItems;

            // The early return guarantees a footer is included, so the mapper holds page numbers
            // and the date whenever they are shown.
            var controls = this._panelControlsMapper.GetFooterControlsMap(bodyWidth);

            if (PageSettings.ShowPageNumbers)
            {
                footerCollection.Add(
                    _panelsFactory.CreatePageNumbers(
                        bodyWidth,
                        footerHeight,
                        controls.First(f => f.Type == InfoPanelType.PageNumbers).Width));
            }

            if (PageSettings.ShowCurrentDate)
            {
                footerCollection.Add(
                    _panelsFactory.CreateCurrentDate(
                        footerHeight,
                        controls.First(f => f.Type == InfoPanelType.CurrentDate).Width));
            }

            // Must match the mapper's footer rule for the report name, or First will throw.
            if (!this.PageSettings.IncludePageHeader && PageSettings.ShowReportName)
            {
                footerCollection.Add(
                    _panelsFactory.CreateReportName(
                        bodyWidth,
                        footerHeight,
                        controls.First(f => f.Type == InfoPanelType.ReportName).Width));
            }
        }

        private void SetupPageHeaderComponents(Report report)
        {
            if (!PageSettings.IncludePageHeader || report.ReportSections.Count <= 0)
            {
                return;
            }

            report.ReportSections[0].Page.PageHeader = new PageHeaderFooter()
            {
                Height = ReportDefaults.PageSettingsFooterHeaderHeight.ConvertToGlobalUnits(),
                PrintOnFirstPage = ReportDefaults.PageSettingsFooterHeaderPrintOnFirtsPage,
                PrintOnLastPage = ReportDefaults.PageSettingsFooterHeaderPrintOnLastPage,
            };

            var headerHeight = report.ReportSections[0].Page.PageHeader.Height;
            var bodyWidth = report.ReportSections[0].Width;
            var headerCollection = report.ReportSections[0].Page.PageHeader.ReportItems;

            // When there is no footer, page numbers and the date move up here; these conditions
            // repeat the mapper's header rule.
            var controls = this._panelControlsMapper.GetHeaderControlsMap(bodyWidth);

            if (PageSettings.ShowPageNumbers && !PageSettings.IncludePageFooter)
            {
                headerCollection.Add(
                    _panelsFactory.CreatePageNumbers(
                        bodyWidth,
                        headerHeight,
                        controls.First(c => c.Type == InfoPanelType.PageNumbers).Width));
            }

            if (PageSettings.ShowCurrentDate && !PageSettings.IncludePageFooter)
            {
                headerCollection.Add(
                    _panelsFactory.CreateCurrentDate(
                        headerHeight,
                        controls.First(c => c.Type == InfoPanelType.CurrentDate).Width));
            }

            // IncludePageHeader is already true after the early return, so this depends on
            // ShowReportName alone.
            if (PageSettings.IncludePageHeader && PageSettings.ShowReportName)
            {
                headerCollection.Add(
                    _panelsFactory.CreateReportName(
                        bodyWidth,
                        headerHeight,
                        controls.First(c => c.Type == InfoPanelType.ReportName).Width));
            }
        }
    }
}
