/*
 * Holds the settings of one plot and fills them from an optional JSON element. The constructor
 * first assigns defaults, then, when an element is given, hands itself to
 * OptionSerializer.deserialize, so members missing from the JSON keep those defaults. The setters
 * keep name non-null and keep encodings and config set, replacing null with an empty string or a
 * new default object. data, type and points may stay null. Through points, a plot can hold a
 * _PlotPointsOption whose plots list holds further plot options.
 */
namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;
  using System.Text.Json;

  public class _PlotOption: _Option, IPlotOption
  {
    [JsonConverter(typeof(_StringConverter), true)]
    public string data
    {
      get
      {
        return this._data;
      }
      set
      {
        if(this._data != value)
        {
          this._data = value;
        }
      }
    }

    [JsonConverter(typeof(_StringConverter), true)]
    public string name
    {
      get
      {
        return this._name;
      }
      set
      {
        // Null is stored as an empty string, so readers of name never see null; the constructor
        // starts it with the same empty value.
        if(value == null)
        {
          value = "";
        }
        if(this._name != value)
        {
          this._name = value;
        }
      }
    }

    [JsonConverter(typeof(_StringConverter), true)]
    public string type
    {
      get
      {
        return this._type;
      }
      set
      {
        if(this._type != value)
        {
          this._type = value;
        }
      }
    }

    [JsonConverter(typeof(_OptionConverter), false, "_PlotEncodingsOption")]
    public IPlotEncodingsOption encodings
    {
      get
      {
        return this._encodings;
      }
      set
      {
        if(this._encodings != value)
        {
          // Null becomes a fresh default _PlotEncodingsOption. The constructor and this setter
          // never leave _encodings null, so a null value always differs from it and reaches this
          // replacement.
          if(value == null)
          {
            value = new _PlotEncodingsOption();
          }
          this._encodings = value;
        }
      }
    }

    [JsonConverter(typeof(_PlotConfigOptionDerivedTypeConverter), true)]
    public IPlotConfigOption config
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
            value = new _PlotConfigOption();
          }
          this._config = value;
        }
      }
    }

    [JsonConverter(typeof(_OptionConverter), false, "_PlotPointsOption")]
    public IPlotPointsOption points
    {
      get
      {
        return this._points;
      }
      set
      {
        if(this._points != value)
        {
          this._points = value;
        }
      }
    }

    /// <summary>
    /// Passes null to the base so that only this constructor deserializes, after every default
    /// below is in place. Deserializing before these assignments would let them overwrite values
    /// read from the JSON.
    /// </summary>
    public _PlotOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode)
    {
      this._name = "";
      this._type = null;
      this._encodings = new _PlotEncodingsOption(null, false);
      this._config = new _PlotConfigOption(null, false);
      this._data = null;
      this._points = null;
      if(option.HasValue)
      OptionSerializer.deserialize<_PlotOption>(this, option);
    }

    private string _name;
    private string _type;
    private IPlotEncodingsOption _encodings;
    private IPlotConfigOption _config;
    private string _data;
    private IPlotPointsOption _points;
  }
}
