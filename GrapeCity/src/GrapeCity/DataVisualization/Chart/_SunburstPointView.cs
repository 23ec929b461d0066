/*
 * Models one ring segment of a sunburst chart as a hierarchical point view, holding its center,
 * outer and inner radius, start angle and sweep. From those five values it builds a donut shape,
 * an outline sampled into xs and ys, adorner anchor points, the drawn segment and a
 * point-in-segment test. layout assigns all five values at once and then resamples the outline,
 * while each setter changes one value and calls _afterShapeChanged. Drawing and hit testing go
 * through a DisplayablePipeLine built over this view alone. Child views take this view as their
 * parent, and visibility depends on the whole ancestor chain plus the owner's visibility policy.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SunburstPointView : _BaseHierarchicalPointView<ISunburstPlotView, ISunburstPointView>, ISunburstPointView, IDisplayable
	{
		IPoint _center;
		double _radius;
		double _innerRadius;
		double _startAngle;
		double _sweep;
		readonly DisplayablePipeLine _displayablePipeLine;

		public _SunburstPointView(ISunburstPlotView plotView, ISunburstPointView parentPointView, IBaseHierarchicalPointDataModel data, IPointStyleBuilder pointStyleBuilder)
			: base(plotView, parentPointView, data, pointStyleBuilder)
		{
			// The pipeline wraps only this view, and queryInterface hands it out under the name
			// "IDisplayablePipeLine".
			this._displayablePipeLine = new DisplayablePipeLine(new IDisplayable[] { this });
		}

		public override IShape _shape()
		{
			return new _DonutShape(_center, _radius, _innerRadius, _startAngle, _sweep);
		}

		public override IQueryInterface queryInterface(string name)
		{
			if (name == "IDisplayablePipeLine")
			{
				return this._displayablePipeLine;
			}
			return base.queryInterface(name);
		}

		/// <summary>
		/// The clone has a null parent and a null style builder, and its children are not copied.
		/// Xs and ys go through ArrayExtension.slice, and the center is cloned. Each setter call
		/// fires _afterShapeChanged on the clone.
		/// </summary>
		public ISunburstPointView _clone()
		{
			var view = new _SunburstPointView(this._getPlotView() as ISunburstPlotView, null, this._getHierarchicalPointDataModel(), null);

			view._setXs(ArrayExtension.slice(this._getXs()));
			view._setYs(ArrayExtension.slice(this._getYs()));
			view._visible = this._visible;
			view._setCenter(this._getCenter().clone());
			view._setInnerRadius(_getInnerRadius());
			view._setRadius(_getRadius());
			view._setStartAngle(_getStartAngle());
			view._setSweep(_getSweep());

			return view;
		}

		public IPoint _getCenter()
		{
			return this._center;
		}

		public void _setCenter(IPoint value)
		{
			this._center = value;

			this._afterShapeChanged();
		}

		public double _getRadius()
		{
			return this._radius;
		}

		/// <summary>
		/// A null value leaves the radius unchanged and sends no change notification. The other
		/// nullable setters behave the same way.
		/// </summary>
		public void _setRadius(double? value)
		{
			if (value != null)
			{
				this._radius = (double)value;

				this._afterShapeChanged();
			}
		}

		public double _getInnerRadius()
		{
			return this._innerRadius;
		}

		public void _setInnerRadius(double? value)
		{
			if (value != null)
			{
				this._innerRadius = (double)value;

				this._afterShapeChanged();
			}
		}

		public double _getStartAngle()
		{
			return this._startAngle;
		}

		public void _setStartAngle(double? value)
		{
			if (value != null)
			{
				this._startAngle = (double)value;

				this._afterShapeChanged();
			}
		}

		public double _getSweep()
		{
			return this._sweep;
		}

		public void _setSweep(double? value)
		{
			if (value != null)
			{
				this._sweep = (double)value;

				this._afterShapeChanged();
			}
		}

		void __updateXsAndYs()
		{
			// Samples the ring between startAngle and startAngle + sweep using 200 interpolation
			// points.
			var pts = _Util.createPtsFromRadialBar(this._startAngle, this._startAngle + this._sweep, this._radius, this._innerRadius, this._center, 200);
			this._setXs(pts.InterpolatedXs);
			this._setYs(pts.InterpolatedYs);

			this._afterShapeChanged();
		}

		protected override List<IPoint> _createAdornerLocations()
		{
			double startAngle = this._getStartAngle();
			double sweep = this._getSweep();
			// A zero sweep is replaced by 1, so the step below is never zero and the loops always
			// advance.
			if (sweep == 0)
			{
				sweep = 1;
			}

			// The step splits the sweep into up to three parts. A sweep of 6 gives step 2 and
			// outer angles start, +2, +4, +6. A sweep of 3 gives step 1.5 and three angles. A
			// sweep of 1 gives step 1 and two angles.
			double step = sweep;
			if (sweep > 4)
			{
				step = sweep / 3.0;
			}
			else if (sweep > 2)
			{
				step = sweep / 2.0;
			}

			var center = this._getCenter();
			double radius = this._getRadius();
			List<IPoint> result = new List<IPoint>();
			for (double angle = startAngle; angle <= startAngle + sweep; angle += step)
			{
				result.push(new Point(
					center.x + Math.cos(angle) * radius,
					center.y + Math.sin(angle) * radius));
			}

			double innerRadius = this._getInnerRadius();
			// With no inner radius, the center is added once in place of an inner arc.
			if (innerRadius == 0)
			{
				result.push(center.clone());
			}
			else
			{
				for (double angle = startAngle; angle <= startAngle + sweep; angle += step)
				{
					result.push(new Point(
						center.x + Math.cos(angle) * innerRadius,
						center.y + Math.sin(angle) * innerRadius));
				}
			}

			return result;
		}

		protected override IHierarchicalPointView _createChildView(IBaseHierarchicalPointDataModel dataModel)
		{
			return new _SunburstPointView(_ownerView, this, dataModel, null);
		}

		/// <summary>
		/// Assigns the fields directly rather than through the setters. This way only the single
		/// notification in __updateXsAndYs fires.
		/// </summary>
		public void layout(IPoint center, double radius, double innerRadius, double startAngle, double sweep)
		{
			this._center = center;
			this._radius = radius;
			this._innerRadius = innerRadius;
			this._startAngle = startAngle;
			this._sweep = sweep;
			this.__updateXsAndYs();
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			// The style is applied inside a transform that is restored after the pipeline flush,
			// so it does not leak to later drawing.
			render.beginTransform();
			var style = this._calculateStyle(context);
			_StyleUtility._applyStyle(render, style);
			_applyDataPointExternalStyle(render);
			this._displayablePipeLine._flush(render, context);
			render.restoreTransform();
		}

		public void _draw(IRender render, IRenderContext context)
		{
			var x = _getCenter().x;
			var y = _getCenter().y;
			// The scale pushes the outer radius out and the inner radius in by half of (_scale -
			// 1) each. With _scale 1.2, a radius of 100 becomes 110 and an inner radius of 50
			// becomes 45. A _scale of 1 leaves both unchanged.
			var r = _getRadius() * ((_scale - 1) / 2 + 1);
			var r2 = _getInnerRadius() * (1 - (_scale - 1) / 2);
			var a1 = _getStartAngle();
			var a2 = _getSweep();
			IBorderRadiusOption borderRadius = null;
			var path = _PathUtility._buildDonutSegmentWithBorderRadius(x, y, r, r2, a1, a2, borderRadius);
			var direction = this._getDefinition()._plotConfigOption.gradientFillDirection;

			// The gradient path runs only for a non-default direction and a radial gradient fill.
			// Its color stops are remapped over the radius span, starting at r2 for InnerRadius
			// and at 0 otherwise, and ending at r. Fill opacity is read before the fill is
			// replaced and then set again.
			if (direction != null && direction != GradientFillDirection.Default && (render.fill != null) && (render.fill is _RadialGradientColor))
			{
				render.beginTransform();

				var colorStops = (render.fill as _RadialGradientColor).colorStops;
				var hasInnerRadius = direction == GradientFillDirection.InnerRadius;
				var newColorStops = _GradientColorUtility._calcColorStopWithRadius(colorStops, hasInnerRadius ? r2 : 0, r);
				var newCenter = new Point(0.5, 0.5);
				var newRadius = 0.5;
				var newFill = new _RadialGradientColor(newCenter, newRadius, newCenter, newRadius, newColorStops);
				var fillOpacity = render.fillOpacity;

				render.fill = newFill;
				render.fillOpacity = fillOpacity;

				// When the inner and outer radii are equal and the sweep covers a full circle, the
				// donut is drawn directly.
				if (r == r2 && a2 >= _Utility._PI2)
				{
					render.drawDonut(x, y, r, r2, a1, a2, null, null);
				}
				else
				{
					// Otherwise the gradient is painted as an unstroked ellipse of radius r,
					// clipped to the segment region. The fill is then cleared so that the outline
					// drawn afterwards keeps its stroke without painting over the gradient.
					IRegion clipRegion = path != null
						? RegionBuilder.defaultRegionBuilder.buildPathRegion(path)
						: RegionBuilder.defaultRegionBuilder.buildPathRegion(_PathBuilder._defaultPathBuilder._buildDonutSegment(x, y, r, r2, a1, a2));

					render.beginTransform();
					render.stroke = _CssColor.NoneColor();
					render.drawEllipse(x, y, r, r, clipRegion, null);
					render.restoreTransform();
					render.fill = _CssColor.NoneColor();

					if (path != null)
					{
						render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
					}
					else
					{
						render.drawDonut(x, y, r, r2, a1, a2, null, null);
					}
				}

				render.restoreTransform();
			}
			else if (path != null)
			{
				// 圆环圆角
				render.drawPath(path, PathFillType.Nonzero, LineCap.Butt, LineJoin.Miter, null, null);
			}
			else
			{
				// 常规圆环
				render.drawDonut(_getCenter().x, _getCenter().y, r, r2, _getStartAngle(), _getSweep(), null, null);
			}
		}

		public bool _contains(IPoint point)
		{
			var x = point.x - this._getCenter().x;
			var y = point.y - this._getCenter().y;
			var d2 = x * x + y * y;
			var r12 = this._getInnerRadius() * this._getInnerRadius();
			var r22 = this._getRadius() * this._getRadius();

			// The radial test compares squared distances, so no square root is taken.
			if (d2 >= r12 && d2 <= r22)
			{
				// a2 is half the sweep in degrees, and a1 is the segment's middle angle. A point
				// lies inside when its angle is within a2 of a1. With start 0 and sweep π/2, a2 =
				// 45 and a1 = 45, so a point at 30° gives |45 − 30| = 15, which is within 45, and
				// the test is true.
				double a2 = _getSweep() * 90 / Math.PI;
				var a1 = GeometryUtils.NormalizeAngle(_getStartAngle() * 180 / Math.PI + a2);
				var a0 = Math.atan2(y, x) * 180 / Math.PI;
				if (Math.abs(GeometryUtils.NormalizeAngle(a1 - a0)) <= a2)
				{
					return true;
				}
			}
			return false;
		}

		public bool _cutOff()
		{
			// Always reports false.
			return false;
		}

		public override IDataLabelView _createDataLabelView(IPlotConfigTextOption option)
		{
			var dlContent = this._dataLabel();
			// No label content means no data label view is created.
			return dlContent != null ? new _SunburstDataLabelView(this, dlContent, option) : null;
		}

		public override HitTestResult _hitTest(IPoint point, int currentZLevel, IPrediction<HitTestResult> prediction)
		{
			if (this._zLevel == currentZLevel)
			{
				// At the matching z-level, a visible segment containing the point returns its own
				// result. If the prediction rejects that result, null is returned without
				// consulting the base class. Other z-levels always yield null.
				if (_isVisible() && this._displayablePipeLine.contains(point))
				{
					var result = new HitTestResult(point, this, this, ElementType.DataPoint, null);
					if (prediction == null || prediction.predicate(result))
					{
						return result;
					}
					return null;
				}

				return base._hitTest(point, currentZLevel, prediction);
			}

			return null;
		}

		bool _isAllowedByVisibilityPolicy()
		{
			var policy = this._ownerView._getPointVisibilityPolicy();
			if (policy != null && !policy._shouldVisible(this))
			{
				return false;
			}
			return true;
		}

		public ISunburstPointView _getParentPointView()
		{
			return this._parentPointView;
		}

		/// <summary>
		/// Visits this view first, then each child's subtree in order (pre-order).
		/// </summary>
		public void _traversePointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, TContext context)
		{
			callback.Invoke(this, context);
			foreach (var child in this._children)
			{
				(child as ISunburstPointView)._traversePointView<TContext>(callback, context);
			}
		}

		/// <summary>
		/// Visits children last-to-first, each subtree fully, and calls back on this view only
		/// after all of them (post-order).
		/// </summary>
		public void _deepLastTraversePointView<TContext>(ITraverseViewCallBack<ISunburstPointView, TContext> callback, TContext context)
		{
			foreach (var child in this._children.slice().reverse())
			{
				(child as ISunburstPointView)._deepLastTraversePointView<TContext>(callback, context);
			}
			callback.Invoke(this, context);
		}

		public override bool _isVisible()
		{
			// A hidden ancestor hides this view. The check recurses up the parent chain before the
			// visibility policy and the base flag are consulted.
			if (this._parentPointView != null)
			{
				if (!this._parentPointView._isVisible())
				{
					return false;
				}
			}

			if (!this._isAllowedByVisibilityPolicy())
			{
				return false;
			}

			return base._isVisible();
		}
	}
}
