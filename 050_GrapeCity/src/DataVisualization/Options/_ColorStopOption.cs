/*
 * Holds a color string and a numeric stop value, both starting out null, and fills them from an
 * optional JSON element through OptionSerializer.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
#nullable enable
#pragma warning disable 1591
namespace GrapeCity.DataVisualization.Options
{
  public class _ColorStopOption : _Option, IColorStopOption
  {
    private string? _color;
    private double? _stop;
    [JsonConverter(typeof(_StringConverter), true)]
    [Validator(typeof(_StringColorValidator), new object[] {true, false, true})]
    public string? color
    {
      get
      {
        return this._color;
      }
      set
      {
        // The incoming string goes through the inherited validate first, and the field stores
        // whatever validate returns.
        value = this.validate<string>(value);
        if (this._color == null || this._color != value)
          this._color = value;
      }
    }
    [JsonConverter(typeof(_NumberConverter), true)]
    public double? stop
    {
      get
      {
        return this._stop;
      }
      set
      {
        // Whatever the current state, _stop ends up equal to value: the assignment happens in
        // every case except when both are null, where it would change nothing.
        if (this._stop.HasValue || this._stop != value)
          this._stop = value;
      }
    }

    public _ColorStopOption(JsonElement? option = null, bool strictMode = false)
      : base((JsonElement?) null, strictMode)
    {
      this._color = null;
      this._stop = new double?();
      if (!option.HasValue)
        return;
      OptionSerializer.deserialize<_ColorStopOption>(this, option, (JsonSerializerSettings) null);
    }
  }
}
