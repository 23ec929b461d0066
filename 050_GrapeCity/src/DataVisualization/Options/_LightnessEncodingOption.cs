/*
 * Adds an optional aggregate enum to the encoding options. When a JSON element is passed to the
 * constructor, the value is read from it through the enum converter.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _LightnessEncodingOption : _EncodingOption, ILightnessEncodingOption
    {
        private Aggregate? _aggregate;

        public _LightnessEncodingOption(
            JsonElement? option = null, 
            bool strictMode = false) : base(null, strictMode)
        {
            _aggregate = new Aggregate?();
            if (option.HasValue)
                OptionSerializer.deserialize(this, option, null);
        }

        [JsonConverter(typeof(_EnumConverter), true, typeof(Aggregate))]
        public Aggregate? aggregate
        {
            get
            {
                return this._aggregate;
            }
            set
            {
                Aggregate? nullable = this._aggregate;
                Aggregate? nullable2 = value;
                // This returns early when both are null or both hold the same Aggregate, and
                // stores otherwise. That includes a change between null and the member whose
                // underlying value is zero, which GetValueOrDefault alone cannot tell apart.
                if (!((nullable.GetValueOrDefault() == nullable2.GetValueOrDefault() ? (nullable.HasValue != nullable2.HasValue ? 1 : 0) : 1) != 0))
                    return;
                this._aggregate = value;
            }
        }
    }
}
