/*
 * Adds an optional Aggregate value to the base encoding options, read from JSON through
 * _EnumConverter bound to the Aggregate enum, and left null when no element is given.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    public class _LightnessEncodingOption : _EncodingOption, ILightnessEncodingOption
    {
        Aggregate? __aggregate;
        [JsonConverter(typeof(_EnumConverter), new object[] { true, typeof(Aggregate) })]
        public Aggregate? aggregate
        {
            get
            {
                return this.__aggregate;
            }
            set
            {
                // Nullable comparison: null equals null, and a null never equals a set value, so
                // only a real change writes the field.
                if (this.__aggregate != value)
                {
                    this.__aggregate = value;
                }
            }
        }
        public _LightnessEncodingOption(
            JsonElement? option = null,
            bool strictMode = false
            ) : base
            (
                option: null,
           strictMode: strictMode
            )
        {
            this.__aggregate = null;

            if (option == null)
                return;
            OptionSerializer.deserialize(this, option);
        }
    }
}
