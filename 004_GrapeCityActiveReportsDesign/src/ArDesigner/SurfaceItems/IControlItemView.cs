/*
 * View of a control item on a section surface that renders the control and its adornments,
 * hit-tests points against each, chooses a cursor per hit-test result, and yields decorations
 * either between two points or from hit-test points with an offset and options; as an
 * ISnapPointProvider it also supplies snap points.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
    using Cursor = System.Windows.Forms.Cursor;
	internal interface IControlItemView : ISnapPointProvider
	{
		IControlItem ControlItem { get; }

		SectionSurface Surface { get; }

		Rectangle Bounds { get; }

		List<RectangleF> AdornmentBoundsCollection { get; }

		void Render(IRenderContext context);

		void RenderAdornments(IRenderContext context, bool isPrimary);

		HitTestPoints HitTest(Point p);

		HitTestPoints AdornmentHitTest(Point p);

		Cursor GetCursor(HitTestPoints hitTestPoint);

		IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end);

		IEnumerable<DecorationItem> GetDecorations(HitTestPoints hitTestPoints, SizeF offset,
			DecorationViewOptions options);
	}
}
