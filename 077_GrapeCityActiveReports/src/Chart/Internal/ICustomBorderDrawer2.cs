/*
 * Pairs measuring a border's margins with drawing the border into a given rectangle on a
 * ProjectionRenderer.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	using System.Drawing;

	internal interface ICustomBorderDrawer2
	{
		Margins2 MeasureBorder();
		void DrawBorder(RectangleF drawSpace, ProjectionRenderer device);
	}
}
