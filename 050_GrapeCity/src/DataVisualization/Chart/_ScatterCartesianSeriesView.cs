/*
 * Scatter series view that creates one symbol point view for each point data model, choosing the
 * point view class from the axis mode.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ScatterCartesianSeriesView : _BaseCartesianSeriesView<ICartesianGroupView, ISymbolCartesianPointView>, IScatterCartesianSeriesView
	{
		public _ScatterCartesianSeriesView(ICartesianGroupView ownerView, ICartesianSeriesDataModel data)
			: base(ownerView, data)
		{
		}

		protected override ISymbolCartesianPointView _createCartesianPointView(ICartesianSeriesView seriesView, ICartesianPointDataModel data)
		{
			// Xy and Radial modes each get their own point view, and any other mode gets the
			// polygonal one. The index passed is the series' current point view count, for example
			// 0 while it has none.
			switch (_getAxisMode())
			{
				case AxisMode.Xy:
					return new _XySymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count);
				case AxisMode.Radial:
					return new _RadialSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count);
			}
			return new _PolygonalSymbolCartesianPointView(seriesView, data, seriesView._getPointViews().Count);
		}
	}
}
