/*
 * Holds an optional width and height for a legend symbol. Both setters pass the value through
 * validate, and attributes pair each property with a number converter and a number validator that
 * is given 0 as an argument. The constructor clears both sizes, and only when JSON is supplied
 * does it hand this instance to OptionSerializer to be filled.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;

    public class _SjsLegendSymbolSizeOption: _Option, ISjsLegendSymbolSizeOption
    {
        double? _width;
        double? _height;

        [Validator(typeof(_NumberValidator), true, 0)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? width
        {
            get => _width;
            set => _width = validate(value);
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double? height {
            get
            {
                return _height;
            }

            set
            {
                _height = validate(value);
            }
        }

        public _SjsLegendSymbolSizeOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _width = null;
            _height = null;

            if (option.HasValue)
            {
                OptionSerializer.deserialize<_SjsLegendSymbolSizeOption>(this, option, null);
            }
        }
    }
}
