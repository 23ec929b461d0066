/*
 * Holds the four sides of a padding, each an IValueOption that starts as zero pixels. Every setter
 * turns null into a fresh zero-pixel value, so assigning null never leaves a side null. When a
 * JSON option is passed, the constructor deserializes it only after those defaults are in place.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using static GrapeCity.DataVisualization.Chart._JsonElementUtility;

namespace GrapeCity.DataVisualization.Options
{
  public class _PaddingOption : _Option, IPaddingOption
  {
    IValueOption a;
    IValueOption b;
    IValueOption c;
    IValueOption d;
    
    [Validator(typeof(_ValueOptionWithPixelValidator), (false))]
[JsonConverter(typeof(_ValueOptionWithPixelConverter), (false))]
public IValueOption left
    {
      get { return a; }
      // validate runs first, and a null result becomes a new zero-pixel value. For example, left =
      // null leaves left with type Pixel and value 0, not null.
      set { value = validate(value); if (value == null) { a = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 }; return; } if (a == value) return; a = value; }
    }
    
    [JsonConverter(typeof(_ValueOptionWithPixelConverter), (false))]
[Validator(typeof(_ValueOptionWithPixelValidator), (false))]
public IValueOption top
    {
      get { return b; }
      set { value = validate(value); if (value == null) { b = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 }; return; } if (b == value) return; b = value; }
    }
    
    [JsonConverter(typeof(_ValueOptionWithPixelConverter), (false))]
[Validator(typeof(_ValueOptionWithPixelValidator), (false))]
public IValueOption right
    {
      get { return c; }
      set { value = validate(value); if (value == null) { c = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 }; return; } if (c == value) return; c = value; }
    }
    
    [JsonConverter(typeof(_ValueOptionWithPixelConverter), (false))]
[Validator(typeof(_ValueOptionWithPixelValidator), (false))]
public IValueOption bottom
    {
      get { return d; }
      set { value = validate(value); if (value == null) { d = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 }; return; } if (d == value) return; d = value; }
    }
    
    public _PaddingOption(JsonElement? option = default(JsonElement?), bool strictMode = (false)) : base(default(JsonElement?), (strictMode))
    {
      // Each side gets its own _ValueOption instance, so changing one side's object does not
      // change the others. The base receives no option, so the deserialize call below fills the
      // sides after these defaults.
      a = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 };
      b = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 };
      c = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 };
      d = new _ValueOption() { type = ValueOptionType.Pixel, value = 0 };
      if (option.HasValue) OptionSerializer.deserialize(this, option, default(JsonSerializerSettings));
    }
  }
}
