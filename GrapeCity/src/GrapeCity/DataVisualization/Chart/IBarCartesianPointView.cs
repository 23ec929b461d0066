/*
 * Bar point view that returns x and y domain values; the x query takes an optional width rate.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarCartesianPointView : ICartesianPointView
	{
		bool _isAlternate();
		IDataDomain _getXDomainValues(double? widthRate = null);
		IDataDomain _getYDomainValues();
	}
}
