/*
 * Bar point view that reports whether it is a baseline point and gives its stroke width for a
 * render context.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarXyCartesianPointView : IBarCartesianPointView
	{
		bool _isBaseLinePoint();
		IStrokeWidthOption _getStrokeWidth(IRenderContext context);
	}
}
