/*
 * Works out where an error bar attaches to a data point on a rectangular Cartesian plot. _filter
 * turns the agent off for polygonal and radial axis modes. pointAttachmentInfo then pairs a
 * connection point with the x/y directions of the overlay item's group view, and returns null when
 * no point is found. Symbol point views attach at the centre of their rectangle, and other
 * Cartesian views at the midpoint of a bar edge chosen from swapped axes, reversal and sign.
 * _onAttached records the overlay item on the point view.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _RectangularErrorBarPointAttachmentAgent : _PointAttachmentAgent
	{
		readonly ICartesianPointView pointView_field;

		/// <summary>
		/// _overlayItem
		/// </summary>
		protected readonly IErrorBarXyCartesianOverlayItemView _overlayItem;

		public _RectangularErrorBarPointAttachmentAgent(ICartesianPointView pointView, IErrorBarXyCartesianOverlayItemView overlayItem)
		{
			this.pointView_field = pointView;
			this._overlayItem = overlayItem;
		}

		/// <summary>
		/// _view
		/// </summary>
		protected _CartesianPointView _view()
		{
			return this.pointView_field as _CartesianPointView;
		}

		/// <summary>
		/// _filter
		/// </summary>
		public override bool _filter(IQueryInterface obj)
		{
			var axisMode = this.pointView_field._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();

			if (axisMode == Options.AxisMode.Polygonal)
			{
				return false;
			}

			return !(axisMode == Options.AxisMode.Radial);
		}

		/// <summary>
		/// pointAttachmentInfo
		/// </summary>
		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			var direction = AnnotationLib._getXYDirection(this._overlayItem._getCartesianGroupView(), default(System.Nullable<double>));

			var connectionPoint = this._getConnectionPoint();

			if (connectionPoint == null)
			{
				return null;
			}

			return new PointAttachInfo(connectionPoint, direction.xDir, direction.yDir, direction.xDir, direction.yDir);
		}

		/// <summary>
		/// 获取连接点
		/// </summary>
		protected virtual IPoint _getConnectionPoint()
		{
			switch (this.pointView_field)
			{
				// A point view that is also a symbol view takes the second case, so the guards
				// keep the two branches apart.
				case _CartesianPointView _ when !(this.pointView_field is ISymbolCartesianPointView):
					return this._getCartesianConnectionPoint(this.pointView_field as _CartesianPointView);
				case _CartesianPointView _ when this.pointView_field is ISymbolCartesianPointView _:
					return this._getSymbolConnectionPoint(this.pointView_field as ISymbolCartesianPointView);
				default:
					return this._getCartesianConnectionPoint(this.pointView_field as _CartesianPointView);
			}
		}

		/// <summary>
		/// _getSymbolConnectionPoint
		/// </summary>
		IPoint _getSymbolConnectionPoint(ISymbolCartesianPointView pointView)
		{
			return pointView._rectangle().center;
		}

		/// <summary>
		/// _getCartesianConnectionPoint
		/// </summary>
		IPoint _getCartesianConnectionPoint(_CartesianPointView pointView)
		{
			IRectangle barRect = pointView._rectangle();

			var cartesianPlotView = this._overlayItem._errorBarOverlayView()._getCartesianPlotView();

			if (!cartesianPlotView._swapAxes())
			{
				// Reversal and a negative sign cancel out. A positive value on a non-reversed plot
				// gives false != false, which picks the top edge midpoint, and a negative value
				// picks the bottom one.
				if (cartesianPlotView._reversed() != !pointView._isPositive())
				{
					return new Point(barRect.left + barRect.width / 2, barRect.bottom);
				}

				return new Point(barRect.left + barRect.width / 2, barRect.top);
			}

			// With swapped axes the same test picks the left edge midpoint when it holds and the
			// right edge midpoint otherwise.
			if (cartesianPlotView._reversed() != !pointView._isPositive())
			{
				return new Point(barRect.left, barRect.top + barRect.height / 2);
			}

			return new Point(barRect.right, barRect.top + barRect.height / 2);
		}

		/// <summary>
		/// _onAttached
		/// </summary>
		public override void _onAttached(IOverlayItemView overlayItemView)
		{
			this.pointView_field._overlayItemViews().push(overlayItemView);
		}
	}
}
