/*
 * Describes a logarithmic trendline overlay that adds only a forecast sub-option to the shared
 * trendline options. The constructor sets __type to "LogarithmicTrendline" and creates a default
 * forecast before it deserializes any supplied JSON element. The type setter ignores writes, so
 * the name stays fixed.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using System.Text.Json;

    public class _LogarithmicTrendlineOverlayOption : _TrendlineOverlayOption, ILogarithmicTrendlineOverlayOption, ITrendlineOverlayOption, IOverlayOption, IOption
    {
        [JsonConverter(typeof(_StringConverter), true)]
        public override string type {
            get
            {
                return __type;
            }
            set { } //do nothing
        }
        private ITrendlineForecastOption _forecast;
        [JsonConverter(typeof(_OptionConverter), false, "_TrendlineForecastOption")]
        public ITrendlineForecastOption forecast {
            get { return _forecast; }
            set {
                // Assigning null gives a fresh default forecast instead, so callers can read
                // forecast without checking for null.
                if(value == null)
                    value = new _TrendlineForecastOption(null, false);
                if ((_forecast != value)){
                    _forecast = value;
                }
            }
        }
        //Constructor
        public _LogarithmicTrendlineOverlayOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            __type="LogarithmicTrendline";
            _forecast=new _TrendlineForecastOption(null, false);
            if (option.HasValue) OptionSerializer.deserialize(this, option);
        }

    }
}
