/*
 * Maps ReportFromImageReportType values to localized report template names and back, and lists the
 * names for a picker; only Page and RDLX are covered.
 */
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal static class ReportFromImageReportTypesMapper
	{
		public static string GetReportTypeName(ReportFromImageReportType type)
		{
			switch (type)
			{
				case ReportFromImageReportType.Page:
					return CommonResources.NewReportPageReportTemplateName;
				case ReportFromImageReportType.RDLX:
					return CommonResources.NewReportRdlMultiSectionReportTemplateName;
				default:
					// Any other value maps to an empty string.
					return string.Empty;
			}
		}

		public static bool TryGetReportType(string reportTypeName, out ReportFromImageReportType type)
		{
			// Page is also the out value when the name matches nothing, so only the return value
			// tells whether the name was recognized.
			type = ReportFromImageReportType.Page;

			if (reportTypeName == CommonResources.NewReportPageReportTemplateName)
				return true;

			if (reportTypeName == CommonResources.NewReportRdlMultiSectionReportTemplateName)
			{
				type = ReportFromImageReportType.RDLX;
				return true;
			}

			return false;
		}

		public static string[] GetReportTypeNames()
		{
			return new[]
			{
				CommonResources.NewReportPageReportTemplateName,
				CommonResources.NewReportRdlMultiSectionReportTemplateName
			};
		}
	}
}
