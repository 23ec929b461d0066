/*
 * Recognizes and reads overlay option JSON whose "type" property is the string
 * "LogarithmicTrendline". canConvert decides whether this converter applies, and fromJson then
 * fills a fresh _LogarithmicTrendlineOverlayOption from a JSON object.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    public class _LogarithmicTrendlineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _LogarithmicTrendlineOverlayOptionConverter(bool strictMode) : base(strictMode) { }

        public override bool canConvert(System.Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            JsonElement type;

            // The base checks must pass first. After that, a missing "type", a non-string "type"
            // or any other type name rejects the JSON.
            if (!base.canConvert(typeToConvert, json, settings))
                return false;

            if (json._hasProperty("type") && (type = json._getProperty("type"))._isString() && type._getAsString() == "LogarithmicTrendline")
                return true;

            return false;
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return null;

            if (json._isObject())
                return OptionSerializer.deserialize<_LogarithmicTrendlineOverlayOption>(new _LogarithmicTrendlineOverlayOption(default, false), new System.Nullable<JsonElement>(json), settings);

            // Non-null values that are not objects, such as numbers or arrays, are reported as
            // UnexpectedValue. If _processError returns, the result is null.
            _processError(json, Chart.ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
