/*
 * Reads a list of strings. A JSON null yields a null list; otherwise _toArrayOption maps each
 * element through _map, which hands it to a new _StringConverter with this converter's strict
 * mode.
 */
using System.Collections.Generic;
using System.Text.Json;

#nullable enable

namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;

  public class _StringArrayConverter : JsonConverter<List<string>>
  {
    public _StringArrayConverter(bool strictMode) : base(strictMode)
    {
    }

    public override List<string> fromJson(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(json))
      {
        return default(List<string>)!;
      }

      // For a non-string element, _StringConverter reports UnexpectedValue and _map returns null
      // for it.
      return _ArrayConverter._toArrayOption<string>(json, settings, new List<string>(), new _ArrayOptionConverterCallback<string>(_map), false);
    }

    private string _map(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      return new _StringConverter(_strictMode).fromJson(json, settings);
    }
  }
}
