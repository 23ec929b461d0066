/*
 * Data label frame tied to a single point view, which _pointView returns.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointDataLabelFrame : IDataLabelFrame
	{
		IPointView _pointView();
}
}
