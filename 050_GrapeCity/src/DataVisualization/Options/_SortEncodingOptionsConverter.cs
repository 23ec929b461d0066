/*
 * Reads a list of sort encoding options. _toArrayOption walks the JSON and hands each element to
 * _map, which builds a fresh _SortEncodingOptionConverter with this converter's strict mode, so
 * each element may be an object or an OrderType value.
 */
using System.Collections.Generic;
using System.Text.Json;

#nullable enable

namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;

  public class _SortEncodingOptionsConverter : _BaseOptionConverter<List<ISortEncodingOption>>
  {
    public _SortEncodingOptionsConverter(bool strictMode) : base(strictMode)
    {
    }

    public override List<ISortEncodingOption> fromJson(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings option)
    {
      // There is no null check here, so a JSON null is handled by _toArrayOption.
      return _ArrayConverter._toArrayOption<ISortEncodingOption>(json, option, new List<ISortEncodingOption>(), new _ArrayOptionConverterCallback<ISortEncodingOption>(_map), true);
    }

    private ISortEncodingOption _map(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      return new _SortEncodingOptionConverter(_strictMode).fromJson(json, settings);
    }
  }
}
