/*
 * Configures an exponential moving average trendline overlay, adding an optional period to the
 * base trendline options. The constructor fixes the type name to ExponentialMovingAverageTrendline
 * and clears the period before any JSON is deserialized into the instance.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <seealso cref="GrapeCity.DataVisualization.Options.IExponentialMovingAverageTrendlineOverlayOption" />
    public class _ExponentialMovingAverageTrendlineOverlayOption : _TrendlineOverlayOption, IExponentialMovingAverageTrendlineOverlayOption
    {
        private int? _period;

        [JsonConverter(typeof(_StringConverter), true)]
        public override string type
        {
            get => __type;
            // The setter discards its argument, so the type name set in the constructor cannot be
            // changed through this property.
            set { }
        }

        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        [Validator(typeof(_NumberValidator), true, null, null, false, true)]
        public int? period
        {
            get => _period;
            set
            {
                // The value is checked by validate before comparison, and only its result is
                // stored.
                value = validate(value);
                if (_period != value)
                {
                    _period = value;
                }
            }
        }

        public _ExponentialMovingAverageTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            __type = "ExponentialMovingAverageTrendline";
            _period = null;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_ExponentialMovingAverageTrendlineOverlayOption>(this, option, null);
            }
        }
    }
}
