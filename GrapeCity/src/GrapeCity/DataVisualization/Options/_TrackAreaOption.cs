/*
 * Holds settings for an area tracker: a fill color and an opacity. The constructor writes the
 * backing fields directly, using a color built from "#666666" and an opacity of 0.7. It then
 * deserializes any supplied JSON onto the same instance. The type property always reports
 * TrackerType.Area and ignores writes.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _TrackAreaOption : _Option, ITrackAreaOption
    {
        public _TrackAreaOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Backing fields are set directly, skipping the setters' comparison and validation for
            // these defaults.
            _fill = _CssColorOption._buildColorOption("#666666");
            _opacity = 0.7;
    
            if (option != null)
            {
                OptionSerializer.deserialize<_TrackAreaOption>(this, option);
            }
        }

        /// <summary>
        /// tracker type
        /// </summary>
        public TrackerType type { get { return TrackerType.Area; } set { } }
    
        private double _opacity;
        /// <summary>
        /// opacity of color
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true, 0.7)]
        [Validator(typeof(_NumberValidator), true, 0, 1, true)]
        public double opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                // The validated value is compared with the current opacity, so an unchanged value
                // returns early.
                value = this.validate(value);
                if (_opacity == value)
                {
                    return;
                }
                _opacity = this.validate(value);
            }
        }
    
        private IColorOption _fill;
        /// <summary>
        /// color style
        /// </summary>
        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption fill
        {
            get
            {
                return _fill;
            }
            set
            {
                // The reference check is skipped while _fill is null, so a null or new value
                // always reaches the assignment below.
                if (_fill != null && _fill == value)
                {
                    return;
                }
                if (value is null)
                {
                    // Null restores the same default color the constructor builds, rather than
                    // leaving fill empty.
                    _fill = _CssColorOption._buildColorOption("#666666");
                }
                else
                {
                    _fill = value;
                }
            }
        }
    }
}
