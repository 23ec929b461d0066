/*
 * Holds optional positive and negative error amounts, both nullable and null at construction, and
 * fills them from an optional JSON element. Neither setter validates, so null and any double are
 * accepted as given.
 */
using System;
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    public class _ErrorValueOption : _Option, IErrorValueOption
    {
        double? _negative;
        double? _positive;

        [JsonConverter(typeof(_NumberConverter), true)]
        /** @inheritdoc */
        public double? positive
        {
            get => _positive;
            set
            {
                // A stored null always lets the new value through. Otherwise it is stored only if
                // different: 2.5 to null passes because 2.5 != null, while 2.5 to 2.5 is skipped.
                if (_positive == null || _positive != value)
                {
                    _positive = value;
                }
            }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        /** @inheritdoc */
        public double? negative
        {
            get => _negative;
            set
            {
                if (_negative == null || _negative != value)
                {
                    _negative = value;
                }
            }
        }

        public _ErrorValueOption(JsonElement? option = null, Boolean strictMode = false) : base(null, strictMode)
        {
            // Both start null before deserialize runs.
            _positive = null;
            _negative = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option);
            }
        }

    }
}
