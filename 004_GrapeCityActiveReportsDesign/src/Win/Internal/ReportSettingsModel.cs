/*
 * Extends the paper model with a margin choice and with header, footer and caption flags, each
 * raising a change notice when set. The constructor fills defaults by report type. A dashboard
 * gets a fixed 9in by 6in custom size and nothing else. Other types take the first size source,
 * Normal margins and the default paper. Margin values are derived from the chosen margin name.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportSettingsModel : PaperSizeModel, IImageReportOptions
	{
		private MarginType marginType;
		private Margin marginValue;

		private bool includePageHeader;

		private bool includePageFooter;

		private bool showPageNumbers;

		private bool showCurrentDate;

		private bool showReportName;

		private bool isPageReport;

		public ReportSettingsModel(ReportWizardReportType reportType)
		{
			// Only the Page type counts as a page report.
			isPageReport = reportType == ReportWizardReportType.Page;
			InitializeDefaultValues(reportType);
		}

		private void InitializeDefaultValues(ReportWizardReportType reportType)
		{
			if (reportType == ReportWizardReportType.RdlDashboard)
			{
				PaperSize = new DdrDesigner.Designers.DesignPaperSize(PaperSizeProvider2.CustomPaperName, LengthUnitConverter.ConvertToGlobalUnits(new PageReportModel.Length("9in")),
					LengthUnitConverter.ConvertToGlobalUnits(new PageReportModel.Length("6in")), Printing.PaperKind.Custom);
				// The early return leaves the margin kind and marginValue at their field defaults.
				return;
			}
			// If this differs from the current source, it starts a reload that is not awaited
			// here.
			SelectedSizeSource = SizeSourceNames[0];
			// Setting the name also fills marginValue, which MarginValue exposes.
			MarginType = MarginHelper2.GetMarginName(DataBindingWizard.ViewModels.MarginType.Normal);
			PaperName = PaperSizeHelper.GetDefaultPaperName(PaperSizeResolver);
		}

		internal bool IsPageReport => isPageReport;

		public Margin MarginValue => marginValue;

		public void SetOrientation()
		{
			if (Width.ToPoints() > Height.ToPoints())
				Orientation = PageReportModel.PaperOrientation.Landscape;
			else
				Orientation = PageReportModel.PaperOrientation.Portrait;
		}

		public string[] MarginTypeNames => MarginHelper2.GetMarginNames();
		public string MarginType
		{
			get => MarginHelper2.GetMarginName(marginType);
			set
			{
				// An unknown name leaves marginType as Normal through the out value, so this
				// setter does not fail on bad input.
				MarginHelper2.TryGetMarginType(value, out marginType);
				marginValue = MarginHelper2.GetMarginValue(marginType);
				RaisePropertyChanged(nameof(MarginType));
			}
		}

		public bool IncludePageHeader
		{
			get => includePageHeader;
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
