/*
 * Reads an optional boolean from JSON. JSON null gives the default set in the constructor, and a
 * JSON boolean gives its own value. Any other value is reported as BooleanRequired, and the
 * default is returned after that.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _BooleanConverter : JsonConverter<bool?>
    {
        /// <summary>
        /// Stays null unless the constructor is given a value.
        /// </summary>
        private readonly bool? defaultValue;

        public _BooleanConverter(bool strictMode, bool? defaultValue = null) : base(strictMode)
        {
            this.defaultValue = defaultValue;
        }

        public override bool? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
                return defaultValue;
            else if (_JsonElementUtility._isBoolean(json))
                return _JsonElementUtility._getAsBoolean(json);

            _processError(json, ErrorCode.BooleanRequired);
            return defaultValue;
        }
    }
}
