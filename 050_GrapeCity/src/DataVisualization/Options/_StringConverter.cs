/*
 * Reads a string option. A JSON null yields null and a JSON string yields its text; any other
 * kind, such as a number or object, is reported as UnexpectedValue and also yields null.
 */
using System.Text.Json;

#nullable enable

namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;

  public class _StringConverter : JsonConverter<string>
  {
    public _StringConverter(bool strictMode) : base(strictMode)
    {
    }

    public override string fromJson(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(json))
      {
        return default(string)!;
      }

      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(json))
      {
        return _JsonElementUtility._getAsString(json);
      }

      _processError(json, ErrorCode.UnexpectedValue);
      return default(string)!;
    }
  }
}
