/*
 * Surface item for a report section that holds controls and exposes its height, back color, owning
 * report and inherited state, and can update its height.
 */
using System.Drawing;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
	internal interface ISectionItem : IControlsContainerItem, IReportItem<Section>
	{
		float Height { get; }

		Color BackColor { get; }

		IActiveReportItem Report { get; }

		bool IsInherited { get; }

		void UpdateHeight(float newHeight);
	}
}
