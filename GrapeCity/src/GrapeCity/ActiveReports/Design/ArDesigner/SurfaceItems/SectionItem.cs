/*
 * Surface-model contracts for sections and controls. A section item is a controls container typed
 * to Section, with height, back color, owning report and an inheritance flag. A control item is
 * typed to ARControl, belongs to a section, and resizes or moves through a hit point and a size
 * change: AdjustNewBounds returns the resulting bounds, and UpdateBounds returns nothing. Page
 * break and line controls add a position or start and end points, and the section view highlights
 * controls or clears the highlight.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors;
using GrapeCity.ActiveReports.Design.ArDesigner.DesignerSurface;
using GrapeCity.ActiveReports.Design.ArDesigner.SnapLines;
using GrapeCity.ActiveReports.SectionReportModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems
{
  internal interface ISectionItem : IControlsContainerItem, IReportItem<GrapeCity.ActiveReports.SectionReportModel.Section>
  {
    float Height { get; }
    Color BackColor { get; }
    IActiveReportItem Report { get; }
    bool IsInherited { get; }
    void UpdateHeight(float height);
  }

  internal interface IPageBreakControlItem
  {
    float Position { get; }
  }

  internal interface ILineControlItem
  {
    PointF StartPoint { get; }
    PointF EndPoint { get; }
  }

  internal interface IControlItem : IReportItem<GrapeCity.ActiveReports.SectionReportModel.ARControl>
  {
    RectangleF Bounds { get; }

    RectangleF EffectiveBoundsWithinSection { get; }

    ISectionItem Section { get; }
    void UpdateBounds(HitTestPoints hitPoint, SizeF change);
    RectangleF AdjustNewBounds(HitTestPoints hitPoint, SizeF change);
    PointF GetMovingPoint(HitTestPoints hitPoints);
  }

  internal interface IControlsContainerItem
  {
    IEnumerable<IControlItem> Controls { get; }
  }

  internal interface ISectionItemView
  {
    void HighlightControls(IEnumerable<IControlItem> controls);
    void RemoveHighlight();
    IEnumerable<IControlItemView> ControlViews { get; }
  }
}
