using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart.ChartFactory;
using static GrapeCity.DataVisualization.Chart.DefinitionTypes;
using static GrapeCity.DataVisualization.Chart.Constants;
using static GrapeCity.DataVisualization.Chart.ShapeType;
using static GrapeCity.DataVisualization.Chart.ActionType;
using static GrapeCity.DataVisualization.Chart.Functions;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Infrastructure;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;
using Colors = GrapeCity.DataVisualization.Drawing.Colors;

/// <summary>
/// Holds a single integer level, starting at 0.
/// </summary>
internal class ZLevelHolder : IValueHolder
{
  private int index_;
  public int GetValue()
  {
    return index_;
  }
  public void SetValue(int value)
  {
    index_ = value;
  }
  public ZLevelHolder()
  {
    this.SetValue(0);
  }
}
