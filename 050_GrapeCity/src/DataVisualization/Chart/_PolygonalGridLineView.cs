/*
 * Draws a gridline as a polygon whose vertices lie at `_radius` along each angle in `angles`. It
 * inherits the circle view's center and radius but replaces the outline, the hit area and the
 * drawing. `points()` supplies the vertices that `_drawView` connects, and `_hitTestShape` builds
 * a band polygon around the same vertices.
 */
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonalGridLineView : _CircleGridLineView
	{
		/// <summary>
		/// Vertex angles in radians, consumed through `Cos` and `Sin`, in the order the vertices
		/// are connected.
		/// </summary>
		List<double> angles;

		public _PolygonalGridLineView(IAxisView axisView, double tick, bool isMajor, IPoint center, double radius, double startAngle, double sweepAngle, List<double> angles)
			: base(axisView, tick, isMajor, center, radius, startAngle, sweepAngle)
		{
			this.angles = angles;
		}

        /// <summary>
        /// Maps each angle to a point on the circle. For example, angle 0 with radius 10 and center
        /// (50,50) gives (60,50). A null list gives no points.
        /// </summary>
        private List<IPoint> points()
        {
			var angles = this.angles;
			var res = new List<IPoint>();
			double rad = this._radius;
			int i = 0;
			if (angles != null)
			{
				for (; i < angles.Count; i++)
				{
					var a = angles[i];
					var cx = System.Math.Cos(a) * rad + this._center.x;
					var cy = System.Math.Sin(a) * rad + this._center.y;
					res.push(new Point(cx, cy));
				}
			}
            return res;
        }

        protected override IShape _shape()
		{
			return new _PolygonalLineShape(this._center, this._radius, this.angles, this._width);
		}

		protected override _BaseShape _hitTestShape()
		{
            var points = new List<IPoint>();
            var angles = this.angles;
            double minRadius, maxRadius;
			// The band's thickness is at least 5, split evenly inside and outside `_radius`.
			var width = this._width < 5 ? 5 : this._width;
			minRadius = this._radius - width / 2;
			maxRadius = this._radius + width / 2;
            // With two or fewer angles the polygon stays empty.
            if (angles.Count > 2)
			{
				// Outer vertices run forward and inner vertices run backward, so the outline goes
				// round the band once as a single ring without crossing itself.
				for (var i = 0; i < angles.Count; i++)
				{
					var a = angles[i];
					var cx = System.Math.Cos(a) * maxRadius + this._center.x;
					var cy = System.Math.Sin(a) * maxRadius + this._center.y;
					points.push(new Point(cx, cy));
				}
				for (var i = angles.Count - 1; i >= 0; i--)
				{
					var a = angles[i];
					var cx = System.Math.Cos(a) * minRadius + this._center.x;
					var cy = System.Math.Sin(a) * minRadius + this._center.y;
					points.push(new Point(cx, cy));
				}
			}
			return new _PolygonShape(points);
		}

		protected override void _drawView(IRender render, IRenderContext context)
		{
			render.beginTransform();
			string className;
			if (!this.isMajor)
			{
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
            var points = this.points();
			render.drawGroup(className, null, null, (render) =>
			{
				var fill = render.fill;
				// Fill is cleared so only the polygon edges are stroked; the original fill is
				// restored after drawing.
				_StyleUtility._applyFill(render, _CssColor._none());
				render.drawLines(points.map(a => a.x), points.map(a => a.y));
				_StyleUtility._applyFill(render, fill);
			});
			render.restoreTransform();
		}
	}
};
