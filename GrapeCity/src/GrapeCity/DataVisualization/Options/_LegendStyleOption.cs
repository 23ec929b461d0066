/*
 * Extends the shared style options with a legend icon colour held as an IColorOption, null until
 * set. Construction follows the other option types: the base gets no element, the field is reset,
 * then any supplied JSON element is deserialized into this instance.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;


namespace GrapeCity.DataVisualization.Options
{
    public class _LegendStyleOption : _StyleOption, ILegendStyleOption
    {
        IColorOption __iconColor;
        [JsonConverter(typeof(_ColorOptionConverter), new object[] { true })]
        public IColorOption iconColor
        {
            get
            {
                return this.__iconColor;
            }
            set
            {
                if (this.__iconColor == value)
                {
                    return;
                }
                if ((this.__iconColor == null) || (value == null))
                {
                    this.__iconColor = value;
                    return;
                }
                this.__iconColor = value;
            }
        }
        public _LegendStyleOption(
            JsonElement? option = null,
            bool strictMode = false
            ) : base
            (
                option: null,
           strictMode: strictMode
            )
        {
            // Reset first so that a value deserialized from option on the next lines is the one
            // kept.
            this.__iconColor = null;

            if (option == null)
                return;
            OptionSerializer.deserialize(this, option);
        }
    }
}
