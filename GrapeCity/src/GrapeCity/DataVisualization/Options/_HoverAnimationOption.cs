/*
 * Holds the hover animation's scale setting on top of the shared animation options. The base
 * constructor gets no JSON, so this class sets its defaults first and then reads the optional JSON
 * element into itself. A missing or null scale becomes a 1.05 percentage value.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <include file='Doc/HoverAnimationOption.xml' path='doc/class[@name="HoverAnimationOption"]/*' />
    public class _HoverAnimationOption : _AnimationOption, IHoverAnimationOption
    {
        private IValueOption _scale;

        /// <include file='Doc/HoverAnimationOption.xml' path='doc/member[@name="scale"]/*' />
        [Validator(typeof(_AnimationScaleValidator), false)]
        [JsonConverter(typeof(_ValueOptionWithPixelPercentageConverter), false, 0, null, true, false)]
        public IValueOption scale
        {
            get => _scale;
            set
            {
                value = validate(value);
                // Compares references, so assigning the same instance again keeps the current
                // value untouched.
                if (_scale != null && _scale == value)
                {
                    return;
                }
                // A null result falls back to a fresh 1.05 percentage value, so scale never reads
                // back as null after a set.
                _scale = value ?? new _ValueOption() { type = ValueOptionType.Percentage, value = 1.05 };
            }
        }

        /// <include file='Doc/HoverAnimationOption.xml' path='doc/member[@name="startDelay"]/*' />
        public override double startDelay { get => __startDelay; set => __startDelay = 0; }

        /// <include file='Doc/HoverAnimationOption.xml' path='doc/member[@name="хонструтор"]/*' />
        public _HoverAnimationOption(JsonElement? option = null, bool strictMode = false): base(null, strictMode)
        {
            // Set before deserializing, so a scale given in the JSON replaces this default.
            _scale = new _ValueOption() { type = ValueOptionType.Percentage, value = 1.05 };
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
