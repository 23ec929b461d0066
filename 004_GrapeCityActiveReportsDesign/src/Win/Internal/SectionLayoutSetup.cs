/*
 * Applies the layout settings to a sectioned report, one report section per requested count. The
 * first section is reused when the report already has one; further sections are created with a
 * numbered name and appended. Each section gets the paper size and a body sized to the printable
 * area, and for dashboards that is all. Other reports also get margins, a footer and a header
 * filled with info text boxes, and the paper kind as a custom property. One mapper, built from the
 * same settings, decides which panels each strip holds and how wide they are.
 */
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SectionLayoutSetup : PageSettingsSetupBase
	{
		/// <summary>
		/// Builds the info text boxes; unlike the fixed-page setup, this uses
		/// PageSettingsTextBoxFactory, which is not given the settings.
		/// </summary>
		private InfoPanelFactoryBase _panelsFactory;

		private InfoPanelLayoutMapper _panelControlsMapper;

		/// <summary>
		/// Chains to the three-argument constructor first, then overrides the default section count
		/// of 1.
		/// </summary>
		public SectionLayoutSetup(PageLayoutSettings settings, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType reportType, int countSections, NameCreationService2 nameCreationService) : this(settings, reportType, nameCreationService) => this._sectionsCount = countSections;

		private int _sectionsCount = 1;

		private GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType _reportType;

        public SectionLayoutSetup(PageLayoutSettings settings, GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType reportType, NameCreationService2 nameCreationService) : base(settings, nameCreationService) { this._panelsFactory = new PageSettingsTextBoxFactory(new System.Func<string, GrapeCity.ActiveReports.PageReportModel.Length, GrapeCity.ActiveReports.PageReportModel.Length, System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>, GrapeCity.ActiveReports.PageReportModel.TextBox>(TextBoxFactory.CreateTextBox), new System.Func<System.Type, GrapeCity.ActiveReports.PageReportModel.ReportItem>(CreateComponent)); this._panelControlsMapper = new InfoPanelLayoutMapper(settings); this._reportType = reportType; }

		private GrapeCity.ActiveReports.PageReportModel.ReportSection CreateAndGetSection(GrapeCity.ActiveReports.PageReportModel.Report report)
		{
			var reportSection = this.CreateReportSection(report);
			report.ReportSections.Add(reportSection);
			return reportSection;
		}

		private GrapeCity.ActiveReports.PageReportModel.ReportSection CreateReportSection(GrapeCity.ActiveReports.PageReportModel.Report report)
		{
			return new GrapeCity.ActiveReports.PageReportModel.ReportSection()
			{
				Name = this.GetNextSectionName(report),
			};
		}

		/// <summary>
		/// Returns null while the report has no sections yet; otherwise returns the culture's
		/// default name plus the number of the section about to be added. Example: with two
		/// sections the next name ends in 3, because this runs before the new section is added to
		/// the list.
		/// </summary>
		private string GetNextSectionName(GrapeCity.ActiveReports.PageReportModel.Report report)
		{
			string newName = null;

			var cultureService = GlobalServices.Instance.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService)) as GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.DesignerCultureService;
			if (report.ReportSections.Count > 0)
			{
				// Dashboards and multi-section reports use different localized base names.
				newName = _reportType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType.RdlDashboard ? cultureService.DefaultDashboardSectionName : cultureService.DefaultMultiSectionSectionName;
				newName += (report.ReportSections.Count + 1).ToString();
			}

			return newName;
		}

		internal override GrapeCity.ActiveReports.PageReportModel.Report SetupPageSettings(GrapeCity.ActiveReports.PageReportModel.Report report)
		{
			for (var i = 0; i < _sectionsCount; i++)
			{
				// An existing first section is reused; with an empty report, the first iteration
				// creates one too.
				var section = (i == 0 && report.ReportSections.Any()) ? report.ReportSections[i] : this.CreateAndGetSection(report);
				this.SetupSize(section);
				// Dashboards keep only the size: no margins, header, footer or paper kind custom
				// property.
				if (this._reportType == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.ReportWizardReportType.RdlDashboard)
				{
					continue;
				}
				this.SetupMargins(section);
				// SetupSize must run before the header and footer steps, because both read
				// section.Width as their panel width.
				this.SetupPageFooterComponents(section);
				this.SetupPageHeaderComponents(section);
				this.AddCustomProperty(section);
			}
			return report;
		}

		private void AddCustomProperty(GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			if (section == null)
			{
				return;
			}
			GrapeCity.ActiveReports.Design.DdrDesigner.Tools.PageKindWriter.AddCustomProperty(section.CustomProperties, this.PageSettings.PaperSize.PaperKind);
		}

		/// <summary>
		/// Sets the page size and orientation, then derives the section width and body height by
		/// subtracting the margins. Example: paper of 8.5 by 11 in with 1 in margins gives a 6.5 in
		/// wide section and a 9 in body. A result that is invalid or negative leaves the old value
		/// in place.
		/// </summary>
		private void SetupSize(GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			if (section == null)
			{
				return;
			}
			section.Page.PageWidth = this.PageSettings.PaperSize.Width.ConvertToGlobalUnits();
			section.Page.PageHeight = this.PageSettings.PaperSize.Height.ConvertToGlobalUnits();
			section.Page.PaperOrientation = this.PageSettings.Orientation;
			var sectionWidth = this.PageSettings.PaperSize.Width - new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Left + this.PageSettings.MarginValue.Right);
			if (sectionWidth.IsValid && sectionWidth.ToInches() >= 0)
			{
				section.Width = sectionWidth.ConvertToGlobalUnits();
			}
			var reportBodyHeight = this.PageSettings.PaperSize.Height - new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Top + this.PageSettings.MarginValue.Bottom);
			if (reportBodyHeight.IsValid && reportBodyHeight.ToInches() >= 0)
			{
				section.Body.Height = reportBodyHeight.ConvertToGlobalUnits();
			}
		}

		private void SetupMargins(GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			if (section == null)
			{
				return;
			}
			section.Page.BottomMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Bottom).ConvertToGlobalUnits();
			section.Page.TopMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Top).ConvertToGlobalUnits();
			section.Page.LeftMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Left).ConvertToGlobalUnits();
			section.Page.RightMargin = new GrapeCity.ActiveReports.PageReportModel.Length(this.PageSettings.MarginValue.Right).ConvertToGlobalUnits();
		}

		/// <summary>
		/// Replaces any existing footer with a fresh strip of default height, then adds page
		/// numbers, date and, when there is no header, the report name.
		/// </summary>
		private void SetupPageFooterComponents(GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			if (!this.PageSettings.IncludePageFooter || section == null)
			{
				return;
			}
			section.Page.PageFooter = new GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter()
			{
				Height = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.PageSettingsFooterHeaderHeight.ConvertToGlobalUnits(),
				PrintOnFirstPage = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.PageSettingsFooterHeaderPrintOnFirtsPage,
				PrintOnLastPage = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.PageSettingsFooterHeaderPrintOnLastPage,
			};
			var footerHeight = section.Page.PageFooter.Height;
			var footerPanelWidth = section.Width;
			var footerReportItems = section.Page.PageFooter.ReportItems;
			// isPageReport is left false, so the mapper applies the include switches; the
			// conditions below match its rules, which lets First find each descriptor instead of
			// throwing.
			var footerControls = this._panelControlsMapper.GetFooterControlsMap(footerPanelWidth);
			if (this.PageSettings.ShowPageNumbers)
			{
				// The strip width and height serve as the page bounds for placement inside the
				// footer.
				footerReportItems.Add(this._panelsFactory.CreatePageNumbers(footerPanelWidth, footerHeight, footerControls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers).Width));
			}
			if (this.PageSettings.ShowCurrentDate)
			{
				footerReportItems.Add(this._panelsFactory.CreateCurrentDate(footerHeight, footerControls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate).Width));
			}
			if (!this.PageSettings.IncludePageHeader && this.PageSettings.ShowReportName)
			{
				footerReportItems.Add(this._panelsFactory.CreateReportName(footerPanelWidth, footerHeight, footerControls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName).Width));
			}
		}

		/// <summary>
		/// Replaces any existing header the same way; page numbers and date land here only when
		/// there is no footer, and the report name whenever it is shown.
		/// </summary>
		private void SetupPageHeaderComponents(GrapeCity.ActiveReports.PageReportModel.ReportSection section)
		{
			if (!this.PageSettings.IncludePageHeader || section == null)
			{
				return;
			}
			section.Page.PageHeader = new GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter()
			{
				Height = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.PageSettingsFooterHeaderHeight.ConvertToGlobalUnits(),
				PrintOnFirstPage = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.PageSettingsFooterHeaderPrintOnFirtsPage,
				PrintOnLastPage = GrapeCity.ActiveReports.Design.Win.Internal.ReportDefaults.PageSettingsFooterHeaderPrintOnLastPage,
			};
			var headerHeight = section.Page.PageHeader.Height;
			var headerPanelWidth = section.Width;
			var headerReportItems = section.Page.PageHeader.ReportItems;
			// Widths are scaled against the section width, so their combined width is cut down to
			// fit it.
			var headerControls = this._panelControlsMapper.GetHeaderControlsMap(headerPanelWidth);
			if (this.PageSettings.ShowPageNumbers && !this.PageSettings.IncludePageFooter)
			{
				headerReportItems.Add(this._panelsFactory.CreatePageNumbers(headerPanelWidth, headerHeight, headerControls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.PageNumbers).Width));
			}
			if (this.PageSettings.ShowCurrentDate && !this.PageSettings.IncludePageFooter)
			{
				headerReportItems.Add(this._panelsFactory.CreateCurrentDate(headerHeight, headerControls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.CurrentDate).Width));
			}
			// IncludePageHeader is already true past the guard, so only ShowReportName decides
			// here.
			if (this.PageSettings.IncludePageHeader && this.PageSettings.ShowReportName)
			{
				headerReportItems.Add(this._panelsFactory.CreateReportName(headerPanelWidth, headerHeight, headerControls.First(x => x.Type == GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsProcessing.InfoPanelType.ReportName).Width));
			}
		}
	}
}
