/*
 * Holds the lightness range of a lightness legend, defaulting to 0.25 and 0.75, and fills it from
 * an optional JSON element. Each setter runs the value through validate before comparing and
 * storing it. The constructor writes the defaults straight into the fields, bypassing validation,
 * before deserialize runs.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _LightnessLegendArgumentsOption : _Option, ILightnessLegendArgumentsOption
    {
        double _minLightness;
        double _maxLightness;

        /// <summary>
        /// The 0.25 given to the converter matches the constructor default for _minLightness, as
        /// 0.75 does for _maxLightness below.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, 0.25)]
        [Validator(typeof(_NumberValidator), false, 0, 1, true)]
        /** @inheritdoc */
        public double minLightness
        {
            get => _minLightness;
            set
            {
                // validate may return a value other than its input, so the comparison and the
                // assignment below both use its result, not the raw argument.
                value = this.validate(value);

                if (_minLightness == value)
                {
                    return;
                }

                _minLightness = value;
            }
        }

        [JsonConverter(typeof(_NumberConverter), false, 0.75)]
        [Validator(typeof(_NumberValidator), false, 0, 1, true)]
        /** @inheritdoc */
        public double maxLightness
        {
            get => _maxLightness;
            set
            {
                value = this.validate(value);

                if (_maxLightness == value)
                {
                    return;
                }

                _maxLightness = value;
            }
        }

        public _LightnessLegendArgumentsOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            _minLightness = 0.25;
            _maxLightness = 0.75;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }

    }
}
