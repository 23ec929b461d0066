/*
 * Adds a library item to a page report when it is dropped into the designer, as long as the item
 * is a PageReportItem and the Layout tab is active. The item's data is deserialized into new
 * components renamed against the current report. The new component is then handed to the report
 * definition designer together with a callback that copies the item's dependencies and, if needed,
 * its server URI.
 */
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PageReportPartHandler : IReportPartHost
	{
		private readonly IDesignerHost _designerHost;
		private readonly ReportDefinitionDesigner _reportDefinitionDesigner;

		public PageReportPartHandler(IDesignerHost host)
		{
			_designerHost = host;
			// The cast throws if the root component's designer is not a ReportDefinitionDesigner,
			// so this handler only suits page report hosts.
			_reportDefinitionDesigner = (ReportDefinitionDesigner)host.GetDesigner(host.RootComponent);
		}

		/// <summary> Adds <see cref="ReportItem"/> to report. </summary>
		public void AddReportPart(ReportPartItem item)
		{
			if (!(item is PageReportItem portableItem))
			{
				return;
			}

			if (_designerHost.GetService<IReportDesignerView>().ActiveTab != PdtTab.Layout)
			{
				return;
			}

			var pageReport = _reportDefinitionDesigner.PageReport;

			// A local item cannot go into a report that is bound to a report server. A remote item
			// is allowed in any report.
			if (!portableItem.IsRemote && ReportServerHelper.IsServerReport(pageReport.Report))
			{
				return;
			}

			// Deserialize to new references
			var newReportItem = portableItem.Data.Deserialize(
				_designerHost,
				(rootComponent) =>
				{
					// Renaming here keeps the incoming components' names from clashing with those
					// already in the report and the host container.
					rootComponent.RenameRecursively(pageReport, _designerHost.Container);
				});

			bool result = _reportDefinitionDesigner.AddComponent(
				newReportItem,
				DesignPoint.Empty,
				() =>
				{
					// This callback runs as part of adding the component, so the item's
					// dependencies and the server URI are applied only when the add goes ahead.
					pageReport.AddDependencies(portableItem, newReportItem);
					if (portableItem.IsRemote && !ReportServerHelper.IsServerReport(pageReport.Report))
					{
						ReportServerHelper.SetReportServerUriWithNotify(pageReport.Report, portableItem.ServerUri);
					}
				});

			if (!result)
			{
				// When the designer refuses the component, the deserialized copy is taken out of
				// the container so it does not linger in the host.
				_designerHost.Container.Remove(newReportItem);
			}
		}
	}
}
