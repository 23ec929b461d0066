/*
 * Recognises overlay option JSON whose "type" property is the string "LogarithmicTrendline" and
 * builds a _LogarithmicTrendlineOverlayOption from it. canConvert decides whether this converter
 * is chosen, and fromJson then fills a fresh option object through OptionSerializer.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
  public class _LogarithmicTrendlineOverlayOptionConverter : _OverlayOptionConverter
  {
    public _LogarithmicTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode) { }
    public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      System.Text.Json.JsonElement type = default;

      // The base check must pass first, so the type tag alone never selects this converter.
      if (!base.canConvert(typeToConvert, json, settings))
        return false;

      if (json.ValueKind == System.Text.Json.JsonValueKind.Object && json.TryGetProperty("type", out type) && (type.ValueKind == System.Text.Json.JsonValueKind.String &&
        (type.GetString() == "LogarithmicTrendline"
        )
        ))
        return true;

      return false;
    }

    public override IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      if (json.ValueKind == System.Text.Json.JsonValueKind.Object)
        return OptionSerializer.deserialize<_LogarithmicTrendlineOverlayOption>(new _LogarithmicTrendlineOverlayOption(), json, settings);

      if (json.ValueKind == System.Text.Json.JsonValueKind.Null)
        return null;

      // Arrays, strings, numbers and booleans are reported as unexpected and yield null.
      _processError(json, ErrorCode.UnexpectedValue);
      return null;
    }

  }
}
