/*
 * Holds the hover animation settings on top of the shared animation options. It adds a scale value
 * that defaults to a 1.05 percentage, and a start delay held at zero. JSON input, when given, is
 * read over these defaults.
 */
using GrapeCity.DataVisualization.Chart.Style;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

#pragma warning disable CA1819, CA1716, CA1724, CS1591

namespace GrapeCity.DataVisualization.Options
{
    public class _HoverAnimationOption : _AnimationOption, 
        IHoverAnimationOption
    {
        static readonly double scale2d = 1.05;

        private IValueOption __scale;

        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, null, true, false)]
        [Validator(typeof(_AnimationScaleValidator), false)]
        public IValueOption scale
        {
            get => this.__scale;
            set
            {
                // The validated value is what gets compared and stored, and a null result is
                // replaced below by a fresh 1.05 percentage value.
                value = this.validate(value);
                if (this.__scale == null || this.__scale != value)
                {
                    this.__scale = value ?? new _ValueOption(null)
                    {
                        type = ValueOptionType.Percentage,
                        value = scale2d,
                    };
                }
            }
        }
        public override double startDelay
        { 
            get => __startDelay;
            // The assigned value is discarded, so any write, including one made during
            // deserialization, leaves the delay at 0.
            set => __startDelay = 0;
        }

        public _HoverAnimationOption(JsonElement? option = null, bool strictMode = false) :
            base(null, strictMode)
        {
            // The default is set before deserializing so that a scale present in the JSON
            // overwrites it.
            this.__scale = new _ValueOption(null)
            {
                type = ValueOptionType.Percentage,
                value = scale2d,
            };
            if (option != null)
            {
                OptionSerializer.deserialize<_HoverAnimationOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
