/*
 * Groups a list of plot options with a points configuration. The constructor creates both as an
 * empty list and a default object before the optional JSON deserialization. Both setters swap null
 * for a fresh list or a default object, so callers can iterate plots and read config without null
 * checks.
 */
namespace GrapeCity.DataVisualization.Options
{
  using System.Collections.Generic;
  using GrapeCity.DataVisualization.Chart;
  using System.Text.Json;

  public class _PlotPointsOption: _Option, IPlotPointsOption
  {
    /// <summary>
    /// The converter is given _PlotOption as the element type name, and that type can in turn hold
    /// this class through its points member.
    /// </summary>
    [JsonConverter(typeof(_ArrayOptionConverter), false, "_PlotOption")]
    public List<IPlotOption> plots
    {
      get
      {
        return this._plots;
      }
      set
      {
        if(this._plots != value)
        {
          if(value == null)
          {
            value = new List<IPlotOption>();
          }
          this._plots = value;
        }
      }
    }

    [JsonConverter(typeof(_OptionConverter), false, "_PlotPointsConfigOption")]
    public IPlotPointsConfigOption config
    {
      get
      {
        return this._config;
      }
      set
      {
        if(this._config != value)
        {
          if(value == null)
          {
            value = new _PlotPointsConfigOption();
          }
          this._config = value;
        }
      }
    }

    public _PlotPointsOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode)
    {
      this._plots = new List<IPlotOption>();
      this._config = new _PlotPointsConfigOption(null, false);
      if(option.HasValue)
      OptionSerializer.deserialize<_PlotPointsOption>(this, option);
    }

    private List<IPlotOption> _plots;
    private IPlotPointsConfigOption _config;
  }
}
