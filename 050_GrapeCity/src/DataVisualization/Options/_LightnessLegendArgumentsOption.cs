/*
 * Keeps a minimum and a maximum lightness for a legend, defaulting to 0.25 and 0.75. Its setters
 * run each value through validate before storing it. The constructor writes the defaults and then
 * deserializes a JSON element if one is supplied.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization;
    using System.Text.Json;

    public class _LightnessLegendArgumentsOption : _Option, ILightnessLegendArgumentsOption, IOption
    {
        /// <summary>
        /// The converter's 0.25 matches the default the constructor assigns to _minLightness.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, 0.25)]
        [Validator(typeof(_NumberValidator), false, 0, 1, true)]
        public double minLightness
        {
            get
            {
                return _minLightness;
            }
            set
            {
                // validate runs first, so both the comparison and the stored field see the
                // validated value rather than the raw argument.
                value = this.validate(value);
                if (_minLightness != value)
                {
                    _minLightness = value;
                }
            }
        }
        private double _minLightness;

        [JsonConverter(typeof(_NumberConverter), false, 0.75)]
        [Validator(typeof(_NumberValidator), false, 0, 1, true)]
        public double maxLightness
        {
            get
            {
                return _maxLightness;
            }
            set
            {
                value = this.validate(value);
                if (_maxLightness != value)
                {
                    _maxLightness = value;
                }
            }
        }
        private double _maxLightness;

        public _LightnessLegendArgumentsOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // The defaults are assigned straight to the fields, so they bypass validate, and this
            // happens before any JSON is read.
            _minLightness = 0.25;
            _maxLightness = 0.75;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
    }

}
