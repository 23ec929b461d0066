using System.ComponentModel;
using System.Drawing;
using System.Linq;

using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
  /// <summary>
  /// Defines plot information.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class PlotModel
  {
    internal PlotModel(GrapeCity.DataVisualization.Chart.IPlotModel plot)
    {
      Name = plot.option.name;

      // When axes are swapped the X axis view is drawn vertically, so the two axis bounds are
      // exchanged to keep AxisXBounds on the horizontal axis.
      if (plot.option.config.swapAxes)
      {
        AxisYBounds = ConvertToRectangleF(((ICartesianPlotView)plot)._xAxisView()._rectangle());
        AxisXBounds = ConvertToRectangleF(((ICartesianPlotView)plot)._yAxisView()._rectangle());
      }
      else
      {
        AxisXBounds = ConvertToRectangleF(((ICartesianPlotView)plot)._xAxisView()._rectangle());
        AxisYBounds = ConvertToRectangleF(((ICartesianPlotView)plot)._yAxisView()._rectangle());
      }

      // Each point is assumed to be a cartesian point view; a point of another kind makes the cast
      // throw.
      Points = plot.points
        .Select(point => ChartModel.GetShapeBounds(((_CartesianPointView)point)._shape()))
        .ToList();

      // Points is built with ToList, so the cast to IList always holds here and the count is read
      // without enumerating again.
      PointsCount = ((System.Collections.Generic.IList<RectangleF>)Points).Count;
    }

    /// <summary>
    /// Returns the plot name.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Name { get; }

    /// <summary>
    /// Returns the bounds of the X axis.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF? AxisXBounds { get; }

    /// <summary>
    /// Returns the bounds of the Y axis.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF? AxisYBounds { get; }

    /// <summary>
    /// Returns the number of rendered data points.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public int PointsCount { get; }

    /// <summary>
    /// Returns the collection of the bounds of plot points.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public System.Collections.Generic.IEnumerable<RectangleF> Points { get; }

    /// <summary>
    /// Narrows the double coordinates to float, so very large or very precise values lose
    /// precision.
    /// </summary>
    private static RectangleF ConvertToRectangleF(GrapeCity.DataVisualization.Chart.IRectangle rect)
    {
      return new RectangleF(
        (float)rect.left,
        (float)rect.top,
        (float)rect.width,
        (float)rect.height);
    }
  }
}
