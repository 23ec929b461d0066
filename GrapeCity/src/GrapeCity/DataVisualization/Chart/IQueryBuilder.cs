/*
 * Builds an IQuery over a set of data slices; the builder is found through IQueryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IQueryBuilder : IQueryInterface
	{
		IQuery _buildQuery(IDataSlices dataSlices);
	}
}
