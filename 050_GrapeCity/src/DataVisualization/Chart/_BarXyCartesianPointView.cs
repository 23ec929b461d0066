/*
 * Lays out and draws a cartesian bar point whose rectangle spans ranges in both the x and y
 * domains. During layout, the point's x and y domain minimum and maximum go through the axis scale
 * models to pixels. The result becomes a rectangle that is shifted by the offsets, stored, and
 * registered with the plot view's visual views. Hit testing, visibility, outline points and the
 * drawn bar all read that stored rectangle, so `_layoutContent` must run before them. Stroke width
 * is resolved from the base, selection and hover styles.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using System.Collections.Generic;

	using GrapeCity.DataVisualization.Options;
	using GrapeCity.DataVisualization.TypeScript;

	public class _BarXyCartesianPointView : _BaseBarCartesianPointView, IBarXyCartesianPointView
	{
		/// <summary>
		/// Stays null when the supplied layout object does not implement this interface; it is only
		/// consulted for a zero-height bar in `_layoutContent`.
		/// </summary>
		private readonly IBarRectangleDataPointViewLayout __barRectangleViewLayout;

		public _BarXyCartesianPointView(ICartesianSeriesView ownerView, ICartesianPointDataModel data, int index, IQueryInterface pointViewLayout, IPointStyleBuilder pointStyleBuilder) : base(ownerView, data, index, pointStyleBuilder)
		{
			var _this = this;

			_this.__barRectangleViewLayout = pointViewLayout as IBarRectangleDataPointViewLayout;
		}

		/// <summary>
		/// When set, replaces the group view's x offset; it is a fraction of the bar's pixel width,
		/// not pixels.
		/// </summary>
		private double? __xOffset = default;
		public double? xOffset
		{
			get
			{
				var _this = this;

				return _this.__xOffset;
			}
			set
			{
				var _this = this;

				_this.__xOffset = value;
			}
		}

		/// <summary>
		/// When set, replaces the group view's y offset; it is used as plain pixels.
		/// </summary>
		private double? __yOffset = default;
		public double? yOffset
		{
			get
			{
				var _this = this;

				return _this.__yOffset;
			}
			set
			{
				var _this = this;

				_this.__yOffset = value;
			}
		}

		/// <summary>
		/// Returns false while no rectangle has been laid out.
		/// </summary>
		public override bool _contains(IPoint point)
		{
			var _this = this;

			var rectangle = _this._rectangle();

			if (rectangle != null)
			{
				return rectangle.contains(point);
			}

			return false;
		}

		public override void _draw(IRender render, IRenderContext context)
		{
			var _this = this;

			// The base drawing runs first, then the plot view's bar renderer draws this point on
			// top.
			base._draw(render, context);

			var view = _this._getPlotView() as IBarCartesianPlotView;

			view._getBarPointViewRender()._render(_this, render, context);
		}


		/// <summary>
		/// Outline points are built lazily from the current rectangle; one build fills both the x
		/// and y lists.
		/// </summary>
		public override List<double> _getXs()
		{
			var _this = this;

			if (_this._xs == null)
			{
				_this.__buildBarPoints();
			}

			return _this._xs;
		}

		public override List<double> _getYs()
		{
			var _this = this;

			if (_this._ys == null)
			{
				_this.__buildBarPoints();
			}

			return _this._ys;
		}

		/// <summary>
		/// Later steps win: base style, then selected-style width and the API selected style for
		/// selected points when the plot has a selection, or unselected-style width for the rest.
		/// Hover width is applied last, and a null at any step keeps the earlier value.
		/// </summary>
		public IStrokeWidthOption _getStrokeWidth(IRenderContext context)
		{
			var _this = this;

			var strokeWidth = _this._getStyleStrokeWidth();

			if (context.hasSelectionInPlotArea)
			{
				if (_this._isSelected())
				{
					var selectedStrokeWidth = _this._getSelectedStyleStrokeWidth();

					if (selectedStrokeWidth != null)
					{
						strokeWidth = selectedStrokeWidth;
					}

					var style = context.apiSelectedStyle;

					if (style != null && style.strokeWidth != null)
					{
						strokeWidth = style.strokeWidth;
					}
				}
				else
				{
					var unselectedStrokeWidth = _this._getUnselectedStyleStrokeWidth();

					if (unselectedStrokeWidth != null)
					{
						strokeWidth = unselectedStrokeWidth;
					}
				}
			}

			if (_this._isHover())
			{
				var hoverStrokeWidth = _this._getDefinition()._plotConfigOption.hoverStyle.strokeWidth;

				if (hoverStrokeWidth != null)
				{
					strokeWidth = hoverStrokeWidth;
				}
			}

			return strokeWidth;
		}

		private void __buildBarPoints()
		{
			var _this = this;

			var borderRadius = _this._getDefinition()._dvConfigOption.bar.borderRadius;

			var rect = _this._rectangle();

			var uc = default(IPolyline);

			// A non-null rounded path means the radius applies, so the outline is sampled along
			// rounded corners; both branches produce 200 points.
			if (_PathUtility._buildRectangleWithBorderRadius(rect.left, rect.top, rect.width, rect.height, borderRadius) != null)
			{
				uc = _BorderRadiusExtension._createPtsFromBorderRadiusRect(rect.left, rect.top, rect.width, rect.height, borderRadius, 200);
			}
			else
			{
				uc = _Util.createPtsFromRect(_this._rectangle(), 200);
			}

			_this._setXs(uc._xs);
			_this._setYs(uc._ys);
		}

		protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var _this = this;

			base._layoutContent(render, rectangle, context);

			var xDomainValues = _this._getXDomainValues(null);
			var yDomainValues = _this._getYDomainValues();

			var cartesianGroupView = _this._getCartesianGroupView();

			var xAxisView = cartesianGroupView._xAxisView();
			var yAxisView = cartesianGroupView._yAxisView();

			var xa = xAxisView._scaleModel._value(xDomainValues._min);
			var xb = xAxisView._scaleModel._value(xDomainValues._max);

			var ya = yAxisView._scaleModel._value(yDomainValues._min);
			var yb = yAxisView._scaleModel._value(yDomainValues._max);

			// If any domain end fails to map to a finite pixel, the point is hidden and is not
			// added to the visual views.
			if (!xa.HasValue || !xb.HasValue || !ya.HasValue || !yb.HasValue ||
				Functions.isNaN(xa) || Functions.isNaN(xb) || Functions.isNaN(ya) || Functions.isNaN(yb))
			{
				//null values
				_this._visible = false;

				return;
			}

			if (xDomainValues._min.HasValue && xDomainValues._max.HasValue)
			{
				// The x position is the domain midpoint, for example min 2 and max 6 give 4.
				var xMin = _NativeExtension._toNonNullNumber(xDomainValues._min, 0);
				var xMax = _NativeExtension._toNonNullNumber(xDomainValues._max, 0);

				_this._setXPos(xMin + (xMax - xMin) / 2);
			}

			// Ordering each pair keeps width and height non-negative whichever direction an axis
			// maps.
			var x1 = Math.min(new double?[] { xa, xb });
			var x2 = Math.max(new double?[] { xa, xb });

			var y1 = Math.min(new double?[] { ya, yb });
			var y2 = Math.max(new double?[] { ya, yb });

			var width = x2 - x1;

			// The width is clamped so a very narrow bar is still drawn, for example 0.3 becomes 1
			// pixel; the height is not clamped.
			if (width < 1)
			{
				width = 1;
			}

			var height = y2 - y1;

			var rect = default(IRectangle);

			// With swapped axes, the x axis runs vertically, so the x span becomes the rectangle's
			// top and height.
			if (_this._swapAxes())
			{
				rect = new Rect(y1, x1, height, width);
			}
			else
			{
				rect = new Rect(x1, y1, width, height);
			}

			var yDomainMax = yDomainValues._max;
			var yDomainMin = yDomainValues._min;

			var layoutRectangle = rect;

			// Only when the y range collapses to one value and the bar is under a pixel tall does
			// the layout helper reshape the rectangle.
			if (yDomainMax == yDomainMin && yDomainMin.HasValue && height < 1)
			{
				layoutRectangle = _this.__barRectangleViewLayout.layout(layoutRectangle, _this._swapAxes());
			}

			// For example, an x offset of 0.5 on a 20-pixel-wide bar shifts it by 10 pixels. With
			// swapped axes, that shift is applied vertically.
			var xOffset = _this._getPixelsFromOffset(cartesianGroupView, width);
			var yOffset = _this._getPixelsFromOffset(cartesianGroupView);

			layoutRectangle.offset(_this._swapAxes() ? yOffset : xOffset, _this._swapAxes() ? xOffset : yOffset);
			_this._updateRectangle(layoutRectangle);

			ArrayExtension.push(cartesianGroupView._getCartesianPlotView()._visualViews, new IView[] { _this });

			_this._visible = true;
		}

		public override AttachmentAgentManager _getAttachmentAgentManager()
		{
			var _this = this;

			return new AttachmentAgentManager(new AttachmentAgent[]{
				new _BarPointViewRectangleAttachmentAgent(_this)
			});
		}

		public override IDataLabelView _createDataLabelView(Options.IPlotConfigTextOption option)
		{
			var _this = this;

			var dataLabelContent = _this._dataLabel();
			if (dataLabelContent != null)
			{
				return new _CartesianBarDataLabelView(_this, dataLabelContent, option);
			}

			return null;
		}

		public override bool _isVisible()
		{
			var _this = this;

			// A point flagged outside the axes range is hidden once its rectangle no longer
			// intersects the plot area; otherwise the base class decides.
			if (_this.valueIsOutOfAxesRange)
			{
				var pointRectangle = _this._rectangle();

				var plotRectangle = _this._getCartesianPlotView()._rectangle();

				if (!pointRectangle.intersectsWith(plotRectangle))
				{
					return false;
				}
			}

			return base._isVisible();
		}

		private double _getPixelsFromOffset(ICartesianGroupView cartesianGroupView, double pxDimension)
		{
			var _this = this;

			// The point's own offset takes precedence over the group's, and a missing or NaN value
			// falls back to 0.
			var xOffset = _this.xOffset.HasValue ? _this.xOffset : cartesianGroupView._getXOffset();

			if (!xOffset.HasValue || Functions.isNaN(xOffset))
			{
				xOffset = 0;
			}

			return xOffset.Value * pxDimension;
		}

		private double _getPixelsFromOffset(ICartesianGroupView cartesianGroupView)
		{
			var _this = this;

			var yOffset = _this.yOffset.HasValue ? _this.yOffset : cartesianGroupView._getYOffset();

			if (!yOffset.HasValue || Functions.isNaN(yOffset))
			{
				yOffset = 0;
			}

			return yOffset.Value;
		}

		public override IShape _backgroundShape()
		{
			var _this = this;

			// The shape is built once and reused on later calls.
			if (_this.___backgroundShape == null)
			{
				_this.___backgroundShape = _this._buildCartesianBackgroundShape();
			}

			return _this.___backgroundShape;
		}
	}
}
