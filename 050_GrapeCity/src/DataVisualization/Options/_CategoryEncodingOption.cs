/*
 * Holds the category encoding settings of a chart option: a field name, a label, an optional sort,
 * and two boolean flags. The constructor gives every field its default and, only when a JSON
 * element is supplied, passes this instance to OptionSerializer.deserialize to fill the properties
 * from it. The JsonConverter attribute on each property names the converter used for it. Each
 * property simply stores and returns its value, so settings can be changed freely after
 * construction.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
#nullable enable
#pragma warning disable 1591
namespace GrapeCity.DataVisualization.Options
{
  public class _CategoryEncodingOption : _Option, ICategoryEncodingOption
  {
    private string? _field;
    private string? _label;
    private ISortEncodingOption? _sort;
    private bool _excludeNulls;
    private bool _onlySortBeforeGrouping;
    [JsonConverter(typeof(_StringConverter), false)]
    public string? field
    {
      get
      {
        return this._field;
      }
      set
      {
        if (this._field != value)
          this._field = value;
      }
    }
    [JsonConverter(typeof(_StringConverter), true)]
    public string? label
    {
      get
      {
        return this._label;
      }
      set
      {
        if (this._label != value)
          this._label = value;
      }
    }
    [JsonConverter(typeof(_SortEncodingOptionConverter), true)]
    public ISortEncodingOption? sort
    {
      get
      {
        return this._sort;
      }
      set
      {
        // The casts make this a reference comparison, so a different sort object with equal
        // content still replaces the stored one.
        if ((object?) this._sort != (object?) value)
          this._sort = value;
      }
    }
    [JsonConverter(typeof(_BooleanConverter), true, false)]
    public bool excludeNulls
    {
      get
      {
        return this._excludeNulls;
      }
      set
      {
        if (this._excludeNulls != value)
          this._excludeNulls = value;
      }
    }
    [JsonConverter(typeof(_BooleanConverter), true, false)]
    public bool onlySortBeforeGrouping
    {
      get
      {
        return this._onlySortBeforeGrouping;
      }
      set
      {
        if (this._onlySortBeforeGrouping != value)
          this._onlySortBeforeGrouping = value;
      }
    }

    /// <summary>
    /// The base receives null instead of option, and the defaults are set before deserializing, so
    /// any key missing from option keeps the value assigned here.
    /// </summary>
    public _CategoryEncodingOption(JsonElement? option = null, bool strictMode = false)
      : base((JsonElement?) null, strictMode)
    {
      this._field = null;
      this._label = null;
      this._sort = null;
      this._excludeNulls = false;
      this._onlySortBeforeGrouping = false;
      if (!option.HasValue)
        return;
      OptionSerializer.deserialize<_CategoryEncodingOption>(this, option, (JsonSerializerSettings) null);
    }
  }
}
