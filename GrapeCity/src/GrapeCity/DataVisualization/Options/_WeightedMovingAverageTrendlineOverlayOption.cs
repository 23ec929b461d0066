using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
	/// Represent the weighted moving average Trendline overlay.
	/// </summary>
    public class _WeightedMovingAverageTrendlineOverlayOption : _TrendlineOverlayOption, IWeightedMovingAverageTrendlineOverlayOption
    {
        /// <summary>
        /// Initializes a new instance of the <c>_WeightedMovingAverageTrendlineOverlayOption</c> class.
        /// </summary>
        /// <param name="option">An instance of JsonElement containing WeightedMovingAvergeTendline overlay option configuration.</param>
        /// <param name="strictMode">Enables shape option validation.</param>
        public _WeightedMovingAverageTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // The overlay type is fixed here and cannot be replaced through the type property,
            // because its setter discards input.
            __type = "WeightedMovingAverageTrendline";
            // Period starts as null, meaning no collection interval is set.
            _period = null;

            // Deserialization runs after the defaults, so a "type" in the JSON goes through the
            // empty setter and leaves the fixed type in place.
            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }

        private double? _period;

        /// <summary>
        /// Indicates the collection interval.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, null, null, false, true)]
        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        public double? period
        {
            get
            {


                return _period;
            }
            set
            {


                // The period is validated before the change check; the validator attribute gives
                // no lower or upper bound.
                value = validate(value);
                if (_period != value)
                    this._period = value;
            }
        }


        /// <summary>
        /// Gets the overlay type. Assigned values are ignored.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type
        {
            get
            {
                return __type;
            }
            // The setter is empty so serializers and callers can assign type without error while
            // the overlay keeps its fixed identity.
            set
            {
            }
        }
    }

}
