/*
 * Builds an empty-color legend model: any definition is wrapped in an _EmptyColorLegendDataModel
 * with the stored adopter, and the pick policy goes unused.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianEmptyColorLegendBuilder:_LegendDataModelBuilder
    {
        public _CartesianEmptyColorLegendBuilder(ILegendAdopter adopter = null) :base(adopter)
        {
        }
        public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
        {
            return new _EmptyColorLegendDataModel(legendEncodingDefinition, _adopter);
        }
    }
}
