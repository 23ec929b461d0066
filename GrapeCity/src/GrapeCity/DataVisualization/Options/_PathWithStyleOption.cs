/*
 * Pairs a content string with an optional style. The content defaults to the "Dotted-5%" entry of
 * the default Excel pattern list, joined with spaces and prefixed with "path:", and the style
 * defaults to null. Both setters pass the incoming value through validate, which uses the
 * Validator attribute on the property, and store the result only when it differs. _PatternOption
 * uses _buildEmptyPathWithStyleOption to get its default single pattern entry.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Options
{
    public class _PathWithStyleOption : _Option, IPathWithStyleOption, IOption
    {
        private IStyleOption _style;
        private string _content;
        /// <summary>
        /// Returns a new instance with the constructor defaults, with no JSON applied.
        /// </summary>
        public static _PathWithStyleOption _buildEmptyPathWithStyleOption()
        {
            return new _PathWithStyleOption();
        }

        public _PathWithStyleOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _content = "path:" + _ExcelNamedPatternList.defaultExcelPattern.pattern.get("Dotted-5%").join(" ");
            _style = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }

        [JsonConverter(typeof(_OptionConverter), false, "_StyleOption")]
        [Validator(typeof(_PathWithStyleOptionStyleValidator), true)]
        public IStyleOption style
        {
            get
            {
                return _style;
            }
            set
            {
                // The validated result, not the raw argument, is compared and stored, so the
                // validator can replace or reject the value.
                value = validate<IStyleOption>(value);
                if (_style != value)
                {
                    _style = value;
                }
            }
        }

        [Validator(typeof(_PathWithStyleOptionContentValidator), false)]
        [JsonConverter(typeof(_StringConverter), false)]
        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                value = validate<string>(value);
                if (_content != value)
                {
                    _content = value;
                }
            }
        }

        public override void _setOption(JsonElement? option)
        {
            // The check applies to the option this instance already holds, not to the incoming
            // argument. When one is held and it is not a JSON object, an OptionError with
            // UnexpectedValue is thrown before base._setOption runs.
            JsonElement? current = this.option();
            if (current != null)
            {
                current = this.option();
                if (!_JsonElementUtility._isObject(current.Value))
                {
                    throw new OptionError(ErrorCode.UnexpectedValue, this.option());
                }
            }

            base._setOption(option);
        }
    }
}
