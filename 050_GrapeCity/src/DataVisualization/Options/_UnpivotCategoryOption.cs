/*
 * Holds a list of strings in from and a single string in fieldAs, each set through validate, with
 * string-array and string validators and converters named in the attributes. The constructor
 * clears both fields and, when JSON is supplied, deserializes it into this instance.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;
    using System.Text.Json;

    public class _UnpivotCategoryOption : _Option, IUnpivotCategoryOption
    {
        List<string> _from;
        string _fieldAs;

        [Validator(typeof(_StringArrayValidator), true)]
        [JsonConverter(typeof(_StringArrayConverter), true)]
        public List<string> from
        {
            get => _from;
            set => _from = validate(value);
        }

        [Validator(typeof(_StringValidator), true, false, true)]
        [JsonConverter(typeof(_StringConverter), true)]
        public string fieldAs
        {
            get => _fieldAs;
            set => _fieldAs = validate(value);
        }

        public _UnpivotCategoryOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _from = null;
            _fieldAs = null;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_UnpivotCategoryOption>(this, option, null);
            }
        }

        /// <summary>
        /// Before the base class applies the new option, the value from this.option() is checked.
        /// If it exists but is not a JSON object, an OptionError with UnexpectedValue is thrown and
        /// the base call never runs.
        /// </summary>
        public override void _setOption(JsonElement? option)
        {
            var option2 = this.option();
            if (option2.HasValue && !_JsonElementUtility._isObject(option2.Value))
            {
                throw new OptionError(ErrorCode.UnexpectedValue, this.option());
            }
            base._setOption(option);
        }
    }
}
