/*
 * Small lookups for the report designer. They find the PageReport at the root of a component's
 * designer host, test whether a report is a dashboard, sits in a master report or allows multiple
 * sections, and pass through font lists and designer action values.
 */
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Design;

namespace GrapeCity.ActiveReports.Advanced.Win.Internal
{
	internal static class ReportDesignHelpers
	{
		public static PageReport GetReportDefinition(IComponent component)
		{
			// A missing component, Site or IDesignerHost service yields null, and so does a root
			// component that isn't a PageReport.
			if (component?.Site?.GetService(typeof(IDesignerHost)) is IDesignerHost designerHost && designerHost.RootComponent is PageReport result)
			{
				return result;
			}
			return null;
		}

		public static bool IsDashboardReport(IComponent item)
		{
			if (item != null)
			{
				return IsDashboardReport(GetReportDefinition(item));
			}
			return false;
		}

		public static bool IsDashboardReport(PageReport pageReport)
		{
			if (pageReport != null)
			{
				return IsDashboardReport(pageReport.Report);
			}
			return false;
		}

		public static bool IsDashboardReport(PageReportModel.Report report)
		{
			// A null report makes the lifted comparison false, so each IsDashboardReport overload
			// ends in false on null input.
			return report?.ViewerType == PageReportModel.ViewerType.Dashboard;
		}

		public static bool IsInMasterReport(PageReportModel.IMasterContentService masterContentService)
		{
			if (masterContentService != null)
			{
				return !string.IsNullOrEmpty(masterContentService.MasterReport);
			}
			return false;
		}

		public static bool IsMultiSectionReportsAllowed(Designer designer)
		{
			// designer itself must not be null. A missing configurator or a null list gives false.
			System.Collections.Generic.IEnumerable<DesignerReportType> designerReportTypes = designer.ReportTypesConfigurator?.GetDesignerReportTypes();
			if (designerReportTypes == null)
			{
				return false;
			}
			return designerReportTypes.Contains(DesignerReportType.RdlMultiSection);
		}

		public static object QueryActionValue(Designer reportDesigner, DesignerAction designerAction)
		{
			return reportDesigner.QueryActionValue(designerAction);
		}

		public static IEnumerable GetAvailableFontSizes()
		{
			return FontCatalog.SizeList;
		}

		public static IEnumerable GetAvailableFontNames()
		{
			return FontCatalog.NameList;
		}
	}
}
