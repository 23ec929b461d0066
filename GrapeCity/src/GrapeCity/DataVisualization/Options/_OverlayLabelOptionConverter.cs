/*
 * Reads an overlay label option from JSON. Null gives the default, an object is deserialized into
 * a reference-line label option, and a string becomes that label's text. Any other value is
 * reported as an unexpected value.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options;

public class _OverlayLabelOptionConverter : _BaseOptionConverter<IOverlayLabelOption>
{
    public _OverlayLabelOptionConverter(bool strictMode) : base(strictMode)
    {
    }

    public override IOverlayLabelOption fromJson(JsonElement json, JsonSerializerSettings settings)
    {
        if (_JsonElementUtility._isNull(json))
        {
            return default(IOverlayLabelOption);
        }

        if (_JsonElementUtility._isObject(json))
        {
            return OptionSerializer.deserialize<_ReferenceLineLabelOption>(new _ReferenceLineLabelOption(null, false), json, settings);
        }

        if (_JsonElementUtility._isString(json))
        {
            string text = _JsonElementUtility._getAsString(json);
            // Strict mode here comes from the settings and is on only when strictMode is true.
            return new _ReferenceLineLabelOption(null, settings.strictMode == true) { text = text };
        }

        // Numbers, booleans and arrays reach this point.
        _processError(json, ErrorCode.UnexpectedValue);
        return default(IOverlayLabelOption);
    }
}
