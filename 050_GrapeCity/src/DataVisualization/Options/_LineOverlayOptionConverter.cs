/*
 * Reads overlay options whose type is Line. canConvert claims only JSON that passes the base
 * overlay check and has a string type property equal to "Line". fromJson then deserializes an
 * object onto a new _LineOverlayOption, returns null for null, and reports any other kind as
 * UnexpectedValue.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _LineOverlayOptionConverter : _OverlayOptionConverter
    {
        public _LineOverlayOptionConverter(bool strictMode) : base(strictMode)
        {
        }

        public override bool canConvert(Type typeToConvert, JsonElement json, JsonSerializerSettings settings)
        {
            if (!base.canConvert(typeToConvert, json, settings))
            {
                return false;
            }

            // A missing type, a non-string type or a different spelling such as "line" makes this
            // converter decline.
            if (!_JsonElementUtility._hasProperty(json, "type"))
            {
                return false;
            }

            var type = _JsonElementUtility._getProperty(json, "type");

            return _JsonElementUtility._isString(type) && _JsonElementUtility._getAsString(type) == "Line";
        }

        public override IOverlayOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // The switch value itself is not used; each case tests json through its when guard.
            switch (json.ValueKind)
            {
                case var _ when _JsonElementUtility._isObject(json):
                    return OptionSerializer.deserialize(new _LineOverlayOption(), json, settings);
                case var _ when _JsonElementUtility._isNull(json):
                    return null;
            }

            _processError(json, ErrorCode.UnexpectedValue);

            return null;
        }
    }
}
