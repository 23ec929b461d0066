/*
 * Cartesian point data for a range: the raw lower and upper values, their numeric forms as
 * nullable doubles, and methods that update each dimension value.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IRangeValuePointDataModel : ICartesianPointDataModel
	{
		DataValueType lower { get; }
		DataValueType upper { get; }

		double? _getLower();
		double? _getUpper();
		void _updateUpperDimensionValue(double? value);
		void _updateLowerDimensionValue(double? value);
	}
}
