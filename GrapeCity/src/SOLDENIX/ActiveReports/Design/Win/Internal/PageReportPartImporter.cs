/*
 * Inserts a library item into a page (RDL) report open in the designer. The root
 * ReportDefinitionDesigner is resolved once, in the constructor. AddReportPart acts only on
 * ReportItemEntry parts while the Designer tab is active. It deserializes a renamed copy of the
 * item and passes it to AddComponent, whose callback attaches the item's dependencies and the
 * server link. If AddComponent reports failure, the copy is taken back out of the container.
 */
using ReportServerHelper = GrapeCity.ActiveReports.Design.Win.Internal.ReportServerExtensions;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PageReportPartImporter : IReportPartHost
	{
		private readonly IDesignerHost _designerHost;

		public PageReportPartImporter(IDesignerHost designerHost)
		{
			_designerHost = designerHost;
			// The cast throws if the host's root designer is not a ReportDefinitionDesigner, so
			// construction fails for other report types.
			_reportDefinitionDesigner = (ReportDefinitionDesigner)designerHost.GetDesigner(designerHost.RootComponent);
		}

		private readonly ReportDefinitionDesigner _reportDefinitionDesigner;

		public void AddReportPart(DependentNode reportPart)
		{
			var pageReportItem = reportPart as ReportItemEntry;
			if (pageReportItem == null)
			{
				return;
			}

			var designerHostSvc = _designerHost.FindService<IReportDesignerHost>();
			var tab = designerHostSvc.ActiveTab;

			if (tab != DesignerTab.Designer)
			{
				return;
			}

			var pageReport = _reportDefinitionDesigner.PageReport;
			// A local item is refused when the target report is already a server report.
			var cond1 = !pageReportItem.IsRemote && ReportServerHelper.IsServerReport(pageReport.Report);
			if (cond1)
			{
				return;
			}
			// The copy is renamed recursively against the page report and the container, so the
			// inserted items get names that do not clash.
			var reportItem = pageReportItem.Data.Deserialize(_designerHost, reportItemCopy => ReportItemRenamer.RenameRecursively(reportItemCopy, pageReport, _designerHost.Container));
			bool testdone = _reportDefinitionDesigner.AddComponent(reportItem, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint.Empty, () =>
			{
				pageReport.AddDependencies(pageReportItem, reportItem);
				var cond2 = pageReportItem.IsRemote;
				if (cond2)
				{
					// An existing server binding on the report is left unchanged; the item's URI
					// is only applied to a report that has none.
					var cond3 = !ReportServerHelper.IsServerReport(pageReport.Report);
					if (cond3)
					{
						ReportServerHelper.SetReportServerUriWithNotify(pageReport.Report, pageReportItem.ServerUri);
					}
				}
			});
			if (!testdone)
			{
				// When AddComponent reports failure, the deserialized item is removed so no
				// unplaced component stays in the container.
				_designerHost.Container.Remove(reportItem);
			}
		}
	}
}
