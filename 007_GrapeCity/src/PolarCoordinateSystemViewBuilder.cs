using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart.ChartFactory;
using static GrapeCity.DataVisualization.Chart.DefinitionTypes;
using static GrapeCity.DataVisualization.Chart.Constants;
using static GrapeCity.DataVisualization.Chart.ShapeType;
using static GrapeCity.DataVisualization.Chart.ActionType;
using static GrapeCity.DataVisualization.Chart.Functions;
using static GrapeCity.DataVisualization.Chart.DefinitionJsFunctions;

using static GrapeCity.DataVisualization.Chart.ChartJs;
using GrapeCity.DataVisualization.Chart.Infrastructure;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;
using Colors = GrapeCity.DataVisualization.Drawing.Colors;

/// <summary>
/// Shared stateless builder producing polar coordinate system views.
/// </summary>
internal class PolarCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
{
  public static readonly PolarCoordinateSystemViewBuilder Instance = new PolarCoordinateSystemViewBuilder();
  public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView _layoutView, ICoordinateSystemDefinition _coordinateSystemDefinition)
  {
    // The "as" cast yields null when the definition is not a polar one, and that null is passed on
    // to the view.
    return new _PolarCoordinateSystemView<GrapeCity.DataVisualization.Chart.IPolarCoordinateSystemDefinition>(_layoutView, _coordinateSystemDefinition as GrapeCity.DataVisualization.Chart.IPolarCoordinateSystemDefinition);
  }
}
