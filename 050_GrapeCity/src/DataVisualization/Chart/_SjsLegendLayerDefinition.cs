/*
 * Legend layer definition for this option set, with only a front builder: a fixed legend layer
 * builder made once in the constructor, while the back builder stays null. Each
 * _getLegendViewBuilder call creates a new view builder over the same option, so no view builder
 * state carries between calls.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SjsLegendLayerDefinition : ILegendLayerDefinition
    {
        private readonly ISjsLegendViewManagerOption sjsOption;
        private ILegendLayerViewBuilder frontBuilder;
        private ILegendLayerViewBuilder backBuilder;
        public _SjsLegendLayerDefinition(ISjsLegendViewManagerOption sjsLegendOption)
        {
            sjsOption = sjsLegendOption;
            _frontLegendLayerViewBuilder = new _SjsFixedLegendLayerViewBuilder(sjsOption);
            _backLegendLayerViewBuilder = null;
        }
        public ILegendLayerViewBuilder _frontLegendLayerViewBuilder
        {
            get
            {
                return frontBuilder;
            }
            private set
            {
                frontBuilder = value;
            }
        }
        public ILegendLayerViewBuilder _backLegendLayerViewBuilder
        {
            get
            {
                return backBuilder;
            }
            private set
            {
                backBuilder = value;
            }
        }
        public ILegendViewBuilder _getLegendViewBuilder()
        {
            return new _SjsLegendViewBuilder(sjsOption);
        }
    }
}
