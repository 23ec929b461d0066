/*
 * Applies the layout settings to a fixed-page report, one page per requested count. The first page
 * is the one already held by the FixedPage in the body's first report item; later pages are
 * created and appended to it. Each page gets the paper size, orientation and margins. The mapper
 * then computes panel widths for the printable width, and the factory places page numbers, date
 * and report name directly on the page. Finally the paper kind is written as a custom property.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PageLayoutSetup : PageSettingsSetupBase
	{
		/// <summary>
		/// Positions the info text boxes; it is built once per instance with the shared settings,
		/// so every page uses the same margins.
		/// </summary>
		private readonly InfoPanelFactoryBase _panelsFactory;

		/// <summary>
		/// Chains to the two-argument constructor first, then overrides the default page count of
		/// 1.
		/// </summary>
		public PageLayoutSetup(PageLayoutSettings settings, int countPages, NameCreationService2 nameCreationService) : this(settings, nameCreationService) => this._countPages = countPages;

		private int _countPages = 1;

		public PageLayoutSetup(PageLayoutSettings settings, NameCreationService2 nameCreationService) : base(settings, nameCreationService) => this._panelsFactory = new InfoPanelFactory(createTextBox : new System.Func<string, GrapeCity.ActiveReports.PageReportModel.Length, GrapeCity.ActiveReports.PageReportModel.Length, System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>, GrapeCity.ActiveReports.PageReportModel.TextBox>(TextBoxFactory.CreateTextBox), settings : settings, createComponentFunc : new System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>(CreateComponent));

        private GrapeCity.ActiveReports.PageReportModel.Page CreateNewPage() => new GrapeCity.ActiveReports.PageReportModel.Page();

        private GrapeCity.ActiveReports.PageReportModel.Page CreateAndGetNewPage(GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            var page = this.CreateNewPage();
            ((GrapeCity.ActiveReports.PageReportModel.FixedPage)(report.Body.ReportItems[0])).Pages.Add(page);
            return page;
        }

        internal override GrapeCity.ActiveReports.PageReportModel.Report SetupPageSettings(GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            for (var i = 0; i < _countPages; i++)
            {
                // Page 0 already exists in the report and is reused; every later iteration adds a
                // new page.
                GrapeCity.ActiveReports.PageReportModel.Page page = ((i == 0) ? ((GrapeCity.ActiveReports.PageReportModel.FixedPage)(report.Body.ReportItems[0])).Pages[0] : CreateAndGetNewPage(report));
                if (i == 0)
                {
                    // Report width and body height are set only once, from the paper size, not for
                    // each page.
                    this.SetupSize(report);
                }
                this.SetupPageSize(page);
                this.SetupMargins(page);
                var pagePanelControlsMapper = new InfoPanelLayoutMapper(this.PageSettings);
                // Printable width: paper of 8.5 in with 1 in side margins gives 6.5 in, the width
                // the panels must share.
                var pageWidth = this.PageSettings.PaperSize.Width - new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Left + this.PageSettings.MarginValue.Right);
                // Passing true makes the footer hold page numbers and date and the header only the
                // report name, whatever the include switches say.
                var footerControlsMap = pagePanelControlsMapper.GetFooterControlsMap(pageWidth, true);
                this.SetupPageFooterComponents(page, footerControlsMap);
                var headerControlsMap = pagePanelControlsMapper.GetHeaderControlsMap(pageWidth, true);
                this.SetupPageHeaderComponents(page, headerControlsMap);
                this.AddCustomProperty(page);
            }
            return report;
        }

        private void AddCustomProperty(GrapeCity.ActiveReports.PageReportModel.Page page)
        {
            if (page == null)
            {
                return;
            }
            GrapeCity.ActiveReports.Design.DdrDesigner.Tools.PageKindWriter.AddCustomProperty(page.CustomProperties, this.PageSettings.PaperSize.PaperKind);
        }

        private void SetupPageFooterComponents(GrapeCity.ActiveReports.PageReportModel.Page page, System.Collections.Generic.IEnumerable<InfoPanelDescriptor> controls)
        {
            if (this.PageSettings.ShowPageNumbers)
            {
                // First throws if no matching descriptor exists. One is found here because, with
                // isPageReport true, the mapper adds page numbers whenever ShowPageNumbers is set,
                // and the same holds for date and report name.
                page.ReportItems.Add(this._panelsFactory.CreatePageNumbers(page.Width, page.Height, controls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers).Width));
            }
            if (this.PageSettings.ShowCurrentDate)
            {
                page.ReportItems.Add(this._panelsFactory.CreateCurrentDate(page.Height, controls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate).Width));
            }
        }

        private void SetupPageHeaderComponents(GrapeCity.ActiveReports.PageReportModel.Page page, System.Collections.Generic.IEnumerable<InfoPanelDescriptor> controls)
        {
            if (this.PageSettings.ShowReportName)
            {
                // CreateReportName places the box from the page width and a fixed top offset, so
                // an empty height is passed.
                page.ReportItems.Add(this._panelsFactory.CreateReportName(page.Width, GrapeCity.ActiveReports.PageReportModel.Length.Empty, controls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName).Width));
            }
        }

        private void SetupPageSize(GrapeCity.ActiveReports.PageReportModel.Page page)
        {
            page.PaperOrientation = this.PageSettings.Orientation;
            page.Width = this.PageSettings.PaperSize.Width.ConvertToGlobalUnits();
            page.Height = this.PageSettings.PaperSize.Height.ConvertToGlobalUnits();
        }

        private void SetupSize(GrapeCity.ActiveReports.PageReportModel.Report report)
        {
            report.Width = this.PageSettings.PaperSize.Width.ConvertToGlobalUnits();
            report.Body.Height = this.PageSettings.PaperSize.Height.ConvertToGlobalUnits();
        }

        /// <summary>
        /// Margins are stored as plain numbers in the settings and are wrapped in Length before
        /// conversion to global units.
        /// </summary>
        private void SetupMargins(GrapeCity.ActiveReports.PageReportModel.Page page)
        {
            page.BottomMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Bottom).ConvertToGlobalUnits();
            page.TopMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Top).ConvertToGlobalUnits();
            page.LeftMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Left).ConvertToGlobalUnits();
            page.RightMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Right).ConvertToGlobalUnits();
        }
	}
}
