/*
 * Holds the settings of a simple moving average trendline overlay: a fixed type string and an
 * optional period. The constructor sets the defaults first and then, if a JSON element is given,
 * hands this instance to OptionSerializer.deserialize, so values in the JSON replace those
 * defaults.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    public class _SimpleMovingAverageTrendlineOverlayOption : _TrendlineOverlayOption, ISimpleMovingAverageTrendlineOverlayOption
    {
        private double? __period;

        [JsonConverter(typeof(_StringConverter), true)]
        public override string type { get => this.__type; set { } }

        [JsonConverter(typeof(_NumberConverter), true, null, true)]
        [Validator(typeof(_NumberValidator), true, null, null, false, true)]
        public double? period { get => this.__period; set => this.__period = this.validate(value); }

        public _SimpleMovingAverageTrendlineOverlayOption (JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {

            this.__type = "MovingAverageTrendline";
            this.__period = null;
            if (option != null)
            {
                OptionSerializer.deserialize<_SimpleMovingAverageTrendlineOverlayOption>(this, option.Value);
            }
        }
    }
}
