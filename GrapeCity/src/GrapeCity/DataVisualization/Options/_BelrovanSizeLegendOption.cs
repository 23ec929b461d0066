/*
 * Holds the minimum and maximum sizes of a size legend, defaulting to 1 and 5, and fills them from
 * an optional JSON element. Both setters pass the incoming number through validate first, then
 * store it only if it differs from the current value. The constructor writes the defaults straight
 * into the fields, without validation, before deserialize runs.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _BelrovanSizeLegendOption : _Option, IBelrovanSizeLegendOption
    {
        double _minSize;
        double _maxSize;

        /// <summary>
        /// The 1 given to the converter matches the constructor default for _minSize, as 5 does for
        /// _maxSize below.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), false, 1)]
        [Validator(typeof(_NumberValidator), false, 0, null, true)]
        /** @inheritdoc */
        public double minSize
        {
            get => _minSize;
            set
            {
                // Because validate may return a value other than its input, the equality check and
                // the stored value both use its result.
                value = this.validate(value);

                if (_minSize == value)
                {
                    return;
                }

                _minSize = value;
            }
        }

        [JsonConverter(typeof(_NumberConverter), false, 5)]
        [Validator(typeof(_NumberValidator), false, 0, null, true)]
        /** @inheritdoc */
        public double maxSize
        {
            get => _maxSize;
            set
            {
                value = this.validate(value);

                if (_maxSize == value)
                {
                    return;
                }

                _maxSize = value;
            }
        }

        public _BelrovanSizeLegendOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            _minSize = 1;
            _maxSize = 5;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }

    }
}
