/*
 * Maps configuration report types to designer report types.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System.Collections.Generic;
	using ReportsCore.Configuration;

	internal static class ReportTypeMapper2
	{
		internal static IEnumerable<DesignerReportType> Convert( IEnumerable<ReportTypes> reportTypes )
		{
			// The result is a set, so duplicate inputs collapse and two Rdl entries yield one. A
			// null input gives an empty set.
			var result = new HashSet<DesignerReportType>();
			if ( reportTypes == null )
			{
				return result;
			}
			foreach ( var reportType in reportTypes )
			{
				result.Add( GetDesignerReportType( reportType ) );
			}
			return result;
		}

		internal static DesignerReportType GetDesignerReportType( ReportTypes reportType )
		{
			// Any value not listed here maps to RdlMultiSection.
			return reportType switch
			{
				ReportTypes.Section => DesignerReportType.Section,
				ReportTypes.Page => DesignerReportType.Page,
				ReportTypes.RdlDashboard => DesignerReportType.RdlDashboard,
				ReportTypes.Rdl => DesignerReportType.Rdl,
				_ => DesignerReportType.RdlMultiSection
			};
		}
	}
}
