/*
 * Supplies the builders for a legend layer. The constructor creates one front and one back legend
 * layer view builder, which stay fixed because only this class can set them. A virtual factory
 * returns the legend view builder, which by default is a new default builder on each call.
 */
using GrapeCity.DataVisualization.Common;
using GrapeCity.Enterprise.Data.Common;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.DataVisualization.Chart
{
    public class _BuildInLegendLayerDefinition : ILegendLayerDefinition
    {
        public _BuildInLegendLayerDefinition()
        {
            // Both builders are created once per instance here, so they exist before either
            // property is read.
            this._frontLegendLayerViewBuilder = new _FrontLegendLayerViewBuilder(); this._backLegendLayerViewBuilder = new _BackLegendLayerViewBuilder();
        }

        private ILegendLayerViewBuilder _frontBuilder;
        public ILegendLayerViewBuilder _frontLegendLayerViewBuilder
        {
            get
            {
                return this._frontBuilder;
            }
            private set
            {
                this._frontBuilder = value;
            }
        }

        private ILegendLayerViewBuilder _backBuilder;
        public ILegendLayerViewBuilder _backLegendLayerViewBuilder
        {
            get
            {
                return this._backBuilder;
            }
            private set
            {
                this._backBuilder = value;
            }
        }

        /// <summary>
        /// Builds a new builder on every call instead of caching one. An override can return a
        /// subclass such as _CartesianLegendViewBuilder, because it derives from the default
        /// builder.
        /// </summary>
        public virtual ILegendViewBuilder _getLegendViewBuilder()
        {
            return new _DefaultLegendViewBuilder();
        }


    }
}
