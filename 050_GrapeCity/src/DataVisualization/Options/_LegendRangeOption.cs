/*
 * Holds legend range options, an optional title and an optional numeric to value, behind
 * properties that skip assignments equal to the current value. A JSON element passed to the
 * constructor is deserialized into these properties.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _LegendRangeOption : _Option, ILegendRangeOption
    {
        private string _title;
        private double? _to;

        public _LegendRangeOption(
            JsonElement? option = null, 
            bool strictMode = false) : base(null, strictMode)
        {
            _title = null;
            _to = null;
            if (option.HasValue)
                OptionSerializer.deserialize(this, option, null);
        }

        [JsonConverter(typeof(_StringConverter), true)]
        public string title
        {
            get
            {
                return this._title;
            }
            set
            {
                if (this._title == value)
                    return;
                this._title = value;
            }
        }

        [JsonConverter(typeof(_NumberConverter), true)]
        public double? to
        {
            get
            {
                return this._to;
            }
            set
            {
                double? nullable = this._to;
                double? nullable2 = value;
                // This returns early only when both nullables agree in HasValue and in value. For
                // example, null then null, or 5 then 5, leaves the field as it is. Assigning null
                // over 0 is stored, because GetValueOrDefault gives 0 for both but HasValue
                // differs.
                if (!((nullable.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable.HasValue != nullable2.HasValue ? 1 : 0) : 1) != 0))
                    return;
                this._to = value;
            }
        }
    }
}
