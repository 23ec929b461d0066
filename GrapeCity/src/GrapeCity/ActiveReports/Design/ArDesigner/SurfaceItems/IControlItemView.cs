/*
 * View of one control on a section surface. It renders the control and its adornments, hit-tests
 * points on the body and on the adornments, and picks a cursor for a hit point. It also yields
 * decoration items for a span or a drag, and as a snap point provider it supplies snap points.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.DecorationLayer;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
  internal interface IControlItemView : ISnapPointProvider
  {
    Rectangle Bounds { get; }
    List<RectangleF> AdornmentBoundsCollection { get; }
    void Render(IRenderContext context);
    void RenderAdornments(IRenderContext context, bool active);

    HitTestPoints HitTest(Point point);
    HitTestPoints AdornmentHitTest(Point point);
    Cursor GetCursor(HitTestPoints hitPoint);

    IEnumerable<DecorationItem> GetDecorations(PointF start, PointF end);
    IEnumerable<DecorationItem> GetDecorations(HitTestPoints point, SizeF size, DecorationViewOptions options);

    IControlItem ControlItem { get; }
    SectionSurface Surface { get; }
  }
}
