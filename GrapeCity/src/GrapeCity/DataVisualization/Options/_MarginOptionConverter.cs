/*
 * Reads a margin option from JSON in one of three forms. A single number applies to all four
 * sides, a comma-separated string is read by _parse, and an object is deserialized into
 * _MarginOption. The string form is a shorthand of one to four values filled in top, right,
 * bottom, left order. A string that _parse rejects is not an object either, so it ends at the
 * UnexpectedValue error.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using TypeScript;
    using GrapeCity.DataVisualization.Chart;

    public class _MarginOptionConverter : JsonConverter<IMarginOption>
    {
        public _MarginOptionConverter(bool strictMode) : base(strictMode) { }

        public override IMarginOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            IMarginOption margin = null;
            double w;
            JsonElement? _default = default;

            if (_JsonElementUtility._isNull(json))
                return null;

            if (json._isNumber())
            {
                w = json._getAsDouble();

                // Strict mode is set only when settings.strictMode is exactly true. For example,
                // the JSON 5 gives top, right, bottom and left all equal to 5.
                return new _MarginOption(_default, settings.strictMode == true) { left = w, right = w, top = w, bottom = w };
            }

            if (json._isString())
            {
                margin = _parse(json._getAsString(), settings);

                if (margin != null)
                    return margin;
            }

            if (json._isObject())
            {
                // An empty object yields null rather than a margin holding defaults.
                if (json._isEmpty())
                    return null;

                return OptionSerializer.deserialize<_MarginOption>(new _MarginOption(_default, false), new System.Nullable<JsonElement>(json), settings);
            }

            _processError(json, Chart.ErrorCode.UnexpectedValue);
            return null;
        }

        public static IMarginOption _parse(string text, JsonSerializerSettings settings)
        {
            if (text.Length == 0)
                return null;

            var parts = text.split(",", 4);

            double top = double.NaN;
            double bottom = double.NaN;
            double left = double.NaN;
            double right = double.NaN;
            JsonElement? _default = default;

            // Any other count returns null. A count of 0 leaves every side NaN, so the NaN checks
            // below also return null. Examples: "10,20" gives top and bottom 10 and left and right
            // 20. "1,2,3" gives top 1, left and right 2, and bottom 3. "1,2,3,4" gives top 1,
            // right 2, bottom 3 and left 4.
            switch (parts?.Count ?? 0)
            {
                case 0:
                    break;
                case 1:
                {
                    var w = Functions.parseFloat(parts.get(0));

                    top = bottom = left = right = w;
                    break;
                }
                case 2:
                {
                    top = bottom = Functions.parseFloat(parts.get(0));
                    right = left = Functions.parseFloat(parts.get(1));
                    break;
                }
                case 3:
                {
                    top = Functions.parseFloat(parts.get(0));
                    right = left = Functions.parseFloat(parts.get(1));
                    bottom = Functions.parseFloat(parts.get(2));
                    break;
                }
                case 4:
                {
                    top = Functions.parseFloat(parts.get(0));
                    right = Functions.parseFloat(parts.get(1));
                    bottom = Functions.parseFloat(parts.get(2));
                    left = Functions.parseFloat(parts.get(3));
                    break;
                }
                default:
                    return null;
            }

            // A side that parseFloat left as NaN rejects the whole string. For example, "10,abc"
            // makes left and right NaN and returns null instead of a partial margin.
            if (Functions.isNaN(top))
                return null;

            if (Functions.isNaN(bottom))
                return null;

            if (Functions.isNaN(left))
                return null;

            if (Functions.isNaN(right))
                return null;

            // Each side is set only after all four values have been checked, so a returned margin
            // never holds a NaN side.
            IMarginOption result = new _MarginOption(_default, settings.strictMode == true);
            result.top = top;
            result.bottom = bottom;
            result.left = left;
            result.right = right;
            return result;
        }
    }
}
