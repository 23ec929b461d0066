/*
 * Keeps the axis list for a points configuration; the list starts empty and is filled from JSON
 * when an element is passed to the constructor.
 */
namespace GrapeCity.DataVisualization.Options
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.Chart;
  using System.Text.Json;

  public class _PlotPointsConfigOption: _Option, IPlotPointsConfigOption
  {
    [JsonConverter(typeof(_ArrayOptionConverter), false, "_AxisOption")]
    public List<IAxisOption> axes
    {
      get
      {
        return this._axes;
      }
      set
      {
        // Null resets axes to a new empty list and returns before the equality check, so axes is
        // never null and a null assignment always drops the old list.
        if(value == null)
        {
          this._axes = new List<IAxisOption>();
          return;
        }
        if(this._axes != value)
        {
          this._axes = value;
        }
      }
    }

    public _PlotPointsConfigOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode)
    {
      this._axes = new List<IAxisOption>();
      if(option.HasValue)
      OptionSerializer.deserialize<_PlotPointsConfigOption>(this, option);
    }

    private List<IAxisOption> _axes;
  }
}
