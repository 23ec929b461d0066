/*
 * Common base for legend data model builders. It keeps the legend adopter, which may be null, for
 * subclasses to pass into the models they build.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _LegendDataModelBuilder : ILegendDataModelBuilder
    {
        protected ILegendAdopter _adopter;
        public _LegendDataModelBuilder(ILegendAdopter adopter = null)
        {
            _adopter = adopter;
        }

        public abstract ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy);
    }
}
