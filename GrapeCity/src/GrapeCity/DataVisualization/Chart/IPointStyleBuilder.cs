/*
 * Builds the styles of a point view for its normal, selected, unselected and hover states, and
 * exposes a point color builder.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IPointStyleBuilder
	{
		IPointColorBuilder _pointColorBuilder { get; }
		IStyle _buildPointStyle(IPointView pointView);
		/// <summary>
		/// Only the selected style also takes a selection style option as an argument.
		/// </summary>
		IStyle _buildSelectedPointStyle(IPointView pointView, ISelectionStyleOption apiSelectedStyle);
		IStyle _buildUnselectedPointStyle(IPointView pointView);

		IStyle _buildHoverPointStyle(IPointView pointView);
	}
}
