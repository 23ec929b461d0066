/*
 * Recognizes overlay JSON whose type is the string BarLine and builds a _BarLineOverlayOption from
 * it; canConvert lets this converter claim a JSON value before fromJson is called on it.
 */
namespace GrapeCity.DataVisualization.Options
{
    public class _BarLineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _BarLineOverlayOptionConverter(bool strictMode)
            : base(strictMode)
        {
        }

        public override bool canConvert(System.Type typeToConvert, System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (!base.canConvert(typeToConvert, json, settings))
            {
                return false;
            }

            // A JSON value without type, or with a non-string type, is rejected; for example
            // {"type":"BarLine"} passes, while {"type":"Bar"} or {"type":1} returns false.
            if (!GrapeCity.DataVisualization.Chart._JsonElementUtility._hasProperty(json, "type"))
            {
                return false;
            }

            System.Text.Json.JsonElement type = GrapeCity.DataVisualization.Chart._JsonElementUtility._getProperty(json, "type");
            if (!GrapeCity.DataVisualization.Chart._JsonElementUtility._isString(type))
            {
                return false;
            }

            return GrapeCity.DataVisualization.Chart._JsonElementUtility._getAsString(type) == "BarLine";
        }

        public override GrapeCity.DataVisualization.Options.IOverlayOption fromJson(System.Text.Json.JsonElement json, GrapeCity.DataVisualization.Chart.JsonSerializerSettings settings)
        {
            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isNull(json))
            {
                return null;
            }

            if (GrapeCity.DataVisualization.Chart._JsonElementUtility._isObject(json))
            {
                // The settings go only to the deserializer; the new instance keeps the default
                // non-strict mode of its parameterless constructor.
                return OptionSerializer.deserialize<_BarLineOverlayOption>(new _BarLineOverlayOption(), json, settings);
            }

            // Values that are neither null nor objects, such as arrays or numbers, are reported as
            // UnexpectedValue before null is returned.
            _processError(json, GrapeCity.DataVisualization.Chart.ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
