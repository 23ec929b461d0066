/*
 * Turns one JSON value into an overlay label option. A JSON null gives null. An object is
 * deserialized into a new reference line label option. A string becomes such an option whose text
 * is that string. Any other value goes to _processError as an unexpected value, and null is
 * returned.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>Converts JSON to overlay label options.</summary>
    public class _OverlayLabelOptionConverter : _BaseOptionConverter<IOverlayLabelOption>
    {
        /// <summary>Creates and initializes the converter.</summary>
        /// <param name="strictMode">Specifies whether error reporting is in strict mode.</param>
        public _OverlayLabelOptionConverter(bool strictMode) : base(strictMode) { }

        /// <inheritdoc />
        public override IOverlayLabelOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            if (_JsonElementUtility._isNull(json))
            {
                return null;
            }
            if (_JsonElementUtility._isObject(json))
            {
                // OptionSerializer.deserialize stores the element on the option with _setOption,
                // then fills its members from the JSON.
                return OptionSerializer.deserialize(new _ReferenceLineLabelOption(null, false), json, settings);
            }
            if (_JsonElementUtility._isString(json))
            {
                string jsonString = _JsonElementUtility._getAsString(json);
                // Strict mode is passed as true only when settings.strictMode equals true.
                return new _ReferenceLineLabelOption(null, settings.strictMode == true)
                {
                    text = jsonString
                };
            }
            // Other JSON kinds, such as numbers or arrays, fall through to here.
            _processError(json, ErrorCode.UnexpectedValue);
            return null;
        }
    }
}
