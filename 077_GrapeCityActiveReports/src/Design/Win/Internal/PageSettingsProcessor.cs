/*
 * Applies page settings to a fixed-page report. It sets the report and page size, the orientation
 * and the margins, then adds information text boxes to the footer and header, and finally writes a
 * paper-kind custom property. Panel widths come from an InfoPanelControlsMapper given the
 * printable width. The boxes are built by InfoPanelFactory through the base class's CreateTextBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using IInfoPanelFactory = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.IPageSettingsInfoPanelsFactory;
    internal sealed class PageSettingsProcessor : PageSettingsProcessorBase
    {
        private readonly IInfoPanelFactory _panelsFactory;
        public PageSettingsProcessor(PageSettingsModel settings) : base(settings)
        {
            // The factory shares this processor's settings and builds its boxes with the base
            // class's text-box method.
            _panelsFactory = new InfoPanelFactory(CreateTextBox, settings);
        }

        internal override Report SetupPageSettings(Report reportItams)
        {
            // Precondition: the first body item must be a FixedPage with at least one page;
            // otherwise the cast or the index throws.
            var page = ((FixedPage) reportItams.Body.ReportItems[0]).Pages[0];
            SetupSize(reportItams);
            // Page size must be set before the footer and header steps, because the factory
            // positions boxes from page.Width and page.Height.
            SetupPageSize(page);
            SetupMargins(page);

            var layout = new InfoPanelControlsMapper(PageSettings);
            // Printable width: for example, 8.5in paper with 1in margins on each side gives 6.5in.
            var width = PageSettings.PaperSize.Width - new Length(PageSettings.MarginValue.Left + PageSettings.MarginValue.Right, Length.Unit.Inches);

            var footerComponents = layout.GetFooterControlsMap(width, true);
            SetupPageFooterComponents(page, footerComponents);
            var headerComponents = layout.GetHeaderControlsMap(width, true);
            SetupPageHeaderComponents(page, headerComponents);
            AddCustomProperty(reportItams);

            return reportItams;
        }

        private void SetupPageFooterComponents(Page page, IEnumerable<InfoPanel> controlsMap)
        {
            // First throws InvalidOperationException if the map has no entry of that type for a
            // panel that is switched on.
            if (PageSettings.ShowPageNumbers)
                page.ReportItems.Add(
                    _panelsFactory.CreatePageNumbers(
                    page.Width,
                    page.Height,
                    controlsMap.First(c => c.Type == InfoPanelType.PageNumbers).Width));

            if (PageSettings.ShowCurrentDate)
                page.ReportItems.Add(
                    _panelsFactory.CreateCurrentDate(
                    page.Height,
                    controlsMap.First(c => c.Type == InfoPanelType.CurrentDate).Width));
        }

        private void SetupPageHeaderComponents(Page page, IEnumerable<InfoPanel> controlsMap)
        {
            if (PageSettings.ShowReportName)
                page.ReportItems.Add(
                    _panelsFactory.CreateReportName(
                    page.Width,
                    Length.Empty,
                    controlsMap.First(c => c.Type == InfoPanelType.ReportName).Width));
        }

        private void SetupPageSize(Page page)
        {
            page.PaperOrientation = PageSettings.Orientation;
            page.Width = PageSettings.PaperSize.Width.ConvertToGlobalUnits();
            page.Height = PageSettings.PaperSize.Height.ConvertToGlobalUnits();
        }

        private void SetupSize(Report report)
        {
            report.Width = PageSettings.PaperSize.Width.ConvertToGlobalUnits();
            // The body is given the full paper height, not the height left after margins.
            report.Body.Height = PageSettings.PaperSize.Height.ConvertToGlobalUnits();
        }

        private void SetupMargins(Page page)
        {
            // Margin values are plain numbers read as inches; each is wrapped in a Length and
            // converted to global units.
            page.BottomMargin = new Length(PageSettings.MarginValue.Bottom, Length.Unit.Inches).ConvertToGlobalUnits();
            page.TopMargin = new Length(PageSettings.MarginValue.Top, Length.Unit.Inches).ConvertToGlobalUnits();
            page.LeftMargin = new Length(PageSettings.MarginValue.Left, Length.Unit.Inches).ConvertToGlobalUnits();
            page.RightMargin = new Length(PageSettings.MarginValue.Right, Length.Unit.Inches).ConvertToGlobalUnits();
        }
    }
}
