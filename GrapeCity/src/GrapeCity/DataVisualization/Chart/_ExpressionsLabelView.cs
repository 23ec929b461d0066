/*
 * Positions and draws a stacked block of trendline expression labels beside a trendline. On the
 * first layout the expressions are measured with a resolved text style, stacked vertically and
 * centred within the widest one, and the resulting box is cached in _rectangle. Each layout then
 * picks an anchor on the line (first, middle or last point) and chooses a point on the box from
 * the axis mode, swapped axes, axis reversal and the line value relative to the axis origin. It
 * then moves the box and all expressions together so that point lands on the anchor. Drawing
 * renders expressions only once that box exists.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _ExpressionsLabelView : _BaseView<ITrendlineCartesianOverlayItemView>, IExpressionsLabelView
	{
		public _ExpressionsLabelView(ITrendlineCartesianOverlayItemView ownerView, List<Expression> expressions, ITrendlineTextOption option) : base(ownerView)
		{
			_expressions = expressions;
			_option = option;
		}


		public _CartesianFunctionalTrendlineOverlayItemView _cartesianFunctionalTrendlineOverlayItemView()
		{
			return _ownerView as _CartesianFunctionalTrendlineOverlayItemView;
		}

		/// <summary>
		/// Box and expressions always move by the same offset so they stay aligned; before the
		/// first layout this does nothing.
		/// </summary>
		public void _translate(double dx, double dy)
		{
			if (_rectangle != null)
			{
				_rectangle.left += dx;
				_rectangle.top += dy;
				foreach (var expression in _expressions)
				{
					expression?.translate(dx, dy);
				}
			}
		}

		/// <summary>
		/// Reads _rectangle directly, so it assumes _layout has already run.
		/// </summary>
		public IShape _shape()
		{
			return new _RectangleShape(_rectangle.center.x, _rectangle.center.y, _rectangle.width, _rectangle.height, 0);
		}

		public List<Expression> expressions => _expressions;

		public virtual void _layout(IRender render, List<IPoint> line, List<double> xs, List<double> ys)
		{
			if (_rectangle == null)
			{
				// Measuring happens once; later calls reuse the cached box, which earlier
				// translations have already moved.
				_rectangle = _calculateRectangle(render, _expressions);
			}
			var rectangle = _rectangle.clone();
			var cartesianGroupView = _ownerView._getCartesianGroupView();
			var axisView = cartesianGroupView._xAxisView();
			IPoint point = rectangle.center;

			double dx = 0;

			double dy = 0;

			IPoint pt = null;

			double ptValue = 0;

			if (_option.placement == LinePlacement.Start)
			{
				pt = line.get(0);
				ptValue = ys.get(0);
			}
			else if (_option.placement == LinePlacement.Center)
			{
				// For 5 points middle is 2.5 and floor gives index 2; for 4 points it is 2, the
				// later of the two middle points.
				var middle = line.Count / 2.0;
				pt = line.get(Math.floor(middle));
				ptValue = ys.get(Math.floor(middle));
			}
			else
			{
				pt = line.get(line.Count - 1);
				ptValue = ys.get(line.Count - 1);
			}

			var axisMode = cartesianGroupView._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
			if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
			{
				var radialAxisView = axisView as IRadialAxisView;
				// The box is first centred on the anchor so the radial search below works on its
				// final neighbourhood.
				_translate(pt.x - point.x, pt.y - point.y);
				point = findDisplayPosition(_rectangle.clone(), new Point(radialAxisView._cx, radialAxisView._cy), _option.position);
			}
			else if (cartesianGroupView._getCartesianPlotView()._swapAxes())
			{
				if (_option.placement != LinePlacement.Center)
				{
					// This reads as (placement == Start) == !reversed, so Start on a non-reversed
					// x axis or End on a reversed one uses the bottom edge.
					if (_option.placement == LinePlacement.Start == !cartesianGroupView._xAxisView()._scaleModel._getReversed())
					{
						point.y = rectangle.bottom;
					}
					else
					{
						point.y = rectangle.top;
					}
				}
				if (_option.position != AnnotationPosition.Center)
				{
					if (_option.position == AnnotationPosition.Outside == !cartesianGroupView._yAxisView()._scaleModel._getReversed())
					{
						dx = -rectangle.width / 2;
					}
					else
					{
						dx = rectangle.width / 2;
					}
				}
				var actualOrigin = axisView._getAcutalOrigin();
				// A missing origin counts as 0; a line value below it, such as -3 against 0,
				// mirrors the offset to the other side.
				if ((actualOrigin ?? 0) > ptValue)
				{
					dx = -dx;
				}
				point.x += dx;
			}
			else
			{
				if (_option.placement != LinePlacement.Center)
				{
					if (_option.placement == LinePlacement.Start == !cartesianGroupView._xAxisView()._scaleModel._getReversed())
					{
						point.x = rectangle.left;
					}
					else
					{
						point.x = rectangle.right;
					}
				}
				if (_option.position != AnnotationPosition.Center)
				{
					if (_option.position == AnnotationPosition.Outside == !cartesianGroupView._yAxisView()._scaleModel._getReversed())
					{
						dy = rectangle.height / 2;
					}
					else
					{
						dy = -rectangle.height / 2;
					}
				}
				var actualOrigin = axisView._getAcutalOrigin();
				if ((actualOrigin ?? 0) > ptValue)
				{
					dy = -dy;
				}
				point.y += dy;
			}
			// The offset is anchor minus chosen point, so the chosen box point ends exactly on the
			// anchor.
			_translate(pt.x - point.x, pt.y - point.y);
			// The default policy may still shift the label against the plot area rectangle.
			_DefaultLabelAdjustmentPolicy._defaultLabelAdjustmentPolicy().adjustLabel(this, _rectangle, cartesianGroupView._getCartesianPlotView()._getLayoutView()._getPlotAreaView()._getRectangle());
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			if (_rectangle != null)
			{
				foreach (var expression in _expressions)
				{
					expression?.render(render);
				}
			}
		}

		/// <summary>
		/// Each expression is shifted down by the height already stacked plus its own height.
		/// Heights 10 and 12 give shifts of 10 and 22 and a total height of 22, with the box at the
		/// origin.
		/// </summary>
		protected IRectangle _calculateRectangle(IRender render, List<Expression> expressions)
		{
			double width = 0;
			double height = 0;
			foreach (var expression in expressions)
			{
				if (expression != null)
				{
					expression.preview(render, this._textStyle());
					var rectangle = expression.CloneBounds();
					expression.translate(0, height + rectangle.height);
					width = Math.Max(width, rectangle.width);
					height += rectangle.height;
				}
			}
			// This aligns the _expressions field, not the list passed in.
			alignExpressions(_expressions, width);
			return new Rect(0, 0, width, height);
		}
		private IStyle _textStyle()
		{
			var option = _option.textStyle;
			var planview = _cartesianFunctionalTrendlineOverlayItemView()._cartesianTrendlineOverlayView()._getDefinition();
			var plugins = planview._plotConfigOption.plugins;
			var pluginCol = planview._pluginCollection;
			var trendlineExpressionTextStylePolicyBuilderCollection = _BuildInTrendlineExpressionTextStylePolicyBuilderCollection._defaultBuildInTrendlineExpressionTextStylePolicyBuilders();
			var trendlineExpressionTextStylePolicy = trendlineExpressionTextStylePolicyBuilderCollection._trendlineExpressionTextStylePolicy(plugins,pluginCol);
			// The style comes from a policy built from the plot's plugin options and plugin
			// collection.
			var style = trendlineExpressionTextStylePolicy._getTextStyle(option, _cartesianFunctionalTrendlineOverlayItemView());
			return style;
		}
		private void alignExpressions(List<Expression> a, double b)
		{
			foreach (var expression in a)
			{
				if (expression != null)
				{
					var expressionRect = expression.CloneBounds();
					// An expression 40 wide in a box 100 wide moves right by 30.
					expression.translate((b - expressionRect.width) / 2, 0);
				}
			}
		}
		private IPoint findDisplayPosition(IRectangle rectangle, IPoint pt, AnnotationPosition placement)
		{
			List<IPoint> candidates = null;
			List<IPoint> startPtCandidates = null;
			IPoint startPt = rectangle.center;
			if (placement == AnnotationPosition.Center)
			{
				return startPt;
			}
			// Unit steps around the centre in a fixed order. The same index in startPtCandidates
			// gives the box corner or edge midpoint in that direction.
			candidates = new List<IPoint>
			{
				new Point(startPt.x - 1, startPt.y - 1),
				new Point(startPt.x - 1, startPt.y),
				new Point(startPt.x - 1, startPt.y + 1),
				new Point(startPt.x, startPt.y + 1),
				new Point(startPt.x + 1, startPt.y + 1),
				new Point(startPt.x + 1, startPt.y),
				new Point(startPt.x + 1, startPt.y - 1),
				new Point(startPt.x, startPt.y - 1),
			};
			startPtCandidates = new List<IPoint>
			{
				new Point(rectangle.left,rectangle.top),
				new Point(rectangle.left,startPt.y),
				new Point(rectangle.left,rectangle.bottom),
				new Point(startPt.x,rectangle.bottom),
				new Point(rectangle.right,rectangle.bottom),
				new Point(rectangle.right,startPt.y),
				new Point(rectangle.right,rectangle.top),
				new Point(startPt.x,rectangle.top)
			};
			if (placement != AnnotationPosition.Inside)
			{
				// The box point facing pt, which is the radial centre, goes on the anchor, so the
				// box extends away from the centre.
				return startPtCandidates.get(findnearestPt(candidates, pt));
			}
			// For Inside, the opposite point is used instead, so the box extends toward the
			// centre.
			return findnearestCorner(startPtCandidates, findnearestPt(candidates, pt));

		}

		int findnearestPt(List<IPoint> candidates, IPoint dist)
		{
			var minLen = double.MaxValue;
			var result = 0;
			for (var i = 0; i < candidates.Count; i++)
			{
				var candidate = candidates.get(i);
				// Squared distance keeps the same order as true distance; on ties the first index
				// stays.
				var len = (dist.x - candidate.x) * (dist.x - candidate.x) + (dist.y - candidate.y) * (dist.y - candidate.y);
				if(len < minLen) 
				{
					minLen = len;
					result = i;
				}
			}

			return result;
		}

		IPoint findnearestCorner(List<IPoint> cornerCandidates, int centerIndex)
		{

			// Adding 4 modulo 8 gives the opposite direction, for example index 1 (left) maps to 5
			// (right).
			return cornerCandidates.get((centerIndex +4) %8);
		}

		protected readonly List<Expression> _expressions;

		protected readonly ITrendlineTextOption _option;

		protected IRectangle _rectangle;
	}
}
