/*
 * Holds an overlay's style: fill, background and stroke colors, fill and stroke opacities, stroke
 * width and dash pattern. Each setting is nullable and starts out null. The constructor clears the
 * fields and then, if a JSON option is given, deserializes it into this object.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;

namespace GrapeCity.DataVisualization.Options
{
  public class _OverlayStyleOption : _Option, IOverlayStyleOption
  {
    double? a;
    double? b;
    IColorOption c;
    IColorOption d;
    IColorOption e;
    double? f;
    string g;
    
    /// <summary>
    /// Both opacity setters call validate before the equality check, so the attribute-declared
    /// validation runs on every assignment, including one that repeats the current value.
    /// </summary>
    [Validator(typeof(_NumberValidator), (true), (0), (1), (true))]
[JsonConverter(typeof(_NumberConverter), (true))]
public double? opacity
    {
      get { return a; }
      set { value = validate(value); if (a == value) return; a = value; }
    }
    
    [JsonConverter(typeof(_NumberConverter), (true))]
[Validator(typeof(_NumberValidator), (true), (0), (1), (true))]
public double? strokeOpacity
    {
      get { return b; }
      set { value = validate(value); if (b == value) return; b = value; }
    }
    
    [JsonConverter(typeof(_ColorOptionConverter), (true))]
public IColorOption fill { get { return c; } set { if (c == value) return; c = value; } }
    
    [JsonConverter(typeof(_ColorOptionConverter), (true))]
public IColorOption backgroundColor { get { return d; } set { if (d == value) return; d = value; } }
    
    [JsonConverter(typeof(_ColorOptionConverter), (true))]
public IColorOption stroke { get { return e; } set { if (e == value) return; e = value; } }
    
    [JsonConverter(typeof(_NumberConverter), (true))]
public double? strokeWidth
    {
      get { return f; }
      set { if (f == value) return; f = value; }
    }
    
    [JsonConverter(typeof(_StringConverter), (true))]
public string strokeDasharray { get { return g; } set { if (g == value) return; g = value; } }
    
    public override void _setOption(JsonElement? option)
    {
      var o = this.option();
      // A value from option() that is present but not a JSON object raises OptionError with
      // OverlayStyleRequired; otherwise handling goes on to the base.
      if (o.HasValue && !this.option().Value._isObject()) throw new OptionError(ErrorCode.OverlayStyleRequired, this.option());
      base._setOption(option);
    }
    
    public _OverlayStyleOption(JsonElement? option = default(JsonElement?), bool strictMode = (false)) : base(default(JsonElement?), (strictMode))
    {
      a = default(double?);
      b = default(double?);
      c = null;
      d = null;
      e = null;
      f = default(double?);
      g = null;
      // The base receives no option, so deserialization happens only here, after the resets above;
      // had it run earlier, those resets would overwrite what it set.
      if (option.HasValue) OptionSerializer.deserialize(this, option, default(JsonSerializerSettings));
    }
  }
}
