/*
 * Holds color encoding settings: an optional aggregate, an optional sort, and a list of legend
 * item options. Construction starts with no aggregate, no sort and an empty list. Then, only when
 * a JSON element is given, it deserializes that element onto this instance through
 * OptionSerializer. The items list is read through an array converter that names
 * _LegendItemEncodingOption.
 */
using System.Text.Json;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
#nullable enable
#pragma warning disable 1591
namespace GrapeCity.DataVisualization.Options
{
  public class _ColorEncodingOption : _EncodingOption, IColorEncodingOption
  {
    private Aggregate? _aggregate;
    private ISortEncodingOption? _sort;
    private List<ILegendItemEncodingOption> _items;
    [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
    public Aggregate? aggregate
    {
      get
      {
        return this._aggregate;
      }
      set
      {
        if (this._aggregate != value)
          this._aggregate = value;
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
        if ((object?) this._sort != (object?) value)
          this._sort = value;
      }
    }
    [JsonConverter(typeof(_ArrayOptionConverter), false, "_LegendItemEncodingOption")]
    public List<ILegendItemEncodingOption> items
    {
      get
      {
        return this._items;
      }
      set
      {
        // Assigning the same list instance does nothing, and assigning null stores a fresh empty
        // list, so items never reads back as null.
        if ((object) this._items == (object) value)
          return;
        this._items = value;
        if (value == null)
          this._items = new List<ILegendItemEncodingOption>();
      }
    }

    public _ColorEncodingOption(JsonElement? option = null, bool strictMode = false)
      : base((JsonElement?) null, strictMode)
    {
      // An empty nullable, meaning no aggregate is set.
      this._aggregate = new Aggregate?();
      this._sort = null;
      this._items = new List<ILegendItemEncodingOption>();
      if (!option.HasValue)
        return;
      OptionSerializer.deserialize<_ColorEncodingOption>(this, option, (JsonSerializerSettings) null);
    }
  }
}
