/*
 * Extends the common style options with an icon color. The constructor clears the field and then,
 * if a JSON element is given, lets the serializer set iconColor through its property.
 */
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

namespace GrapeCity.DataVisualization.Options
{
    public class _LegendStyleOption : _StyleOption, ILegendStyleOption
    {
        private IColorOption _iconColor;

        public _LegendStyleOption(
            JsonElement? option = null, 
            bool strictMode = false) : base(null, strictMode)
        {
            _iconColor = null;
            if (option.HasValue)
                OptionSerializer.deserialize(this, option, null);
        }

        [JsonConverter(typeof(_ColorOptionConverter), true)]
        public IColorOption iconColor
        {
            get
            {
                return this._iconColor;
            }
            set
            {
                if (this._iconColor == value)
                    return;
                this._iconColor = value;
            }
        }
    }
}
