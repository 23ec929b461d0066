/*
 * Bar plot view that adds bar geometry values, pie, rectangle bar and funnel checks, cluster width
 * and stacked value queries, and cluster group handling to the cartesian plot view.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public interface IBarCartesianPlotView : ICartesianPlotView
	{
		bool _isPie();
		double? __getClusterWidth(ICartesianSeriesDataModel dataSeries);
		double _barWidth();
		double _barTop();
		double _barBottom();
		double _neckHeight();
		double? _getWidth(double clusterCount, double barWidth);
		bool _isRectangleBar();
	    bool _isFunnel();
		void _resetClusterGroups(_Map<string, _Map<string, double>> clusterGroups);
		/// <summary>
		/// _resetClusterGroups and _analysisClusterGroups take the same nested string-keyed map of
		/// doubles, so one map can pass through both calls.
		/// </summary>
		void _analysisClusterGroups(_Map<string, _Map<string, double>> clusterGroups);
		List<double?> _getStackedValueByPoint(IBarCartesianPointView pointView);
		IViewRender _getBarPointViewRender();
		IPointSpacePolicy _getPointSpacePolicy();
	}
}
