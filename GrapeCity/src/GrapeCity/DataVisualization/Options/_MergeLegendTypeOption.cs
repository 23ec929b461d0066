/*
 * Pairs a plot name with a legend type, and both start as null. Each setter first passes the
 * incoming value through validate and then compares it with the stored value. This means the field
 * always ends up holding whatever validate returns. Any supplied JSON element is deserialized
 * after the null defaults are set.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;

    public class _MergeLegendTypeOption : _Option, IMergeLegendTypeOption
    {
        private string _plotName;
        [JsonConverter(typeof(_StringConverter), true)]
        [Validator(typeof(_StringValidator), true, false, true)]
        public string plotName {
            get { return _plotName; }
            set {
                // Validation runs before the equality check, so the comparison and the store both
                // use the validated value, not the raw input.
                value=validate(value);
                if (_plotName != value){
                    _plotName = value;
                }
            }
        }
        private LegendType? _type;
        [JsonConverter(typeof(_EnumConverter), true, typeof (LegendType))]
        [Validator(typeof(_MergeLegendTypeValidator), true)]
        public LegendType? type {
            get { return _type; }
            set {
                value=validate(value);
                // Comparing two nullable enums treats null and null as equal, so clearing a type
                // that is already null does nothing.
                if (_type != value){
                    _type = value;
                }
            }
        }
        public _MergeLegendTypeOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _plotName=null;
            _type=null;
            if (option.HasValue) OptionSerializer.deserialize(this, option);
        }

    }
}
