/*
 * Scatter plot view for cartesian layouts. It creates a scatter group view for each group data
 * model, draws data labels with the symbol label render, chooses the x padding, and extends hit
 * testing to the background shapes of points.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ScatterCartesianPlotView<TOwnerView> : _BaseCartesianPlotView<TOwnerView, ICartesianGroupView, ICartesianSeriesView, ICartesianPointView>, IScatterCartesianPlotView
		where TOwnerView : IPlotListLayoutView
	{
		public _ScatterCartesianPlotView(TOwnerView layoutView, _ScatterCartesianPlotDefinition definition, ICartesianPlotDataModel plotData)
			: base(layoutView, definition, plotData)
		{
		}

		protected override ICartesianGroupView _createCartesianGroupView(ICartesianGroupDataModel data)
		{
			return new _ScatterCartesianGroupView(this, data);
		}

		public override IDataLabelsRender _getDataLabelsRender()
		{
			return new _CartesianSymbolDataLabelsRender(this);
		}

		/// <summary>
		/// Returns 0.5 for category data in Xy mode, and also for category data whose axes are not
		/// swapped. Non-category data, and swapped axes outside Xy mode, use the base padding.
		/// </summary>
		protected override double _xPadding()
		{
			if (!(_dataModel is ICartesianCategoryPlotDataModel))
				return base._xPadding();
			if (_getAxisMode() == AxisMode.Xy)
				return 0.5;
			if (_swapAxes())
				return base._xPadding();
			return 0.5;
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			// Only a plot on the current z level can be hit; any other plot returns null at once.
			if (_zLevel != currentZLevel)
				return null;
			var target = base._hitTest(point, currentZLevel, prediction);
			if (target != null)
				return target;
			// Groups, series and points are scanned in order, and the search stops at the first
			// point whose background shape contains the point and that has a background color. If
			// the prediction rejects that point, null is returned and later points are not
			// checked.
			foreach (var groupView in _groupViews)
				foreach (var seriesView in groupView._getCartesianSeriesViews())
					foreach (var pointView in seriesView._getCartesianPointViews())
					{
						var shape = pointView._backgroundShape();
						if (shape != null && _ShapeUtil._shapeContainsPoint(shape, point) && pointView.backgroundColor != null)
						{
							var foundTarget = new HitTestResult(point, pointView, pointView, ElementType.DataPoint);
							if (prediction == null || prediction.predicate(foundTarget))
								return foundTarget;
							return null;
						}
					}
			return null;
		}

		public override bool showSymbol()
		{
			return _NativeExtension._toNonNullBoolean(_definition._plotConfigOption.symbols, true);
		}
	}
}
