/*
 * Reads an optional boolean from JSON and falls back to a default that is fixed when the converter
 * is constructed.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    /** @public */
#nullable enable
    public class _BooleanConverter : JsonConverter<bool?>
    {
        private bool? _default;

        public _BooleanConverter(bool strictMode, bool? defaultValue = default) : base(strictMode) {
            _default = defaultValue;
        }

        /**
         * <code> | null | boolean</code>
         */
        public override bool? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                // JSON null is not an error. It returns the stored default, which stays null
                // unless one was passed in.
                return _default;
            }

            if (_JsonElementUtility._isBoolean(json))
            {
                return _JsonElementUtility._getAsBoolean(json);
            }

            // Numbers, strings and other kinds are reported as BooleanRequired, and the default is
            // returned if _processError comes back.
            _processError(json, ErrorCode.BooleanRequired);

            return _default;
        }
    }
#nullable restore
}
