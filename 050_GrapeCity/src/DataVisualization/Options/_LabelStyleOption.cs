/*
 * Extends the text style options with a padding setting. The padding starts out null and is filled
 * only when supplied, either through the setter or from JSON.
 */
using GrapeCity.DataVisualization.Chart.Style;
using GrapeCity.DataVisualization.Chart;
using System.Text.Json;

#pragma warning disable CA1819, CA1716, CA1724, CS1591

namespace GrapeCity.DataVisualization.Options
{
    public class _LabelStyleOption : _TextStyleOption , 
        ILabelStyleOption
    {
        private IPaddingOption __padding;

        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding
        {
            get => this.__padding;
            set
            {
                // On interface types `!=` compares references, so assigning the instance already
                // held changes nothing.
                if (this.__padding != value)
                {
                    this.__padding = value;
                }
            }
        }

        public _LabelStyleOption(JsonElement? option = null, bool strictMode = false) :
            base(null, strictMode)
        {
            // Null means no padding was given, and it stays null unless the JSON input sets one.
            this.__padding = null;

            if (option != null)
            {
                OptionSerializer.deserialize<_LabelStyleOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
