using GrapeCity.DataVisualization.TypeScript;
using static GrapeCity.DataVisualization.Chart.ChartFactory;
using static GrapeCity.DataVisualization.Chart.DefinitionTypes;
using static GrapeCity.DataVisualization.Chart.Constants;
using static GrapeCity.DataVisualization.Chart.ShapeType;
using static GrapeCity.DataVisualization.Chart.ActionType;
using static GrapeCity.DataVisualization.Chart.Functions;
using static GrapeCity.DataVisualization.Chart.DefinitionJsFunctions;

using static GrapeCity.DataVisualization.Chart.ChartJs;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Infrastructure;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;
using Colors = GrapeCity.DataVisualization.Drawing.Colors;



/// <summary>
/// Compares doubles treating two NaN values as equal, unlike the == operator, where NaN never
/// equals anything.
/// </summary>
internal class DoubleEquality
{
  public bool AreEqual(double a, double b)
  {
    bool aIsNaN = GrapeCity.DataVisualization.TypeScript.Functions.isNaN(a);
    bool bIsNaN = GrapeCity.DataVisualization.TypeScript.Functions.isNaN(b);
    // Both missing counts as a match, so lists with gaps in the same places compare equal.
    if (aIsNaN && bIsNaN)
    {
      return true;
    }
    // One missing and one present never match.
    if (aIsNaN || bIsNaN)
    {
      return false;
    }
    return a == b;
  }
}
