/*
 * A six-point funnel segment outline (top edge, neck on each side, bottom edge) with geometry
 * helpers for chart layout and hit testing. points lists the corners in outline order, and the
 * constructor takes its arguments in that same order, so transformed point lists can be fed
 * straight back into it. xs and ys project that list, and _rectangle, center and contains are
 * built on them. Each getter rebuilds its list, so callers get a new list on every access.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using F = GrapeCity.DataVisualization.TypeScript.Functions;

namespace GrapeCity.DataVisualization.Chart
{
	public class _FunnelPolygon:ICloneable<_FunnelPolygon>
	{
		/// <summary>
		/// Parameter order follows the outline order used by points, not the order of the
		/// assignments below.
		/// </summary>
		public _FunnelPolygon(IPoint leftTop, IPoint rightTop, IPoint rightNeck, IPoint rightBottom, IPoint leftBottom, IPoint leftNeck)
		{
			this.leftTop = leftTop;
			this.rightTop = rightTop;
			this.leftNeck = leftNeck;
			this.rightNeck = rightNeck;
			this.leftBottom = leftBottom;
			this.rightBottom = rightBottom;
		}
		private IPoint _leftTop;
		public IPoint leftTop 
		{
			get 
			{
				return this._leftTop;
			}
			private set 
			{
				this._leftTop = value;
			}
		}
		private IPoint _rightTop;
		public IPoint rightTop 
		{
			get 
			{
				return this._rightTop;
			}
			private set 
			{
				this._rightTop = value;
			}
		}
		private IPoint _leftNeck;
		public IPoint leftNeck 
		{
			get 
			{
				return this._leftNeck;
			}
			private set 
			{
				this._leftNeck = value;
			}
		}
		private IPoint _rightNeck;
		public IPoint rightNeck 
		{
			get 
			{
				return this._rightNeck;
			}
			private set 
			{
				this._rightNeck = value;
			}
		}
		private IPoint _leftBottom;
		public IPoint leftBottom 
		{
			get 
			{
				return this._leftBottom;
			}
			private set 
			{
				this._leftBottom = value;
			}
		}
		private IPoint _rightBottom;
		public IPoint rightBottom 
		{
			get 
			{
				return this._rightBottom;
			}
			private set 
			{
				this._rightBottom = value;
			}
		}
		/// <summary>
		/// Returns a new polygon and leaves this one unchanged, or null when either factor is NaN.
		/// The axis runs from the midpoint of the top edge to the midpoint of the bottom edge. The
		/// scale sits between a rotation by that axis's angle from vertical and its reverse, so a
		/// tilted funnel scales along its own axis. The final translation moves the transformed
		/// centre back onto centerAll. With sx = sy = 2, the centre stays fixed and every corner
		/// ends up twice as far from it.
		/// </summary>
		public _FunnelPolygon scale(double sx, double sy) 
		{
			if(F.isNaN(sx))
			{
				return null;
			}
			if(F.isNaN(sy))
			{
				return null;
			}
			var center0 = new Point((this.leftTop.x + this.rightTop.x)/2.0, (this.leftTop.y + this.rightTop.y)/2.0);
			var center1 = new Point((this.leftBottom.x + this.rightBottom.x)/2.0, (this.leftBottom.y + this.rightBottom.y)/2.0);
			var centerAll = new Point((center0.x + center1.x)/2.0, (center0.y + center1.y)/2.0);
			var angle = Vector.angle(Vector.pointSub(center1, center0), Vector.vertical());
			var matrix = new Matrix();
			matrix.rotate(angle);
			matrix.scale(sx, sy);
			matrix.rotate(-angle);
			var newCenter = _MatrixUtility._transformPoint(matrix, centerAll);
			matrix.translate(centerAll.x - newCenter.x, centerAll.y - newCenter.y);
			// The indices 0 to 5 come back in points order, which matches the constructor's
			// parameter order.
			var newPoints = _MatrixUtility._transformPoints(matrix, points);
			return new _FunnelPolygon(newPoints[0], newPoints[1], newPoints[2], newPoints[3], newPoints[4], newPoints[5]);
		}
		public double topWidth()
		{
			return _ShapeUtil.DisPointToPoint(this.leftTop, this.rightTop);
		}
		public double bottomWidth()
		{
			return _ShapeUtil.DisPointToPoint(this.leftBottom, this.rightBottom);
		}

		public List<IPoint> points 
		{
			get 
			{
				return new List<IPoint>()
				{
					this.leftTop,
					this.rightTop,
					this.rightNeck,
					this.rightBottom,
					this.leftBottom,
					this.leftNeck,
				};
			}
		}
		/// <summary>
		/// Axis-aligned bounding box of all six corners. A tilted funnel's box can be larger than
		/// the shape itself.
		/// </summary>
		public IRectangle _rectangle()
		{
			var minX = Math.min(ArrayExtension.toArray(xs));
			var minY = Math.min(ArrayExtension.toArray(ys));
			var width = Math.max(ArrayExtension.toArray(xs)) - minX;
			var height = Math.max(ArrayExtension.toArray(ys)) - minY;
			return new Rect(minX, minY, width, height);
		}
		public List<double> xs
		{
			get
			{
				return ArrayExtension.map<double, IPoint>(points, a => a.x);
			}
		}
		public List<double> ys
		{
			get
			{
				return ArrayExtension.map<double, IPoint>(points, a => a.y);
			}
		}
		/// <summary>
		/// Centre of the bounding box, not of the funnel axis that scale uses.
		/// </summary>
		public IPoint center
		{
			get
			{
				return _rectangle().center;
			}
		}
		public bool contains(IPoint point) 
		{
			// The point test runs against the full six-corner outline, including the neck points.
			if (_Util.IsPointInPolygon2(point, this.xs, this.ys)) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Compares corner by corner in a fixed order and stops at the first mismatch. The same
		/// instance returns true before any corner is read.
		/// </summary>
		public bool equalsWith(_FunnelPolygon shape) 
		{
			if((object)this == (object)shape)
			{
				return true;
			}
			if(!leftTop.equalsWith(shape.leftTop))
			{
				return false;
			}
			if(!rightTop.equalsWith(shape.rightTop))
			{
				return false;
			}
			if(!leftNeck.equalsWith(shape.leftNeck))
			{
				return false;
			}
			if(!rightNeck.equalsWith(shape.rightNeck))
			{
				return false;
			}
			if(!leftBottom.equalsWith(shape.leftBottom))
			{
				return false;
			}
			return rightBottom.equalsWith(shape.rightBottom);
		}
		/// <summary>
		/// Clones each corner, so the copy does not share point objects with this polygon.
		/// </summary>
		public _FunnelPolygon clone() 
		{
			return new _FunnelPolygon(this.leftTop.clone(), this.rightTop.clone(), this.rightNeck.clone(), this.rightBottom.clone(), this.leftBottom.clone(), this.leftNeck.clone());
		}
	}
}
