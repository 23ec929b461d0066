/*
 * Reads a stroke width, with left, right, top and bottom values, trying each JSON shape in turn. A
 * null yields null, a string goes through the margin parser, a number sets all four sides, and an
 * object is filled in by OptionSerializer. Anything else is reported as UnexpectedValue and yields
 * null.
 */
using System.Text.Json;

#nullable enable

namespace GrapeCity.DataVisualization.Options
{
  using GrapeCity.DataVisualization.Chart;

  public class _StrokeWidthOptionConverter : _BaseOptionConverter<IStrokeWidthOption>
  {
    public _StrokeWidthOptionConverter(bool strictMode) : base(strictMode)
    {
    }

    public override IStrokeWidthOption fromJson(
      JsonElement json,
      GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
    {
      JsonElement? content = default(JsonElement?);
      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(json))
      {
        return null!;
      }

      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(json))
      {
        IMarginOption margin = _MarginOptionConverter._parse(_JsonElementUtility._getAsString(json), settings);
        // If the string does not parse, control falls through the number and object checks, which
        // both fail for a string, and ends at the UnexpectedValue report.
        if (margin != null)
        {
          return new _StrokeWidthOption(content, settings.strictMode == true)
          {
            left = margin.left,
            right = margin.right,
            top = margin.top,
            bottom = margin.bottom
          };
        }
      }

      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNumber(json))
      {
        // For example, 2 sets top, bottom, left and right all to 2.
        double _next = GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsDouble(json);
        return new _StrokeWidthOption(content, settings.strictMode == true)
        {
          top = _next,
          bottom = _next,
          left = _next,
          right = _next
        };
      }

      if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
      {
        return OptionSerializer.deserialize<_StrokeWidthOption>(new _StrokeWidthOption(content, false), json, settings);
      }

      _processError(json, ErrorCode.UnexpectedValue);
      return null!;
    }
  }
}
