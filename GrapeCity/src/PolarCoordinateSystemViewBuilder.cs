/*
 * Creates polar coordinate system views for a layout through one shared instance.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

using ElementType = GrapeCity.DataVisualization.Options.ElementType;

internal class PolarCoordinateSystemViewBuilder : ICoordinateSystemViewBuilder
{
  public static readonly PolarCoordinateSystemViewBuilder Instance = new PolarCoordinateSystemViewBuilder();
  public ICoordinateSystemView _buildCoordinateSystemView(ILayoutView _layoutView, ICoordinateSystemDefinition _coordinateSystemDefinition)
  {
    // The definition is cast with as, so a non-polar definition reaches the view constructor as
    // null.
    return new _PolarCoordinateSystemView<GrapeCity.DataVisualization.Chart.IPolarCoordinateSystemDefinition>(_layoutView, _coordinateSystemDefinition as GrapeCity.DataVisualization.Chart.IPolarCoordinateSystemDefinition);
  }
}
