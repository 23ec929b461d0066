using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <summary>
    /// Represents options of exponential trendline overlay that can be used in chart options.
    /// </summary>
    public class _ExponentialTrendlineOverlayOption : _TrendlineOverlayOption, IExponentialTrendlineOverlayOption
    {
        private double? _intercept;
        private ITrendlineForecastOption _forecast;

        /// <summary>
        /// Gets the value of type property.
        /// </summary>
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type
        { 
            get { return __type; }
            // The setter ignores every value, so deserializing or assigning type can never change
            // the fixed "ExponentialTrendline" set in the constructor.
            set { }
        }

        /// <summary>
        /// Gets or sets the forecast of the trendline.
        /// </summary>
        [JsonConverter(typeof(_OptionConverter), false, "_TrendlineForecastOption")]
        public ITrendlineForecastOption forecast
        {
            get { return _forecast; }
            set
            {
                if(_forecast != value)
                {
                    // Assigning null puts a fresh default forecast in its place, so the getter
                    // never returns null once constructed.
                    if(value == null)
                    {
                        value = new _TrendlineForecastOption();
                    }
                    _forecast = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the intercept of the exponential equation function.
        /// </summary>
        [JsonConverter(typeof(_NumberConverter), true)]
        [Validator(typeof(_InterceptValidator), true)]
        public double? intercept
        {
            get { return _intercept; }
            set
            {
                // The value is passed through validate before the comparison, so the stored
                // intercept is whatever validate returns, not necessarily the assigned value.
                value = validate(value);
                if(_intercept != value)
                {
                    _intercept = value;
                }
            }
        }

        /// <summary>
        /// Create a new instance of JSON serializable class for _ExponentialTrendlineOverlayOption option.
        /// </summary>
        public _ExponentialTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            __type = "ExponentialTrendline";
            _intercept = null;
            _forecast = new _TrendlineForecastOption();
            if(option != null)
            {        
                // Deserialization runs last so that JSON values override the defaults, and
                // properties missing from the JSON keep them.
                OptionSerializer.deserialize(this, option.Value);
            }
        }
    }

    /// <summary>
    /// Represents encodings for specifying data fields that can be used in charting visuals.
    /// </summary>
    public class _ValueEncodingOption : _Option, IValueEncodingOption
    {
        /// <summary>
        /// Create a new instance of JSON serializable class for _ValueEncodingOption option.
        /// </summary>
        public _ValueEncodingOption(JsonElement? option = null, bool strictMode = false) : base(option, strictMode) {}

        /// <summary>
        /// Gets the value of type property.
        /// </summary>
        public virtual string type
        { 
            // The base encoding reports no type; subclasses override this to identify themselves.
            get { return null;}
        }
    }
}
