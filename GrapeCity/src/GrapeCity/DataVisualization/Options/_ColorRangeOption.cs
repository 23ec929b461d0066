/*
 * Holds one color range option, an optional upper bound `To` plus a color, and fills both from
 * JSON when one is supplied.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _ColorRangeOption : _Option, IColorRangeOption
    {
        private double? _to;
        private IColorOption _color;

        /// <summary>
        /// The base gets null instead of `option`, so the fields are reset to null first and only
        /// then filled from the JSON by the serializer.
        /// </summary>
        public _ColorRangeOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _to = null;
            _color = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }

        [JsonConverter(typeof(_NumberConverter), false)]
        public double? To
        {
            get
            {
                return _to;
            }
            set
            {
                if (_to != value)
                {
                    _to = value;
                }
            }
        }

        [JsonConverter(typeof(_ColorOptionConverter), false)]
        [Validator(typeof(_PiecewiseColorValidator), false)]
        public IColorOption color
        {
            get
            {
                return _color;
            }
            set
            {
                // The result of `validate`, not the raw argument, is compared and stored, so a
                // validated replacement can differ from the assigned value.
                value = validate(value);
                if (_color != value)
                {
                    _color = value;
                }
            }
        }
    }
}
