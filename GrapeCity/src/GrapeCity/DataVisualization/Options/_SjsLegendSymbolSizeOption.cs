/*
 * Holds the width and height of a legend symbol as optional numbers. Each setter runs the value
 * through validate(), which the attributes tie to a number validator, before storing it. The
 * constructor can fill both fields from a JSON element through OptionSerializer.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _SjsLegendSymbolSizeOption : _Option, ISjsLegendSymbolSizeOption
    {
        private double? _width;
        private double? _height;

        [Validator(typeof(_NumberValidator), true, 0)]
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? width
        {
            get
            {
                return _width;
            }
            set
            {
                value = validate(value);
                // The validated value is stored only when it differs from the current one; nothing
                // else happens on a change.
                if (_width != value)
                {
                    _width = value;
                }
            }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_NumberValidator), true, 0)]
        public double? height
        {
            get
            {
                return _height;
            }
            set
            {
                value = validate(value);
                if (_height != value)
                {
                    _height = value;
                }
            }
        }

        public _SjsLegendSymbolSizeOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _width = null;
            _height = null;
            // With no JSON given, both sizes stay null.
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
