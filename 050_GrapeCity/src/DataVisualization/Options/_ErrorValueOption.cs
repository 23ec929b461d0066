/*
 * Carries optional positive and negative error amounts as nullable numbers. Both start as null,
 * and OptionSerializer.deserialize fills them from a JSON element when the constructor receives
 * one.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization;
    using System.Text.Json;

    public class _ErrorValueOption : _Option, IErrorValueOption, IOption
    {
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? positive
        {
            get
            {
                return _positive;
            }
            set
            {
                // The lifted != treats two nulls as equal and a null against a number as unequal,
                // so assigning null clears a stored amount.
                if (value != _positive)
                {
                    _positive = value;
                }
            }
        }
        private double? _positive;

        [JsonConverter(typeof(_NumberConverter), true)]
        public double? negative
        {
            get
            {
                return _negative;
            }
            set
            {
                if (value != _negative)
                {
                    _negative = value;
                }
            }
        }
        private double? _negative;

        /// <summary>
        /// Both amounts are reset to null first, so an object built without an option reports no
        /// error values at all.
        /// </summary>
        public _ErrorValueOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _positive = null;
            _negative = null;
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
    }

}
