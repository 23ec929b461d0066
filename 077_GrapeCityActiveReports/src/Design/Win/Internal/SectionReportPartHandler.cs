/*
 * Imports a section-report library item into the section that is active in the designer. It does
 * nothing unless the designer tab is showing, the item is a SectionItem and there is an active
 * section surface. The import runs as one named designer transaction that places the control at
 * the section's top-left corner, and a second callback then makes the new control the only
 * selected component.
 */
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.SectionReportModel;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class SectionReportPartHandler : IReportPartHost
	{
		private readonly IDesignerHost _designerHost;
		private ReportDesigner _reportDesigner;

		/// <summary>
		/// The designer is looked up on first use and cached. If the root designer is not a
		/// ReportDesigner the result is null, so the lookup is repeated on each access.
		/// </summary>
		private ReportDesigner ReportDesigner => _reportDesigner ?? (_reportDesigner = _designerHost.GetDesigner(_designerHost.RootComponent) as ReportDesigner);

		public SectionReportPartHandler(IDesignerHost host)
		{
			_designerHost = host;
		}

		/// <summary> Adds a library control to report. </summary>
		public void AddReportPart(ReportPartItem item)
		{
			if (ReportDesigner == null || !ReportDesigner.DesignerTabActive)
			{
				return;
			}

			if (!(item is SectionItem sectionReportItem))
			{
				return;
			}

			var surface = ReportDesigner.GetActiveSectionSurface();
			ARControl newControl = default;

			if (surface != null)
			{
				_designerHost.DoTransaction(
					"Importing '" + sectionReportItem.Name + "' from library",
					_ =>
					{
						// PointF.Empty drops the control at the origin of the active section.
						// AddToReport may grow the section and report to fit it.
						newControl = sectionReportItem.AddToReport(_designerHost, surface, PointF.Empty);
					},
					_ =>
					{
						if (_designerHost.GetService(typeof(ISelectionService)) is ISelectionService selSvc)
						{
							// Replace clears any earlier selection, so only the imported control
							// ends up selected.
							selSvc.SetSelectedComponents(new IComponent[] { newControl }, SelectionTypes.Replace);
						}
					});
			}
		}
	}
}
