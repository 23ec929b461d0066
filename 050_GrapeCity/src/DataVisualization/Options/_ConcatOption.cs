/*
 * Holds a concatenation setting made of a ConcatType and a list of integers, with ConcatType.End
 * and an empty list as defaults. When a JSON element is passed, OptionSerializer fills both
 * properties from it after those defaults are set.
 */
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
#nullable enable
#pragma warning disable 1591
namespace GrapeCity.DataVisualization.Options
{
  public class _ConcatOption : _Option, IConcatOption
  {
    private ConcatType _type;
    private List<int> _customArray;
    [JsonConverter(typeof(_EnumConverter), true, typeof(ConcatType), ConcatType.End)]
    public ConcatType type
    {
      get
      {
        return this._type;
      }
      set
      {
        this._type = value;
      }
    }
    [JsonConverter(typeof(_NumberArrayConverter), true)]
    public List<int> customArray
    {
      get
      {
        return this._customArray;
      }
      set
      {
        // Assigning the same instance is ignored, and null is turned into a new empty list, so
        // customArray is never null.
        if ((object) this._customArray == (object) value)
          return;
        if (value == null)
          value = new List<int>();
        this._customArray = value;
      }
    }

    public _ConcatOption(JsonElement? option = null, bool strictMode = false)
      : base((JsonElement?) null, strictMode)
    {
      this._type = ConcatType.End;
      this._customArray = new List<int>();
      if (!option.HasValue)
        return;
      OptionSerializer.deserialize<_ConcatOption>(this, option, (JsonSerializerSettings) null);
    }
  }
}
