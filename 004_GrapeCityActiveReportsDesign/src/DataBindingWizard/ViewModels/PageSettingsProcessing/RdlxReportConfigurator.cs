/*
 * Applies the wizard's page settings to the sections of an RDLX report. SetupPageSettings walks
 * the requested number of sections, reusing the report's first existing section and appending new
 * named ones for the rest. On each section it sets page size, orientation and body size. For every
 * report type except dashboards, it also sets margins, builds footer and header bands with their
 * information text boxes, and records the paper kind as a custom property. Panel widths come from
 * PanelControlsMapper and the text boxes from the panels factory, so both must agree on which
 * panels each band holds.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using static GrapeCity.ActiveReports.Design.DataBindingWizard.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    internal sealed class RdlxReportConfigurator : PageSettingsBaseConfigurator
    {
        private IPageSettingsInfoPanelsFactory _panelsFactory;
        private PanelControlsMapper _panelControlsMapper;
        private ReportWizardReportType _reportType;

        public RdlxReportConfigurator(PageSettings settings,
            ReportWizardReportType reportType,
            int countSections, IReportWizardNameCreationService nameCreationService)
            : this(settings, reportType, nameCreationService)
        {
            // Set after the chained constructor runs; the three-argument constructor keeps the
            // field initializer's value of 1. A count of zero or less makes SetupPageSettings
            // change nothing.
            _sectionsCount = countSections;
        }

        private int _sectionsCount = 1;

        public RdlxReportConfigurator(PageSettings settings,
            ReportWizardReportType reportType, IReportWizardNameCreationService nameCreationService) : base(settings, nameCreationService)
        {
            // The panels factory receives the text-box builder and this object's CreateComponent
            // method.
            _panelsFactory = new RdlxReportPageSettingInfoPanels(ReportInfoHelper.CreateTextBox, CreateComponent);
            _panelControlsMapper = new PanelControlsMapper(settings);

            _reportType = reportType;
        }

        private ReportSection CreateAndGetSection(Report report)
        {
            ReportSection section = CreateReportSection(report);

            report.ReportSections.Add(section);

            return section;
        }

        private ReportSection CreateReportSection(Report report)
        {
            var section = new ReportSection()
            {
                Name = GetNextSectionName(report)
            };

            return section;
        }

        private string GetNextSectionName(Report report)
        {
            // Returns null while the report has no sections, so a first section created here gets
            // no name from this method.
            string sectionName = null;
            var defaultLocaleService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (report.ReportSections.Count > 0)
            {
                sectionName = _reportType == ReportWizardReportType.RdlDashboard
                    ? defaultLocaleService.DefaultDashboardSectionName
                    : defaultLocaleService.DefaultMultiSectionSectionName;
                // Count + 1 is the new section's 1-based position, because the name is computed
                // before the section is added; with two existing sections the suffix is 3.
                sectionName += (report.ReportSections.Count + 1).ToString();
            }

            return sectionName;
        }

        internal override Report SetupPageSettings(Report report)
        {
            for (int i = 0; i < _sectionsCount; i++)
            {
                // Only the first pass may reuse an existing section; e.g. a report with one
                // section and a count of 3 keeps that section and appends two more, suffixed 2 and
                // 3.
                var section = (i == 0 && report.ReportSections.Any() ? report.ReportSections[0] : CreateAndGetSection(report));

                SetupSize(section);
                // Dashboard sections get only size and orientation, with no margins, bands or
                // paper-kind property.
                if (_reportType != ReportWizardReportType.RdlDashboard)
                {
                    SetupMargins(section);
                    SetupPageFooterComponents(section);
                    SetupPageHeaderComponents(section);
                    AddCustomProperty(section);
                }
            }
            return report;
        }

        private void AddCustomProperty(ReportSection section)
        {
            if (section == null)
                return;

            PageKindWriter.AddCustomProperty(section.CustomProperties, this.PageSettings.PaperSize.PaperKind);
        }

        private void SetupSize(ReportSection section)
        {
            if (section == null)
                return;

            section.Page.PageWidth = CommonTools.UnitConverter.ConvertToGlobalUnits(this.PageSettings.PaperSize.Width);
            section.Page.PageHeight = CommonTools.UnitConverter.ConvertToGlobalUnits(this.PageSettings.PaperSize.Height);
            section.Page.PaperOrientation = this.PageSettings.Orientation;
            
            // Usable width is paper width minus the left and right margins, which are in inches;
            // e.g. 8.5 in paper with 1 in margins gives 6.5 in. A negative or invalid result
            // leaves the section width untouched.
            var width = this.PageSettings.PaperSize.Width - new Length(this.PageSettings.MarginValue.Left + this.PageSettings.MarginValue.Right, Length.Unit.Inches);
            if (width.IsValid && width.ToInches() >= 0)
                section.Width = CommonTools.UnitConverter.ConvertToGlobalUnits(width);

            // Body height follows the same rule, using the top and bottom margins.
            var height = this.PageSettings.PaperSize.Height - new Length(this.PageSettings.MarginValue.Top + this.PageSettings.MarginValue.Bottom, Length.Unit.Inches);
            if (height.IsValid && height.ToInches() >= 0)
                section.Body.Height = CommonTools.UnitConverter.ConvertToGlobalUnits(height);
        }

        private void SetupMargins(ReportSection section)
        {
            if (section == null)
                return;

            section.Page.BottomMargin = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Bottom, Length.Unit.Inches));
            section.Page.TopMargin = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Top, Length.Unit.Inches));
            section.Page.LeftMargin = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Left, Length.Unit.Inches));
            section.Page.RightMargin = CommonTools.UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Right, Length.Unit.Inches));
        }

        private void SetupPageFooterComponents(ReportSection section)
        {
            // Without the footer setting no footer band is created, and any PageFooter already on
            // a reused section is left as it was.
            if (!this.PageSettings.IncludePageFooter || section == null)
                return;

            section.Page.PageFooter = new PageReportModel.PageHeaderFooter()
            {
                Height = CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.PageSettingsFooterHeaderHeight),
                PrintOnFirstPage = CommonTools.Constants.PageSettingsFooterHeaderPrintOnFirtsPage,
                PrintOnLastPage = CommonTools.Constants.PageSettingsFooterHeaderPrintOnLastPage
            };

            // The footer band height and the section width (set by SetupSize when valid) drive the
            // box positions and the scaling of panel widths.
            var footerHeight = section.Page.PageFooter.Height;
            var sectionWidth = section.Width;
            var controls = section.Page.PageFooter.ReportItems;

            // Each First lookup below relies on the mapper having added that panel under matching
            // conditions; if the two sets of conditions drift apart, First throws
            // InvalidOperationException.
            var map = _panelControlsMapper.GetFooterControlsMap(sectionWidth);

            if (this.PageSettings.ShowPageNumbers)
                controls.Add(_panelsFactory.CreatePageNumbers(sectionWidth, footerHeight, map.First(x => x.Type == InfoPanelType.PageNumbers).Width));

            if (this.PageSettings.ShowCurrentDate)
                controls.Add(_panelsFactory.CreateCurrentDate(footerHeight, map.First(x => x.Type == InfoPanelType.CurrentDate).Width));

            // The report name goes to the footer only when there is no header, mirroring
            // GetFooterControlsMap.
            if (!this.PageSettings.IncludePageHeader && this.PageSettings.ShowReportName)
                controls.Add(_panelsFactory.CreateReportName(sectionWidth, footerHeight, map.First(x => x.Type == InfoPanelType.ReportName).Width));
        }

        private void SetupPageHeaderComponents(ReportSection section)
        {
            if (!this.PageSettings.IncludePageHeader || section == null)
                return;

            section.Page.PageHeader = new PageReportModel.PageHeaderFooter()
            {
                Height = CommonTools.UnitConverter.ConvertToGlobalUnits(CommonTools.Constants.PageSettingsFooterHeaderHeight),
                PrintOnFirstPage = CommonTools.Constants.PageSettingsFooterHeaderPrintOnFirtsPage,
                PrintOnLastPage = CommonTools.Constants.PageSettingsFooterHeaderPrintOnLastPage
            };

            var headerHeight = section.Page.PageHeader.Height;
            var sectionWidth = section.Width;
            var controls = section.Page.PageHeader.ReportItems;

            var map = _panelControlsMapper.GetHeaderControlsMap(sectionWidth);

            // Page numbers and date land in the header only when no footer exists, matching
            // GetHeaderControlsMap.
            if (this.PageSettings.ShowPageNumbers && !this.PageSettings.IncludePageFooter)
                controls.Add(_panelsFactory.CreatePageNumbers(sectionWidth, headerHeight, map.First(x => x.Type == InfoPanelType.PageNumbers).Width));

            if (this.PageSettings.ShowCurrentDate && !this.PageSettings.IncludePageFooter)
                controls.Add(_panelsFactory.CreateCurrentDate(headerHeight, map.First(x => x.Type == InfoPanelType.CurrentDate).Width));

            if (this.PageSettings.IncludePageHeader && this.PageSettings.ShowReportName)
                controls.Add(_panelsFactory.CreateReportName(sectionWidth, headerHeight, map.First(x => x.Type == InfoPanelType.ReportName).Width));
        }
    }
}
