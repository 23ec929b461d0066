/*
 * Converts between the report type enumerations used by configuration, the designer, the wizard,
 * report-from-image and the report model. Each mapping is a switch expression with a catch-all
 * arm. Unlisted values therefore never throw and fall back to the multi-section member of the
 * target enum.
 */
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ReportTypeMapper
	{
		/// <summary>
		/// Any ReportTypes value other than the four listed, including a multi-section one, maps to
		/// RdlMultiSection.
		/// </summary>
		internal static ReportWizardReportType MapReportType(ReportTypes reportType)
		{
			return reportType switch
			{
				ReportTypes.RdlDashboard => ReportWizardReportType.RdlDashboard,
				ReportTypes.Page => ReportWizardReportType.Page,
				ReportTypes.Section => ReportWizardReportType.Section,
				ReportTypes.SampleReports => ReportWizardReportType.SampleReport,
				_ => ReportWizardReportType.RdlMultiSection
			};
		}

		internal static ReportWizardReportType MapReportWizardType(DesignerReportType reportType)
		{
			return reportType switch
			{
				DesignerReportType.RdlDashboard => ReportWizardReportType.RdlDashboard,
				DesignerReportType.Page => ReportWizardReportType.Page,
				DesignerReportType.Section => ReportWizardReportType.Section,
				_ => ReportWizardReportType.RdlMultiSection
			};
		}

		// ReportFromImageReportType/ReportType ----
		internal static ReportType MapReportFromImageReportType(ReportFromImageReportType reportType)
		{
			// The RDLX arm gives the same result as the fallback, so every value except Page ends
			// up as CplMultiSection.
			return reportType switch
			{
				ReportFromImageReportType.Page => ReportType.Fpl,
				ReportFromImageReportType.RDLX => ReportType.CplMultiSection,
				_ => ReportType.CplMultiSection
			};
		}

		internal static ReportWizardReportType MapReportFromImageReportTypeToWizardType(ReportFromImageReportType reportType)
		{
			return reportType switch
			{
				ReportFromImageReportType.Page => ReportWizardReportType.Page,
				ReportFromImageReportType.RDLX => ReportWizardReportType.RdlMultiSection,
				_ => ReportWizardReportType.RdlMultiSection
			};
		}

		// ReportWizardReportType/ReportType ----
		internal static ReportType MapDdrReportType(ReportWizardReportType reportType)
		{
			// Dashboard and page have their own model types. Section, SampleReport,
			// ReportFromImage and RdlMultiSection all fall through, so Section, for example,
			// yields CplMultiSection.
			return reportType switch
			{
				ReportWizardReportType.RdlDashboard => ReportType.CplDashboard,
				ReportWizardReportType.Page => ReportType.Fpl,
				_ => ReportType.CplMultiSection
			};
		}
		/// <summary>
		/// Gives the same results as MapReportFromImageReportType, selected by overload resolution
		/// on the argument's enum type.
		/// </summary>
		internal static ReportType MapDdrReportType(ReportFromImageReportType reportType)
		{
			return reportType switch
			{
				ReportFromImageReportType.Page => ReportType.Fpl,
				_ => ReportType.CplMultiSection
			};
		}

		// ReportWizardReportType/DesignerReportType ----
		internal static DesignerReportType MapDesignerReportType(ReportWizardReportType reportType)
		{
			// SampleReport and ReportFromImage have no designer type of their own and map to
			// RdlMultiSection.
			return reportType switch
			{
				ReportWizardReportType.RdlDashboard => DesignerReportType.RdlDashboard,
				ReportWizardReportType.Page => DesignerReportType.Page,
				ReportWizardReportType.Section => DesignerReportType.Section,
				_ => DesignerReportType.RdlMultiSection
			};
		}

		internal static DesignerReportType MapDesignerReportType(ReportFromImageReportType reportType)
		{
			return reportType switch
			{
				ReportFromImageReportType.Page => DesignerReportType.Page,
				_ => DesignerReportType.RdlMultiSection
			};
		}
	}
}
