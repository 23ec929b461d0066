/*
 * Builds a read-only snapshot of a rendered chart's layout from a data-visualization model. It
 * records header and footer bounds, plus one PlotAreaModel per plot area, and each plot area goes
 * on to build its legend and plot models. GetShapeBounds turns each supported shape kind into an
 * axis-aligned RectangleF, and PlotAreaModel and PlotModel call it too. GetLegendType maps a
 * nullable legend type to a concrete one or throws.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
  using System;
  using System.Collections.Generic;
  using System.Drawing;
  using System.Linq;
  using PageReportModel.DV;
  using GrapeCity.DataVisualization.Chart;
  using System.ComponentModel;

  /// <summary>
  /// Defines the chart model.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class ChartModel
  {
    internal ChartModel(IDvModel model)
    {
      // When there is no header, HeaderBounds stays null, so callers can tell "no header" apart
      // from an empty rectangle; the footer below follows the same rule.
      if (model.header != null)
      {
        HeaderBounds = GetShapeBounds(((_HeaderView)model.header)._shape());
      }

      if (model.footer !=  null)
      {
        FooterBounds = GetShapeBounds(((_FooterView)model.footer)._shape());
      }

      // ToList builds every plot area model now, in the constructor, so reading PlotAreas later
      // does not run the projection again.
      PlotAreas = model.plotAreas
        .Select(area => new PlotAreaModel(area))
        .ToList();
    }

    /// <summary>
    /// Defines the header bounds.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF? HeaderBounds { get; }

    /// <summary>
    /// Defines the footer bounds.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF? FooterBounds { get; }

    /// <summary>
    /// Defines plot areas of the chart.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public System.Collections.Generic.IEnumerable<PlotAreaModel> PlotAreas { get; }

    /// <summary>
    /// Returns the axis-aligned bounding box of a shape. A polygon or polyline with points (1,5),
    /// (4,2), (3,8) gives left 1, top 2, width 3, height 6. A donut with center (10,10) and radius
    /// 4 gives (6, 6, 8, 8).
    /// </summary>
    internal static RectangleF GetShapeBounds(IShape shape)
    {
      try
      {
        // A null shape matches none of the type patterns and falls through to the empty rectangle.
        switch (shape)
        {
          case _RectangleShape rectangle:
            return new RectangleF(
              (float)rectangle.leftTop.x,
              (float)rectangle.leftTop.y,
              (float)rectangle.size.width,
              (float)rectangle.size.height);

          case _PolygonShape polygon:
            var left = (float)polygon.points.Select(p => p.x).Min();
            var top = (float)polygon.points.Select(p => p.y).Min();
            // Despite their names, right and bottom hold the width and height (max minus min),
            // which is what the RectangleF constructor expects.
            var right = (float)polygon.points.Select(p => p.x).Max() - left;
            var bottom = (float)polygon.points.Select(p => p.y).Max() - top;
            return new RectangleF(left, top, right, bottom);

          case _PolylineShape line:
            var lleft = (float)line.points.Select(p => p.x).Min();
            var ltop = (float)line.points.Select(p => p.y).Min();
            var lright = (float)line.points.Select(p => p.x).Max() - lleft;
            var lbottom = (float)line.points.Select(p => p.y).Max() - ltop;
            return new RectangleF(lleft, ltop, lright, lbottom);

          case _DonutShape donut:
            return new RectangleF(
              (float)(donut.center.x - donut.radius),
              (float)(donut.center.y - donut.radius),
              (float)donut.radius * 2,
              (float)donut.radius * 2);
        }
      }
      catch(NullReferenceException ) { }

      // Reached for shape kinds not listed above, for a null shape, or when a
      // NullReferenceException was caught; the result is (0, 0, 0, 0).
      return new RectangleF();
    }

    /// <summary>
    /// Passes Color, Shape and Size through unchanged; null or any other value goes to the throw
    /// helper.
    /// </summary>
    internal static GrapeCity.DataVisualization.Options.LegendType GetLegendType(GrapeCity.DataVisualization.Options.LegendType? type)
    {
      switch(type)
      {
        case GrapeCity.DataVisualization.Options.LegendType.Color:
          return GrapeCity.DataVisualization.Options.LegendType.Color;

        case GrapeCity.DataVisualization.Options.LegendType.Shape:
          return GrapeCity.DataVisualization.Options.LegendType.Shape;

        case GrapeCity.DataVisualization.Options.LegendType.Size:
          return GrapeCity.DataVisualization.Options.LegendType.Size;
      }

      GrapeCity.ActiveReports.Core.Rendering.Internal.ThrowHelper.ThrowInvalidOperation();
      // The method needs a return on this path; it is reached only if the helper returns.
      return default(GrapeCity.DataVisualization.Options.LegendType);
    }
  }
}
