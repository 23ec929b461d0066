/*
 * Compares two doubles so that two NaNs count as equal, which the == operator alone never allows.
 */
using GrapeCity.DataVisualization.TypeScript;

using GrapeCity.DataVisualization.Chart;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;



internal class DoubleEquality
{
  public bool AreEqual(double a, double b)
  {
    bool aIsNaN = GrapeCity.DataVisualization.TypeScript.Functions.isNaN(a);
    bool bIsNaN = GrapeCity.DataVisualization.TypeScript.Functions.isNaN(b);
    if (aIsNaN && bIsNaN)
    {
      return true;
    }
    if (aIsNaN || bIsNaN)
    {
      return false;
    }
    // Neither value is NaN here, so plain equality applies and 0 equals -0.
    return a == b;
  }
}
