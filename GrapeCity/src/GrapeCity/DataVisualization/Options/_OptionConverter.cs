/*
 * Turns a JSON element into an option of the type named by _optionType. Construction is left to
 * OptionSerializer._createOption.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    /** @ignore */
    public class _OptionConverter : _BaseOptionConverter<IOption>
    {
        string _optionType;
        bool _emptyReturnNull;

        public _OptionConverter(bool strictMode, string optionType, bool emptyReturnNull = false) : base(strictMode)
        {
            _optionType = optionType;
            _emptyReturnNull = emptyReturnNull;
        }

        public override IOption fromJson(JsonElement json, JsonSerializerSettings settings)
        {
            // Null is tested first, so it gives null whatever _emptyReturnNull is.
            if (_JsonElementUtility._isNull(json))
                return null;
            else if (_emptyReturnNull && _JsonElementUtility._isEmpty(json))
                return null;
            else if (_JsonElementUtility._isObject(json))
                return OptionSerializer._createOption<IOption>(_optionType, json, settings);
            // An element that is neither null nor an object is reported, then still passed to
            // _createOption, so an option is built if the error handler returns.
            _processError(json, ErrorCode.UnexpectedValue);
            return OptionSerializer._createOption<IOption>(_optionType, json, settings);
        }
    }
}
