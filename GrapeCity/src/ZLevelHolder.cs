/*
 * Holds a mutable integer that starts at 0 and is read and replaced through GetValue and SetValue.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using ElementType = GrapeCity.DataVisualization.Options.ElementType;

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
