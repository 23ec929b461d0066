/*
 * Supplies the legend builder for parallel plots; it ignores the pick policy and returns an empty
 * color legend data model bound to the adopter.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ParallelEmptyColorLegendBuilder : _LegendDataModelBuilder
	{
		public _ParallelEmptyColorLegendBuilder(ILegendAdopter adopter = null) : base(adopter)
		{
		}

		public override ILegendDataModel _buildLegendDataModel(ILegendDefinition legendEncodingDefinition, ILegendOptionPickPolicy legendOptionPickPolicy)
		{
			return new _EmptyColorLegendDataModel(legendEncodingDefinition, _adopter);
		}
	}
}
