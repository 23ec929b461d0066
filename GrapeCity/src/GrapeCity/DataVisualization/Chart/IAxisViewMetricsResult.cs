/*
 * Extends rectangle measurement results with the sizes _linesSize, _lablesSize, _labelSize and
 * _titleSize.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public interface IAxisViewMetricsResult : IRectangleViewMetricsResult
	{
		ISize _linesSize { get; }
		ISize _lablesSize { get; }
		ISize _labelSize { get; }
		ISize _titleSize { get; }
	}
}
