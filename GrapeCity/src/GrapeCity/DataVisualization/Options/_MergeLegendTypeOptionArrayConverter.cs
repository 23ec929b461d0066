/*
 * Reads a list of legend-merge entries, each written as text of the form "plotName.LegendType" or
 * given as an object. The input may be an array of objects and strings, or one comma-separated
 * string. Every element goes through _fromElement or _fromText, and entries that come back null
 * are dropped, so the list keeps only the entries that were read. Null input gives null, while any
 * other non-array, non-string value gives an empty list with no error reported.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using TypeScript;
    using GrapeCity.DataVisualization.Chart;

    public class _MergeLegendTypeOptionArrayConverter : JsonConverter<System.Collections.Generic.List<IMergeLegendTypeOption>>
    {
        public _MergeLegendTypeOptionArrayConverter(bool strictMode) : base(strictMode) { }

        public override System.Collections.Generic.List<IMergeLegendTypeOption> fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            IMergeLegendTypeOption result = null;
            System.Collections.Generic.List<IMergeLegendTypeOption> arr = null;

            if (_JsonElementUtility._isNull(json))
                return null;

            arr = new System.Collections.Generic.List<IMergeLegendTypeOption>();

            if (json._isArray())
            {
                foreach (var item in json._getAsArray())
                {
                    result = this._fromElement(item, settings);

                    if (result != null)
                        arr.push(result);
                }

                return arr;
            }

            if (json._isString())
            {
                // Each comma-separated piece is parsed on its own, but errors are reported against
                // the whole string element. For example, "p1.A,p2.B" yields two entries when A and
                // B both name LegendType values.
                foreach (var item in json._getAsString().split(","))
                {
                    result = this._fromText(item, settings, json);

                    if (result != null)
                        arr.push(result);
                }

                return arr;
            }

            return arr;
        }

        private IMergeLegendTypeOption _fromElement(JsonElement item, JsonSerializerSettings settings)
        {
            if (item._isObject())
                return OptionSerializer.deserialize<_MergeLegendTypeOption>(new _MergeLegendTypeOption(default, false), new System.Nullable<JsonElement>(item), settings);

            if (item._isString())
                return this._fromText(item._getAsString(), settings, item);

            // Any other item kind, such as a number or a nested array, is reported as
            // StringRequired and skipped.
            _processError(item, Chart.ErrorCode.StringRequired);
            return null;
        }

        private IMergeLegendTypeOption _fromText(string text, JsonSerializerSettings settings, JsonElement json)
        {
            // Both pieces are trimmed, so " p1 . A " is read as plot "p1" and type "A".
            var parts = text.split(".").map(p => p.trim());

            // Anything other than exactly one dot, such as "p1" or "a.b.c", throws
            // WrongLegendMerge. Because this throws instead of calling _processError, it aborts
            // reading the whole list.
            if (parts.Count != 2 || parts.get(0) == null || parts.get(1) == null)
                throw new OptionError(Chart.ErrorCode.WrongLegendMerge, parts);

            // The second part must name a LegendType value. An unknown name is reported as
            // UnexpectedValue and that entry is dropped.
            var legendType = _AnyTypeExtension._toEnumValueOrNull(parts.get(1), typeof(LegendType));

            if (!legendType.HasValue)
            {
                _processError(json, Chart.ErrorCode.UnexpectedValue);
                return null;
            }

            JsonElement? _default = default;

            // plotName holds the first part as trimmed, and type holds the matched LegendType.
            return new _MergeLegendTypeOption(_default, settings.strictMode == true)
            { plotName = parts.get(0), type = _NativeExtension._enumValueToEnum<LegendType>(legendType.Value, typeof(LegendType)) };
        }

    }
}
