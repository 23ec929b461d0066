/*
 * Creates an IBarWidthOptionPolicy; the builder method takes no arguments.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarWidthOptionPolicyBuilder : IQueryInterface
	{
		IBarWidthOptionPolicy buildBarWidthOptionPolicy();
	}
}
