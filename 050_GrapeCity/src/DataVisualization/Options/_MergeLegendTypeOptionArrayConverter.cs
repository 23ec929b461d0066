/*
 * Turns a legend-merge setting into a list of plot-name and legend-type pairs. The JSON may be an
 * array whose items are strings or objects, a single comma-separated string, or null. Every string
 * entry is parsed as "plotName.type" by the string overload of _fromJson. Entries that come back
 * null are dropped, so a bad type name shortens the list rather than failing it, while a malformed
 * entry throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
  public class _MergeLegendTypeOptionArrayConverter : JsonConverter<System.Collections.Generic.List<IMergeLegendTypeOption>>
  {
    public _MergeLegendTypeOptionArrayConverter(bool strictMode) : base(strictMode) { }

    public override List<IMergeLegendTypeOption> fromJson(System.Text.Json.JsonElement json, JsonSerializerSettings settings)
    {
      IMergeLegendTypeOption proxy;

      if (json.ValueKind == System.Text.Json.JsonValueKind.Array)
      {
        var arr = json.EnumerateArray();

        var list = new List<IMergeLegendTypeOption>();
        foreach (var itm in arr)
        {
          proxy = _fromJson(itm, settings);
          if (proxy != null)
            list.push(proxy);
        }
        return list;
      }

      // For "a.X, b.Y" each comma part is parsed separately, and the whole string element is
      // passed along so that errors point at it.
      if (json.ValueKind == System.Text.Json.JsonValueKind.String)
      {
        var arr = GrapeCity.DataVisualization.TypeScript.StringExtension.split(json.GetString(), ",");
        var list = new List<IMergeLegendTypeOption>();
        foreach (var itm in arr)
        {
          proxy = _fromJson(itm, settings, json);
          if (proxy != null)
            list.push(proxy);
        }
        return list;
      }

      if (json.ValueKind == System.Text.Json.JsonValueKind.Null)
        return null;

      // Any other kind, such as a number or boolean, gives an empty list without reporting an
      // error.
      return new List<IMergeLegendTypeOption>();
    }

    IMergeLegendTypeOption _fromJson(System.Text.Json.JsonElement json, JsonSerializerSettings settings)
    {
      if (json.ValueKind == System.Text.Json.JsonValueKind.String)
      {
        return _fromJson(json.GetString(), settings, json);
      }

      if (json.ValueKind == System.Text.Json.JsonValueKind.Object)
      {
        return OptionSerializer.deserialize<_MergeLegendTypeOption>(new _MergeLegendTypeOption(), json, settings);
      }

      _processError(json, ErrorCode.StringRequired);
      return null;
    }

    IMergeLegendTypeOption _fromJson(string text, JsonSerializerSettings settings, System.Text.Json.JsonElement baseJson)
    {
      List<string> arr = GrapeCity.DataVisualization.TypeScript.StringExtension.split(text, ".").map(s => { return GrapeCity.DataVisualization.TypeScript.StringExtension.trim(s); });
      // Each side of the dot is trimmed, so " a . X " works, but "a" or "a.b.c" throws instead of
      // being skipped.
      if (arr.Count != 2)
        throw new OptionError(ErrorCode.WrongLegendMerge, arr);

      if (arr[0] == null || arr[1] == null)
        throw new OptionError(ErrorCode.WrongLegendMerge, arr);

      var type = arr[1]._toEnumValueOrNull(typeof(LegendType))?._enumValueToEnum<LegendType>(typeof(LegendType));
      // An unrecognised type name is reported against the original JSON and returns null, which
      // the list builders drop.
      if (!type.HasValue)
      {
        _processError(baseJson, ErrorCode.UnexpectedValue);
        return null;
      }

      return new _MergeLegendTypeOption(strictMode: settings.strictMode == true)
      {
        plotName = arr[0],
        type = type.Value
      };
    }
  }
}
