/*
 * Reads an optional number from JSON. It returns the configured default for null, non-number or
 * NaN input. The constructor fixes that default, whether a whole number is required, and which
 * error code is reported for unusable input.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _NumberConverter: JsonConverter<double?>
    {
        double? _defaultValue;
        ErrorCode _errorCode;
        bool _isInteger;

        public _NumberConverter(
            bool strictMode,
            double? defaultValue = default,
            bool isInteger = false,
            ErrorCode errorCode = ErrorCode.LegalNumberValueRequired) : base(strictMode)
        {
            _defaultValue = defaultValue;
            _errorCode = errorCode;
            _isInteger = isInteger;
        }

        public override double? fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            double value = default;
            if (_JsonElementUtility._isNumber(json))
            {
                value = _JsonElementUtility._getAsDouble(json);
                // With _isInteger set, a value such as 2.5 is reported as IntegerValueRequired. If
                // the handler returns, 2.5 is still returned, neither rounded nor replaced by the
                // default.
                if (_isInteger && !_Utility._isInteger(value))
                {
                    _processError(json, ErrorCode.IntegerValueRequired);
                }
                // NaN is reported with the configured code and replaced by the default.
                if(Functions.isNaN(value))
                {
                    _processError(json, _errorCode);
                    return _defaultValue;
                }
                else
                { 
                    return value;
                }
            }
            else if (_JsonElementUtility._isNull(json))
            {
                // JSON null is not an error. It just gives the default, which is null unless one
                // was passed.
                return _defaultValue;
            }
            // Strings, booleans, objects and arrays end up here. For example, "12" is not parsed
            // but reported, and the default is returned.
            _processError(json, _errorCode);
            return _defaultValue;
        }
    }
}
