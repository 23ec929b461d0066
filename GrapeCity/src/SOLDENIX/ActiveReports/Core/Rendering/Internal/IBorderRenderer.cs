/*
 * Contract for drawing one side of a box border between two points on a canvas, using the box
 * style.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.FormattedText.Layout.Boxes;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IBorderRenderer
	{
		void DrawBorder(BoxStyle style, PointF start, PointF end, IDrawingCanvas canvas, BoxSide side);
	}
}
