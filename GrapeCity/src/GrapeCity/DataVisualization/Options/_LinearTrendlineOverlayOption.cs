/*
 * Describes a linear trendline overlay by adding an optional intercept and a forecast sub-option
 * to the shared trendline options. The constructor sets __type to "LinearTrendline", leaves the
 * intercept null and creates a default forecast. It then passes any supplied JSON element to
 * OptionSerializer.deserialize. Since the type setter ignores writes, the name set in the
 * constructor stays fixed.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;

    public class _LinearTrendlineOverlayOption : _TrendlineOverlayOption, ILinearTrendlineOverlayOption, ITrendlineOverlayOption, IOverlayOption, IOption
    {
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type {
            get
            {
                return __type;
            }
            set { } //do nothing
        }
        private double? _intercept;
        [JsonConverter(typeof(_NumberConverter), true)]
        public double? intercept {
            get { return _intercept; }
            set {
                // The three tests treat null and a number as different values. For example, an old
                // null and a new 0 both give 0 from GetValueOrDefault, but the second test is
                // true, so 0 is stored. An old 2 and a new 2 leave the field untouched.
                if ((_intercept.GetValueOrDefault() != value.GetValueOrDefault()) || (_intercept == null && value != null) || (_intercept != null && value == null)){
                    _intercept = value;
                }
            }
        }
        private ITrendlineForecastOption _forecast;
        [JsonConverter(typeof(_OptionConverter), false, "_TrendlineForecastOption")]
        public ITrendlineForecastOption forecast {
            get { return _forecast; }
            set {
                // A null is replaced by a new default forecast, so the forecast is never null
                // after assignment.
                if(value == null)
                    value = new _TrendlineForecastOption(null, false);
                if ((_forecast != value)){
                    _forecast = value;
                }
            }
        }
        //Constructor
        public _LinearTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            __type="LinearTrendline";
            // Null here means no intercept is set.
            _intercept=null;
            _forecast=new _TrendlineForecastOption(null, false);
            if (option.HasValue) OptionSerializer.deserialize(this, option);
        }

    }
}
