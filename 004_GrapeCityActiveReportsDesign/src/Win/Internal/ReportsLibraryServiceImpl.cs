/*
 * Copies a report part from the library into the report open in the designer, with one inserter
 * for each report kind. Each inserter returns without change unless the designer tab is active and
 * the node is its own item type. The page inserter deserializes the stored item with unique names
 * and adds it through the definition designer. The section inserter calls AddToReport inside a
 * designer transaction and then selects the new control.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ReportDesigner = global::GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportDesigner;
	internal sealed class PageReportPartInserter : ReportPartInserterBase
	{
		private readonly IDesignerHost _designerHost;
		private readonly ReportDefinitionDesigner _reportDefinitionDesigner;
		public PageReportPartInserter(IDesignerHost designerHost)
		{
			_designerHost = designerHost;
			// The cast is unchecked, so the host's root designer must be a
			// ReportDefinitionDesigner when this inserter is constructed.
			_reportDefinitionDesigner = (ReportDefinitionDesigner)designerHost.GetDesigner(designerHost.RootComponent);
		}

		public void AddReportPart(ResourceNode reportPart)
		{
			var pageReportItem = reportPart as PageReportItem;
			if (pageReportItem == null)
				return;
			if (ServiceProviderExtensions.GetService<DdrReportBase>(_designerHost).ActiveTab != DesignerTab.Designer)
				return;
			var pageReport = _reportDefinitionDesigner.PageReport;
			// A local part is refused when the report is already bound to a report server.
			if (!pageReportItem.IsRemote)
			{
				if (ReportServerExtensions.IsServerReport(pageReport.Report))
					return;
			}
			var data = pageReportItem.Data;
			var newReportItem = data.Deserialize(_designerHost, (ri) => NameUtilities.RenameRecursively(ri, pageReport, _designerHost.Container));
			// The callback copies the part's dependencies into the report. For a remote part, it
			// also binds a report that is not yet on a server to the part's server URI. If
			// AddComponent returns false, the item is taken back out of the container.
			if (!_reportDefinitionDesigner.AddComponent(newReportItem, DesignPoint.Empty, () => { DependencyExtensions.AddDependencies(pageReport, pageReportItem, newReportItem); if (pageReportItem.IsRemote) { if (!ReportServerExtensions.IsServerReport(pageReport.Report)) ReportServerExtensions.SetReportServerUriWithNotify(pageReport.Report, pageReportItem.ServerUri); } }))
			{
				_designerHost.Container.Remove(newReportItem);
			}
		}

	}
	internal sealed class SectionReportPartInserter : ReportPartInserterBase
	{
		private readonly IDesignerHost _designerHost;
		private ReportDesigner _reportDesigner;
		/// <summary>
		/// The designer is looked up on first use and cached once found. A null result is not
		/// cached, so the lookup is tried again on the next use.
		/// </summary>
		private ReportDesigner ReportDesigner => _reportDesigner ?? (_reportDesigner = _designerHost.GetDesigner(_designerHost.RootComponent) as ReportDesigner);

		public SectionReportPartInserter(IDesignerHost designerHost)
		{
			_designerHost = designerHost;
		}

		public void AddReportPart(ResourceNode reportPart)
		{
			if (ReportDesigner == null || !ReportDesigner.DesignerTabActive)
				return;
			var sectionReportItem = reportPart as SectionReportItem;
			if (sectionReportItem == null)
				return;
			var surface = ReportDesignerHelper.GetActiveSectionSurface(ReportDesigner);
			ARControl newControl = null;
			if (surface != null)
			{
				BehaviorsImpl.DoTransaction(_designerHost, "Importing '" + sectionReportItem.Name + "' from library", (x) => { newControl = sectionReportItem.AddToReport(_designerHost, surface, PointF.Empty); }, x =>
					{
						var selection = _designerHost.GetService(typeof(ISelectionService)) as ISelectionService;
						selection?.SetSelectedComponents(new IComponent[] { newControl }, SelectionTypes.Replace);
					});
			}
		}
	}
}
