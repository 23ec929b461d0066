/*
 * Describes a polynomial trendline overlay: a fixed type tag, a validated order that defaults to
 * 2, an optional intercept that defaults to null, and a forecast sub-option. The constructor sets
 * base.__type and the defaults before deserializing. The type setter discards every assignment, so
 * the tag stays "PolynomialTrendline" even if the JSON carries another type value.
 */
namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;
  using System.Text.Json;

  public class _PolynomialTrendlineOverlayOption: _TrendlineOverlayOption, IPolynomialTrendlineOverlayOption
  {
    [JsonConverter(typeof(_StringConverter), true)]
    public override string type
    {
      get
      {
        return base.__type;
      }
      // Assignments, including any made during deserialization, are ignored; the value is read
      // only from base.__type.
      set
      {
      }
    }

    [JsonConverter(typeof(_OptionConverter), false, "_TrendlineForecastOption")]
    public ITrendlineForecastOption forecast
    {
      get
      {
        return this._forecast;
      }
      set
      {
        if(this._forecast != value)
        {
          // Null becomes a fresh _TrendlineForecastOption, so forecast stays non-null like the
          // constructor's default.
          if(value == null)
          {
            value = new _TrendlineForecastOption();
          }
          this._forecast = value;
        }
      }
    }

    [JsonConverter(typeof(_NumberConverter), true)]
    public double? intercept
    {
      get
      {
        return this._intercept;
      }
      set
      {
        if(this._intercept != value)
        {
          this._intercept = value;
        }
      }
    }

    [JsonConverter(typeof(_NumberConverter), true, 2, true)]
    [Validator(typeof(_NumberValidator), true, 2, 6, true, true)]
    public double order
    {
      get
      {
        return this._order;
      }
      set
      {
        // validate runs before the comparison, so the field holds the value that validate returns,
        // not the raw input. If that result equals the current order, the field is left unchanged.
        value = this.validate(value);
        if(this._order != value)
        {
          this._order = value;
        }
      }
    }

    /// <summary>
    /// Passes null to the base constructor so deserialization happens only here, after __type and
    /// all the defaults are set.
    /// </summary>
    public _PolynomialTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode)
    {
      base.__type = "PolynomialTrendline";
      this._order = 2;
      this._intercept = null;
      this._forecast = new _TrendlineForecastOption(null, false);
      if(option.HasValue)
      OptionSerializer.deserialize<_PolynomialTrendlineOverlayOption>(this, option);
    }

    private double _order;
    private double? _intercept;
    private ITrendlineForecastOption _forecast;
  }
}
