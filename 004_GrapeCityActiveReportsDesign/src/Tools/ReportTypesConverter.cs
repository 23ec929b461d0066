/*
 * Maps configured ReportTypes to DesignerReportType. Convert keeps the input order, turns Rdl into
 * RdlMultiSection and keeps only the first of any repeated result. For example, [Rdl, Page,
 * RdlMultiSection] becomes [RdlMultiSection, Page], and null input gives an empty list.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.Configuration;

namespace GrapeCity.ActiveReports.Design.Tools {
	internal static class ReportTypesConverter {

		internal static IList<DesignerReportType> Convert(IEnumerable<ReportTypes> reportTypes) {
			List<DesignerReportType> designerReportTypes = new List<DesignerReportType>();
			if (reportTypes != null) {
				foreach (ReportTypes type in reportTypes) {
					DesignerReportType designerType = GetDesignerReportType(type);
					if (designerType == DesignerReportType.Rdl) {
						designerType = DesignerReportType.RdlMultiSection;
					}
					if (!designerReportTypes.Contains(designerType)) {
						designerReportTypes.Add(designerType);
					}
				}
			}
			return designerReportTypes;
		}

		internal static DesignerReportType GetDesignerReportType(ReportTypes type) {
			switch (type) {
				case ReportTypes.Section:
					return DesignerReportType.Section;
				case ReportTypes.Page:
					return DesignerReportType.Page;
				case ReportTypes.RdlDashboard:
					return DesignerReportType.RdlDashboard;
				case ReportTypes.Rdl:
					return DesignerReportType.Rdl;
				// Every value not listed, RdlMultiSection included, maps to RdlMultiSection.
				default:
					return DesignerReportType.RdlMultiSection;
			}
		}

	}
}
