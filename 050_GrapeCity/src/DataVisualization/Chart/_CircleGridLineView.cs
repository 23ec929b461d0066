/*
 * Draws one circular-arc gridline at a polar-axis tick. The constructor stores the center, radius
 * and angular range. `_shape` and `_hitTestShape` build geometry from those values, and
 * `_drawView` strokes the same arc inside a styled group.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CircleGridLineView : _BaseGridLineView
	{
		/// <summary>
		/// Geometry fixed at construction. The subclass `_PolygonalGridLineView` reuses these
		/// values for its own shapes.
		/// </summary>
		protected readonly IPoint _center;
		protected readonly double _radius;
		protected readonly double _startAngle;
		protected readonly double _sweepAngle;

		public _CircleGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint center,
			double radius, double startAngle, double sweepAngle)
			: base(axisView, tick, isMajor)
		{
			this._center = center;
			this._radius = radius;
			this._startAngle = startAngle;
			this._sweepAngle = sweepAngle;
		}

		public override void _unvisualizeGridline(List<double> otherAxisLinePositions)
		{
		}

		protected override IShape _shape()
		{
			return new _ArcShape(this._center, this._radius, this._radius, this._width, this._startAngle, this._sweepAngle);
		}

		protected override _BaseShape _hitTestShape()
		{
			// Widths under 5 are raised to 5, so thin lines still have a usable hit area. For
			// example, radius 100 and width 2 give a ring between radii 97.5 and 102.5.
			var width = this._width < 5 ? 5 : this._width;
			return new _DonutShape(this._center, this._radius + width / 2, this._radius - width / 2, this._startAngle, this._sweepAngle);
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			render.beginTransform();
			string className;
			if (!this.isMajor)
			{
				// The default style is applied before the user line options, so the options can
				// override it.
				_StyleUtility._applyStyle(render, this._defaultMinorGridStyle());
				_OptionUtility._applyLineStyleOption(render, this._minorGridStyle());
				className = "gcdv-gridline-minor";
			}
			else
			{
				_StyleUtility._applyStyle(render, this._defaultMajorGridStyle());
				_OptionUtility._applyLineStyleOption(render, this._majorGridStyle());
				className = "gcdv-gridline-major";
			}
			render.drawGroup(className, null, null, (render) =>
			{
				var fill = render.fill;
				// Fill is saved and then set to none, so the donut with equal inner and outer
				// radii shows only its stroke. The saved fill is restored afterwards.
				_StyleUtility._applyFill(render, _CssColor._none());
				render.drawDonut(this._center.x, this._center.y, this._radius, this._radius, this._startAngle, this._sweepAngle);
				_StyleUtility._applyFill(render, fill);
			});
			render.restoreTransform();
		}
	}
};
