/*
 * Creates the reference line label text style policy and takes no arguments; the builder is found
 * through IQueryInterface.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IReferenceLineLabelTextStylePolicyBuilder : IQueryInterface
	{
		IReferenceLineLabelTextStylePolicy _buildReferenceLineLabelTextStylePolicy();
	}
}
