/*
 * Inserts a library item into the active section of a section report. The root ReportDesigner is
 * looked up lazily and cached once it is found. AddReportPart acts only when that designer exists
 * with its designer tab active and the part is a SerializedDataEntry. It then runs AddToReport at
 * the surface origin inside a designer transaction named after the item, and selects the new
 * control when the transaction completes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.ReportsLibrary;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ReportDesigner = GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ReportDesigner;
	internal sealed class SectionReportPartImporter : IReportPartHost
	{
		private readonly IDesignerHost _designerHost;
		private ReportDesigner _reportDesigner;
		private ReportDesigner ReportDesigner
		{
			get
			{
				// The as cast yields null for another root designer type. A null result is not
				// cached, so the lookup is repeated on the next access.
				return _reportDesigner ?? (_reportDesigner = _designerHost.GetDesigner(_designerHost.RootComponent) as ReportDesigner);
			}
		}

		public SectionReportPartImporter(IDesignerHost designerHost)
		{
			_designerHost = designerHost;
		}

		public void AddReportPart(DependentNode reportPart)
		{
			if (ReportDesigner == null || !ReportDesigner.DesignerTabActive)
				return;
			var sectionReportItem = reportPart as SerializedDataEntry;
			if (sectionReportItem == null)
			{
				return;
			}
			var surface = ReportDesignerHelper.GetActiveSectionSurface(ReportDesigner);
			ARControl newControl = null;
			// With no active section surface, the part is ignored.
			if (surface != null)
			{
				BehaviorsImpl.DoTransaction(_designerHost,
					"Importing '" + sectionReportItem.Name + "' from library",
					_ =>
					{
						// PointF.Empty places the control at the section's top-left corner.
						newControl = sectionReportItem.AddToReport(_designerHost, surface, PointF.Empty);
					},
					_ =>
					{
						// select new item
						if (_designerHost.GetService(typeof(ISelectionService)) is ISelectionService selSvc)
						{
							// The current selection is replaced by the control that the first
							// callback assigned to newControl.
							selSvc.SetSelectedComponents(new IComponent[] { newControl }, SelectionTypes.Replace);
						}
					});
			}
		}
	}
}
