using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
	/// Represents Forecast for a trendline.
	/// </summary>
    public class _TrendlineForecastOption : _Option, ITrendlineForecastOption
    {
        /// <summary>
        /// Initializes a new instance of the <c>_TrendlineForecastOption</c> class.
        /// </summary>
        /// <param name="option">An instance of JsonElement containing Forecast for a trendline configuration.</param>
        /// <param name="strictMode">Enables shape option validation.</param>
        public _TrendlineForecastOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Both periods start at zero so a forecast with no JSON projects nothing in either
            // direction.
            _backwardPeriod = 0;
            _forwardPeriod = 0;

            // Defaults are set before deserializing, so any property absent from the JSON keeps
            // its default rather than being left unset.
            if (option != null)
                OptionSerializer.deserialize(this, option, null);
        }

        private double _forwardPeriod;

        /// <summary>
        /// Indicates the number of intervals of the future to forecast.
        /// </summary>
        [Validator(typeof(_NumberValidator), true, 0)]
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double forwardPeriod
        {
            get
            {



                return _forwardPeriod;
            }
            set
            {



                // The setter runs validate twice on the same value; the second result is what gets
                // stored.
                value = validate(value);
                this._forwardPeriod = validate(value);
            }
        }

        private double _backwardPeriod;

        /// <summary>
        /// Indicates the number of intervals of the 
        /// past to forecast.
        /// </summary>

        [Validator(typeof(_NumberValidator), true, 0)]
        [JsonConverter(typeof(_NumberConverter), true, 0)]
        public double backwardPeriod
        {
            get
            {



                return _backwardPeriod;
            }
            set
            {



                value = validate(value);
                this._backwardPeriod = validate(value);
            }
        }
    }

}
