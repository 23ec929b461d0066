/*
 * Label style: the inherited text style plus an optional padding that stays null unless the JSON
 * supplies one.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;

namespace GrapeCity.DataVisualization.Options
{
    /// <include file='Doc/LabelStyleOption.xml' path='doc/class[@name="LabelStyleOption"]/*' />
    public class _LabelStyleOption : _TextStyleOption, ILabelStyleOption
    {
        private IPaddingOption _padding;

        /// <include file='Doc/LabelStyleOption.xml' path='doc/member[@name="padding"]/*' />
        [JsonConverter(typeof(_PaddingOptionConverter), false)]
        public IPaddingOption padding
        {
            get => _padding;
            set => _padding = value;
        }

        /// <include file='Doc/LabelStyleOption.xml' path='doc/member[@name="хонструтор"]/*' />
        public _LabelStyleOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // Null here means no padding was configured, unlike the hover scale, which gets a
            // default.
            _padding = null;
            if (option != null)
            {
                // Runs only here, since the base received null, so padding's converter is in place
                // when the JSON is read.
                OptionSerializer.deserialize(this, option);
            }
        }
    }
}
