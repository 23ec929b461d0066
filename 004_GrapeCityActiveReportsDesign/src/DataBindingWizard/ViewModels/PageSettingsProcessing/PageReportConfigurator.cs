/*
 * Applies wizard page settings to a page report whose body holds a fixed page as its first item.
 * It sizes the report once, then for each requested page it sets paper size, orientation and
 * margins, adds footer and header info panels, and tags the page with the paper kind. The first
 * page already exists in the report and is reused; every further page is created and appended to
 * the same fixed page. Panel widths come from a PanelControlsMapper given the printable width, and
 * the panels themselves come from a factory built in the constructor.
 */
namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing
{
    using System.Collections.Generic;
    using System.Linq;
    using Services.Builders.Common;
    using PageReportModel;
    using DdrDesigner.Tools;
    using CommonTools;
    using static GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools.Constants;

    internal sealed class PageReportConfigurator : PageSettingsBaseConfigurator
    {
        private readonly IPageSettingsInfoPanelsFactory _panelsFactory;
        /// <summary>
        /// Chains to the other constructor first, so the panel factory exists, then replaces the
        /// page count of 1 that the field initializer sets.
        /// </summary>
        public PageReportConfigurator(PageSettings settings, int countPages, IReportWizardNameCreationService nameCreationService) : this(settings, nameCreationService)
        {
            _countPages = countPages;
        }

        private int _countPages = 1;

        public PageReportConfigurator(PageSettings settings, IReportWizardNameCreationService nameCreationService)
            : base(settings, nameCreationService)
        {
            _panelsFactory = new PageReportInfoPanelsFactory(ReportInfoHelper.CreateTextBox, settings, CreateComponent);
        }

        private Page CreateNewPage()
        {
            return new Page();
        }

        private Page CreateAndGetNewPage(Report report)
        {
            var newPage = CreateNewPage();
            ((FixedPage)report.Body.ReportItems[0]).Pages.Add(newPage);
            return newPage;
        }

        internal override Report SetupPageSettings(Report report)
        {
            // A count of zero or less skips the loop and returns the report unchanged. Index 0
            // reuses the page already in the fixed page, so ReportItems[0] must be a FixedPage
            // with a non-empty Pages list.
            for (int index = 0; index < _countPages; index++)
            {
                var page = index == 0 ? ((FixedPage)report.Body.ReportItems[0]).Pages[0] : CreateAndGetNewPage(report);

                // Report width and body height follow the paper size and are set only once, not
                // per page.
                if (index == 0)
                {
                    SetupSize(report);
                }

                SetupPageSize(page);
                SetupMargins(page);

                // The printable width is the paper width minus the left and right margins, with
                // the margins read as inches. For example, an 8.5 in paper with 1 in on each side
                // gives 6.5 in.
                var widthWitoutMargins = this.PageSettings.PaperSize.Width - new Length(
                    this.PageSettings.MarginValue.Left + this.PageSettings.MarginValue.Right, Length.Unit.Inches);

                var mapper = new PanelControlsMapper(this.PageSettings);

                var controls = mapper.GetFooterControlsMap(widthWitoutMargins, true);
                SetupPageFooterComponents(page, controls);

                controls = mapper.GetHeaderControlsMap(widthWitoutMargins, true);
                SetupPageHeaderComponents(page, controls);

                AddCustomProperty(page);
            }

            return report;
        }

        private void AddCustomProperty(Page page)
        {
            if (page is null)
            {
                return;
            }

            // Writes the paper kind from the settings into the page's custom properties; a null
            // page gets nothing.
            PageKindWriter.AddCustomProperty(page.CustomProperties, PageSettings.PaperSize.PaperKind);
        }

        private void SetupPageFooterComponents(Page page, IEnumerable<InfoPanel> controls)
        {
            if (this.PageSettings.ShowPageNumbers)
            {
                // First throws InvalidOperationException if the footer map has no page-numbers
                // entry, so the map must contain one whenever this flag is on; the same holds for
                // the current date below.
                page.ReportItems.Add(_panelsFactory.CreatePageNumbers(
                    page.Width, page.Height, controls.First(x => x.Type == InfoPanelType.PageNumbers).Width));
            }

            if (this.PageSettings.ShowCurrentDate)
            {
                page.ReportItems.Add(_panelsFactory.CreateCurrentDate(page.Height,
                        controls.First(x => x.Type == InfoPanelType.CurrentDate).Width));
            }
        }

        private void SetupPageHeaderComponents(Page page, IEnumerable<InfoPanel> controls)
        {
            if (this.PageSettings.ShowReportName)
            {
                // Gets the page width and Length.Empty, where the page-number panel gets the page
                // height.
                page.ReportItems.Add(_panelsFactory.CreateReportName(
                    page.Width, Length.Empty, controls.First(x => x.Type == InfoPanelType.ReportName).Width));
            }
        }

        private void SetupPageSize(Page page)
        {
            page.PaperOrientation = this.PageSettings.Orientation;
            page.Width = UnitConverter.ConvertToGlobalUnits(this.PageSettings.PaperSize.Width);
            page.Height = UnitConverter.ConvertToGlobalUnits(this.PageSettings.PaperSize.Height);
        }

        private void SetupSize(Report report)
        {
            report.Width = UnitConverter.ConvertToGlobalUnits(this.PageSettings.PaperSize.Width);
            report.Body.Height = UnitConverter.ConvertToGlobalUnits(this.PageSettings.PaperSize.Height);
        }

        private void SetupMargins(Page page)
        {
            // Margins are stored as plain numbers and wrapped as inches before conversion, while
            // the paper size is already a Length.
            page.BottomMargin = UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Bottom, Length.Unit.Inches));
            page.TopMargin = UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Top, Length.Unit.Inches));
            page.LeftMargin = UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Left, Length.Unit.Inches));
            page.RightMargin = UnitConverter.ConvertToGlobalUnits(new Length(this.PageSettings.MarginValue.Right, Length.Unit.Inches));
        }
    }
}
