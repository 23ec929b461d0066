/*
 * Holds legend settings: whether to show the legend without overlapping the chart, an optional
 * Excel position and a symbol size option. The constructor stores defaults and then deserializes
 * the given JSON element into this instance, so the JSON overrides any default it names.
 */
namespace GrapeCity.DataVisualization.Options
{
    using System.Text.Json;
    using GrapeCity.DataVisualization.Chart;

    public class _SjsLegendViewManagerOption : _Option, ISjsLegendViewManagerOption
    {
        private bool __showLegendWithoutOverlappingChart;
        private SjsLegendPosition? __excelPosition;
        private ISjsLegendSymbolSizeOption __symbolSize;

        [JsonConverter(typeof(_EnumConverter), true, typeof(SjsLegendPosition))]
        public SjsLegendPosition? excelPosition { get => this.__excelPosition; set => this.__excelPosition = value; }

        [JsonConverter(typeof(_BooleanConverter), true, true)]
        public bool showLegendWithoutOverlappingChart { get => this.__showLegendWithoutOverlappingChart; set => this.__showLegendWithoutOverlappingChart = value; }

        [JsonConverter(typeof(_OptionConverter), false, "_SjsLegendSymbolSizeOption")]
        public ISjsLegendSymbolSizeOption symbolSize { get => this.__symbolSize; set => this.__symbolSize = value; }

        public _SjsLegendViewManagerOption (JsonElement? option = null, bool strictMode = false) : base(null, strictMode)
        {

            // Defaults to true rather than false, so the flag is on when the JSON omits it.
            this.__showLegendWithoutOverlappingChart = true;
            this.__excelPosition = null;
            // A fresh object per instance keeps symbolSize non-null by default and unshared
            // between legends.
            this.__symbolSize = new _SjsLegendSymbolSizeOption();
            if (option != null)
            {
                OptionSerializer.deserialize<_SjsLegendViewManagerOption>(this, option.Value);
            }
        }
    }
}
