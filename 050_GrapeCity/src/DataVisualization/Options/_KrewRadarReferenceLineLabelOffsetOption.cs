/*
 * Holds one offset string, null by default. It fills that string from a JSON element when the
 * constructor receives one.
 */
namespace GrapeCity.DataVisualization.Options
{
    using GrapeCity.DataVisualization.Chart;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.DataVisualization;
    using System.Text.Json;

    public class _KrewRadarReferenceLineLabelOffsetOption : _Option, IKrewRadarReferenceLineLabelOffsetOption, IOption
    {
        [JsonConverter(typeof(_StringConverter), false)]
        public string offset
        {
            get
            {
                return _offset;
            }
            set
            {
                // Strings compare by value here, so an equal string is not reassigned, while null
                // and a non-null string count as different.
                if (value != _offset)
                {
                    _offset = value;
                }
            }
        }
        private string _offset;

        public _KrewRadarReferenceLineLabelOffsetOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            _offset = null;
            // A null option skips deserialization entirely and leaves offset as null.
            if (option != null)
            {
                OptionSerializer.deserialize(this, option, null);
            }
        }
    }

}
