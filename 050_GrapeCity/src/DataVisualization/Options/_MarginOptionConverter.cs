/*
 * Reads a margin option from JSON in three shapes: a single number applied to all four sides, a
 * comma-separated string, or an object deserialized field by field. The string form goes through
 * the static _parse helper, and a failed parse falls through to the unexpected-value error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;

using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
  public class _MarginOptionConverter : JsonConverter<IMarginOption>
  {
    public _MarginOptionConverter(bool strictMode) : base(strictMode) { }

    public override IMarginOption fromJson(System.Text.Json.JsonElement json, JsonSerializerSettings settings)
    {
      if (json.ValueKind == System.Text.Json.JsonValueKind.Null)
        return null;

      IMarginOption proxy;
      switch (json.ValueKind)
      {
        case System.Text.Json.JsonValueKind.String:
          proxy = _parse(json.GetString(), settings);
          // A null result from _parse means the text was empty or held a non-numeric part, so
          // break leads to the error report below.
          if (proxy != null)
            return proxy;
          break;
        case System.Text.Json.JsonValueKind.Number:
          double value = json.GetDouble();
          return new _MarginOption(strictMode: settings.strictMode == true)
          {
            left = value,
            right = value,
            top = value,
            bottom = value
          };
        case System.Text.Json.JsonValueKind.Object:
          // An object with no properties counts as no margin rather than an all-default one.
          if (_JsonElementUtility._isEmpty(json))
            return null;
          return OptionSerializer.deserialize<_MarginOption>(new _MarginOption(), json, settings);
      }

      _processError(json, ErrorCode.UnexpectedValue);
      return null;
    }

    public static IMarginOption _parse(string text, JsonSerializerSettings settings)
    {
      List<string> arr;
      double left, top, right, bottom;
      if (text.Length == 0)
        return null;

      arr = GrapeCity.DataVisualization.TypeScript.StringExtension.split(text, ",", 4d);

      left = top = right = bottom = Double.NaN;
      // Parts follow top, right, bottom, left order, with missing sides mirrored: "10,20" gives
      // top=bottom=10 and left=right=20, and "10,20,30" gives top=10, left=right=20, bottom=30.
      // Any other count leaves every side NaN.
      switch (arr.Count)
      {
        case 4: top = Functions.parseFloat(arr[0]); right = Functions.parseFloat(arr[1]); bottom = Functions.parseFloat(arr[2]); left = Functions.parseFloat(arr[3]); break;
        case 3: top = Functions.parseFloat(arr[0]); left = right = Functions.parseFloat(arr[1]); bottom = Functions.parseFloat(arr[2]); break;
        case 2: top = bottom = Functions.parseFloat(arr[0]); left = right = Functions.parseFloat(arr[1]); break;
        case 1: top = bottom = left = right = Functions.parseFloat(arr[0]); break;
      }

      // One unparsable part rejects the whole string instead of producing a partial margin.
      if (Functions.isNaN(left) || Functions.isNaN(top) || Functions.isNaN(right) || Functions.isNaN(bottom))
        return null;

      return new _MarginOption(strictMode: settings.strictMode == true) { top = top, bottom = bottom, left = left, right = right };
    }
  }
}
