/*
 * Builds filter chains over IPointView lists. Index and slice expressions get the generic filters,
 * while conditional expressions get PointViewConditionalFilter.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class PointViewPointPathBuilder : PointPathBuilder<IPointView>
	{
		public PointViewPointPathBuilder(System.Collections.Generic.List<IDataPointPointPathExpression> expression) : base(expression)
		{

		}
		protected override _IndexFilter<IPointView> _getIndexFilter(double index)
		{
			return new _IndexFilter<IPointView>(index);
		}

		protected override _SliceFilter<IPointView> _getSliceFilter(double? start, double? end = null, double? step = null)
		{
			return new _SliceFilter<IPointView>(start, end, step);
		}

		protected override ConditionalFilter<IPointView> _getConditionalFilter(string condition)
		{
			// The return type is the base ConditionalFilter, so callers see only that type.
			return new PointViewConditionalFilter<IPointView>(condition);
		}
	}
}
