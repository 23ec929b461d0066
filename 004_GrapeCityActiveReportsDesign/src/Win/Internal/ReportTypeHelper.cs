/*
 * Converts between ReportFromImageReportType and its localized template name from CommonResources,
 * and lists those names for a selection control. The name list and both mappings use the same two
 * strings, so a name picked from GetReportTypeNames parses back to Page or RDLX.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class ReportTypeHelper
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
					// Any other enum value yields an empty string.
					return string.Empty;
			}
		}

		public static bool TryGetReportType(string reportTypeName, out ReportFromImageReportType type)
		{
			// Page is assigned before matching so the out value is defined on failure; only the
			// return value says whether the name matched.
			type = ReportFromImageReportType.Page;

			if (reportTypeName == CommonResources.NewReportPageReportTemplateName)
			{
				return true;
			}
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
