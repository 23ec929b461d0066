/*
 * Lays out a vertical chart axis and builds its category bands and clip area. Each layout override
 * calls the base layout for one part (line, ticks, labels, group labels, unit label), then removes
 * the width that part used from the shared rectangle. When the part sits on the far side, the
 * override also moves the rectangle's left edge past that width. This way the next part is placed
 * beside the previous one. Category value views are built from the ordinal scale's data ticks and
 * matched to point views by their x scale value. The clip rectangle is then grown to cover rotated
 * labels and the top and bottom margins.
 */
using GrapeCity.DataVisualization.Chart.CoreView.Layout;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart.CoreView.Style;
namespace GrapeCity.DataVisualization.Chart
{
	public class _VerticalLineAxisView<TCoordinateSystemView> : _BaseLineAxisView<TCoordinateSystemView> where TCoordinateSystemView : ICoordinateSystemView
	{
		public _VerticalLineAxisView(TCoordinateSystemView coordinateSystemView, IAxisDefinition axisDefinition) : base(coordinateSystemView, axisDefinition) {}
		protected override string _createIdentityContent()
		{
			// In a Cartesian system the identity hashes this axis's index among the vertical axes,
			// so each vertical axis gets its own identity.
			if (_ownerView is ICartesianCoordinateSystemView) return _Util.HashCode("vertical" + (_ownerView as ICartesianCoordinateSystemView)._getVerticalAxisViews().indexOf(this).toString());
			return base._createIdentityContent();
		}
		protected override IGridLineView _createGridLineView(double tick, bool isMajor, IPoint startPoint, IPoint endPoint)
		{
			// A vertical axis draws horizontal grid lines across the plot.
			return new _HorizontalLineGridLineView(this, tick, isMajor, startPoint, endPoint);
		}
		public override IShape _shape()
		{
			var rect = _rectangle();
			return new _RectangleShape(rect.center.x, rect.center.y, rect.width, rect.height);
		}
		protected override void _layoutLineView(IRender render, IRectangle rectangle, IRenderContext context)
		{
			double w;
			base._layoutLineView(render, rectangle, context);
			if (this._lineView != null)
			{
				// Example: if the rectangle has left 100 and width 50 and the line is 2 wide, the
				// width becomes 48. The left edge becomes 102 only on the far side and stays 100
				// on the near side.
				w = this._lineView._getWidth();
				rectangle.width -= w;
				if (_position() == AxisPosition.Far)
				{
					rectangle.left += w;
				}
			}
		}

		protected override void _layoutTickViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			double w;
			base._layoutTickViews(render, rectangle, context);
			w = this._measureTicks(render, rectangle.size);
			rectangle.width -= w;
			if (_position() == AxisPosition.Far)
			{
				rectangle.left += w;
			}
		}

		protected override void _layoutLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			double w;
			base._layoutLabelViews(render, rectangle, context);
			// Labels count as near only when the axis is near and the labels are not forced to the
			// far side.
			var bNearPosition = (this._position() == AxisPosition.Near);
			if (this._labels() == AxisPosition.Far)
			{
				bNearPosition = false;
			}
			// The last entry of _axisLabelHeightList is the width of the main label row. The
			// earlier entries belong to group labels.
			w = this._axisLabelHeightList.@get(this._axisLabelHeightList.Count - 1);
			rectangle.width -= w;
			if (!bNearPosition)
			{
				rectangle.left += w;
			}
		}

		protected override void _layoutGroupLabelViews(IRender render, IRectangle rectangle, IRenderContext context)
		{
			base._layoutGroupLabelViews(render, rectangle, context);
			var bNearPosition = (this._position() == AxisPosition.Near);
			if (this._labels() == AxisPosition.Far)
			{
				bNearPosition = false;
			}

			var labelsWidth = 0d;
			// Group labels take the sum of every entry except the last. For the list [20, 15, 30]
			// that is 35, while the main labels take 30.
			for (var i = 0; i < this._axisLabelHeightList.Count - 1; i++)
			{
				labelsWidth += _axisLabelHeightList.@get(i);
			}
			rectangle.width -= labelsWidth;
			if (!bNearPosition)
			{
				rectangle.left += labelsWidth;
			}
		}
		protected override void _layoutUnitLabelView(IRender render, IRectangle rectangle, IRenderContext context)
		{
			var unitLabelView = this._unitLabelView();
			if (unitLabelView == null) return;

			var bNearPosition = (_position() == AxisPosition.Near);
			if (_labels() == AxisPosition.Far)
			{
				bNearPosition = false;
			}
			// The measurement and placement use a clone, so the shared rectangle changes only by
			// the subtraction below.
			var rec = rectangle.clone();
			var size = unitLabelView._measure(render, rec.size)._size;
			if (bNearPosition)
			{
				// On the near side the unit label sits flush against the right edge of the
				// available area. Otherwise it keeps the left edge.
				rec.left = rec.right - size.width;
			}
			rec.width = size.width;
			unitLabelView._layout(render, rec, context);
			rectangle.width -= size.width;
			if (!bNearPosition)
			{
				rectangle.left += size.width;
			}
		}

		protected override IRectangle _setMargin()
		{
			var margin = base._setMargin();
			// If the base margin extends above the axis rectangle, the overhang becomes the top
			// margin. For example, a top of 50 and a margin top of 40 give a top margin of 10. The
			// bottom edge is handled the same way.
			if (margin.top < this._rectangle().top)
			{
				this._setTopMargin(this._rectangle().top - margin.top);
			}
			if (margin.bottom > this._rectangle().bottom)
			{
				this._setBottomMargin(margin.bottom - this._rectangle().bottom);
			}
			return margin;
		}

		protected override List<ICategoryValueView> _createCategoryValueViews(IOrdinalAxisScale scale)
		{
			var ret = new List<ICategoryValueView>();
			var rect = this._plotRect();
			if (rect == null) return ret;
			// The band height divides the plot height by the scale span. If the span is zero or
			// negative, the number of data ticks is used instead, and an empty list is returned
			// when there are no ticks.
			var exist = scale.niceMax() - scale.niceMin();
			if (exist <= 0)
			{
				if (scale._dataTicks().Count <= 0) return ret;
				exist = scale._dataTicks().Count;
			}
			var left = rect.left;
			var width = rect.width;
			foreach (var ubi in scale._dataTicks())
			{
				var value = scale.value(ubi);
				if (!value.HasValue || Functions.isNaN(value)) continue;
				// Example: with a plot height of 300 and a span of 3, each band is 100 high. A
				// tick value of 150 then gives a top of 100, which centres the band on the value.
				var height = rect.height / exist;
				var top = value.Value - height / 2;
				var dataValueType = this._itemValue(ubi);
				var points = new List<IPointView>();
				var tick = ubi;
				var plotViews = this._getCoordinateSystemView()._getPlotViews();
				if (plotViews != null && plotViews.Length > 0)
				{
					// The callback collects the point views whose Cartesian x scale value equals
					// this tick, across every plot view.
					ITraverseViewCallBack<IPointView, ITraverseContext> callBack = (pointView, traverseContext) =>
					{
						var cartesianPointView = pointView as ICartesianPointView;
						if (cartesianPointView != null && cartesianPointView._getCartesianSeriesView()._getCartesianGroupView()._getXScaleValue(cartesianPointView) == tick)
							points.push(pointView);
					};
					foreach (var plotView in plotViews)
					{
						plotView._traversePointView<ITraverseContext>(callBack, null);
					}
				}
				// The band is clipped to the axis rectangle: the part above the top is cut off,
				// and then the height is trimmed so the band does not pass the bottom.
				if (top < this._rectangle().top)
				{
					height -= this._rectangle().top - top;
					top = this._rectangle().top;
				}
				var bottom = this._rectangle().top + this._rectangle().height;
				if (top + height > bottom)
				{
					height = bottom - top;
				}
				var rectangle = new _RectangleShape(left + width / 2, top + height / 2, width, height, 0);
				var categoryValueView = new _VerticalCartesianCategoryValueView(dataValueType, this, points, rectangle, scale.value(ubi).Value);
				categoryValueView._setTick(ubi);
				ret.push(categoryValueView);
			}
			return ret;
		} 

		protected override void _layoutCategoryValueView()
		{
			if (this.___categoryValueViews == null) return;
			if (this.___categoryValueViews.Count > 0)
			{
				var scaleModel = this._scaleModel;
				var margin = this._plotRect().left;
				var width = this._plotRect().width;
				// At layout time the plot height is split equally by the number of category views,
				// not by the scale span that was used when the views were created.
				var height = this._plotRect().height / this.___categoryValueViews.Count;
				foreach (var categoryValueView in this.___categoryValueViews)
				{
					var value = scaleModel._value(categoryValueView._getTick());
					if (!value.HasValue || Functions.isNaN(value)) continue;
					// The band is still centred on the tick's scale value. Views whose value is
					// missing or NaN keep their previous layout.
					var ypoint = value.Value - height / 2;
					var rectangle = new _RectangleShape(margin + width / 2, ypoint + height / 2, width, height);
					categoryValueView._layout(rectangle);
				}
			}
		}

		protected override IRectangle _getClipRectangle()
		{
			var rect = base._getClipRectangle();
			var origin = this._getAcutalOrigin();
			var viewPosition = this.getViewPosition();
			var labelPosition = this.getLabelPosition();
			// Labels and the unit label are added to the clip area only when there is an origin
			// and labels are shown, or when the axis and its labels are in different positions.
			// Labels are skipped entirely when the labels setting is None.
			if ((origin.HasValue && this._labels() != AxisPosition.None) || viewPosition != labelPosition)
			{
				foreach (var label in this._labelViews())
				{
					if (label._isVisible() && this._labels() != AxisPosition.None)
					{
						rect = _RectangleUtility._unionOfRectangles(rect, _boundingRect(label._getRotatedRectangle()));
					}
				}

				var unitLabelView = this._unitLabelView();
				if (unitLabelView != null && unitLabelView._isVisible())
				{
					rect = _RectangleUtility._unionOfRectangles(rect, _boundingRect(unitLabelView._getRotatedRectangle()));
				}
			}
			// The rectangle is extended upward by the top margin and downward by the bottom margin
			// that _setMargin recorded.
			rect.top -= this._getTopMargin();
			rect.height += this._getTopMargin() + this._getBottomMargin();
			return rect;
		}

		/// <summary>
		/// Returns the axis-aligned box around the four corners of a possibly rotated shape, taking
		/// the minimum and maximum of the corner x and y values.
		/// </summary>
		private static Rect _boundingRect(_RectangleShape shape)
		{
			var left = System.Math.Min(System.Math.Min(shape.leftTop.x, shape.rightTop.x), System.Math.Min(shape.rightBottom.x, shape.leftBottom.x));
			var right = System.Math.Max(System.Math.Max(shape.leftTop.x, shape.rightTop.x), System.Math.Max(shape.rightBottom.x, shape.leftBottom.x));
			var top = System.Math.Min(System.Math.Min(shape.leftTop.y, shape.rightTop.y), System.Math.Min(shape.rightBottom.y, shape.leftBottom.y));
			var bottom = System.Math.Max(System.Math.Max(shape.leftTop.y, shape.rightTop.y), System.Math.Max(shape.rightBottom.y, shape.leftBottom.y));
			return new Rect(left, top, right - left, bottom - top);
		}
	}
}
