/*
 * Extends the line style option with two connecting line lengths, length and length2, which are
 * plain doubles stored as given. Both default to 15 before any JSON element is deserialized into
 * this instance.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Chart;
namespace GrapeCity.DataVisualization.Options
{
    public class _EChartsSmartDataLabelConnectingLineOption : _LineStyleOption, IBelrovanRadialPlotSmartDataLabelConnectingLineOption
    {
        private double _length;
        private double _length2;

        [JsonConverter(typeof(_NumberConverter), new object[] { true })]
        public double length { get => _length; 
            set { if (_length != value) { _length = value; } } }

        [JsonConverter(typeof(_NumberConverter), new object[] { true })]
        public double length2 { get => _length2; 
            set { if (_length2 != value) { _length2 = value; } } }

        public _EChartsSmartDataLabelConnectingLineOption(JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {
            // These are non-nullable doubles, so 15 remains the value whenever deserialization
            // does not set them; the setters accept any double, negative ones included.
            this._length = 15d;
            this._length2 = 15d;
            if (option.HasValue)
            {
                OptionSerializer.deserialize<_EChartsSmartDataLabelConnectingLineOption>(this, option, (JsonSerializerSettings)null);
            }
        }
    }
}
