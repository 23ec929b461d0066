/*
 * Captures one plot area of a rendered chart: its bounds, its legends with title, bounds and type,
 * and the plots of its first plots pane. It reuses ChartModel's shape and legend-type helpers, and
 * it builds all lists eagerly in the constructor.
 */
namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
  using System.ComponentModel;
  using System.Drawing;
  using System.Linq;

  /// <summary>
  /// Defines plot area information.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public sealed class PlotAreaModel
  {
    internal PlotAreaModel(GrapeCity.DataVisualization.Chart.IPlotAreaModel plotAreaModel)
    {
      // Only the first shape counts; with no shapes, FirstOrDefault yields null, and
      // GetShapeBounds turns that into an empty rectangle.
      Bounds = ChartModel.GetShapeBounds(((GrapeCity.DataVisualization.Chart._PlotAreaView)plotAreaModel).shapes.FirstOrDefault());

      // GetValueOrDefault turns an unset legend type into the enum's default value before mapping,
      // and GetLegendType throws unless the result is Color, Shape or Size.
      Legends = plotAreaModel.legends
        .Select(legend => new LegendModel(
          legend.title,
          ChartModel.GetShapeBounds(((GrapeCity.DataVisualization.Chart._ItemizedLegendView)legend)._shape()),
          ChartModel.GetLegendType(((GrapeCity.DataVisualization.Chart._ItemizedLegendView)legend)._option.type.GetValueOrDefault())))
        .ToList();

      // First throws InvalidOperationException when there are no panes, and plots in any later
      // panes are not included.
      Plots = plotAreaModel.plotsPanes.First().plots
        .Select(plot => new PlotModel(plot))
        .ToList();
    }

    /// <summary>
    /// Defines plot area bounds.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF Bounds { get; }

    /// <summary>
    /// Defines legends within the plot area.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public System.Collections.Generic.IEnumerable<LegendModel> Legends { get; }

    /// <summary>
    /// Defines plots within the plot area.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public System.Collections.Generic.IEnumerable<PlotModel> Plots { get; }
  }
}
