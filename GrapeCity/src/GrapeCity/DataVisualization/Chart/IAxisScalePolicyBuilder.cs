/*
 * Creates an IAxisScalePolicy for a given owning axis model and value scale type.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisScalePolicyBuilder : IQueryInterface
	{
		IAxisScalePolicy buildAxisScalePolicy(IAxisModel owner, ValueScaleType scaleType);
	}
}
