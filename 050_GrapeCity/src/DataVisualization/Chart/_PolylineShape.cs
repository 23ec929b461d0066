/*
 * Models an immutable polyline: an ordered point list and an optional stroke width, with hit
 * testing, intersection, equality, cloning and per-segment coordinate lists built on demand.
 * Segment i always runs from point i to point i+1, so every loop stops one short of the point
 * count. The constructor validates the width once, and clone routes back through it.
 * `_getSegmentXs` and `_getSegmentYs` share one lazy fill by `_initSegmentInfo`, which sets both
 * caches in the same pass.
 */
using GrapeCity.DataVisualization.TypeScript;
namespace GrapeCity.DataVisualization.Chart
{
	public class _PolylineShape
		: _BaseShape
		, IPolylineShape
		, IShape
		, IQueryInterface
		, IEquatable<IShape>
		, ICloneable<IShape>
		, IShapePointsAccesser
		, ISegmentHittestShape
		, ISegmentedLineShape
	{
		private readonly System.Collections.Generic.List<IPoint> _points;
		private double? _strokeWidth = default(double?);
		/// <summary>
		/// Per-segment cache: entry i holds the two x values of segment i; `_segmentYs` mirrors it
		/// for y.
		/// </summary>
		protected System.Collections.Generic.List<System.Collections.Generic.List<double>> _segmentXs = default(System.Collections.Generic.List<System.Collections.Generic.List<double>>);
		protected System.Collections.Generic.List<System.Collections.Generic.List<double>> _segmentYs = default(System.Collections.Generic.List<System.Collections.Generic.List<double>>);
		public _PolylineShape(System.Collections.Generic.List<IPoint> points, double? strokeWidth)
		{
			this._points = points.slice();
			{
				this._setStrokeWidth(strokeWidth);
			}
			this._segmentXs = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
			this._segmentYs = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
		}
		/// <summary>
		/// Callers get a fresh clone of each point, so changing them does not reach this shape;
		/// `_getPoints` returns the internal list itself.
		/// </summary>
		public System.Collections.Generic.List<IPoint> points
		{
			get
			{
				return this._points.map<IPoint, IPoint>(point => point.clone());
			}
		}
		[System.ObsoleteAttribute("The \"IPolylineShape.width\" has been deprecated; please use \"strokeWidth\" instead.")]
		public double? width
		{
			get
			{
				return this.strokeWidth;
			}
		}
		public double? strokeWidth
		{
			get
			{
				return this._strokeWidth;
			}
		}
		public System.Collections.Generic.List<IPoint> _getPoints()
		{
			return this._points;
		}
		/// <summary>
		/// Tests each segment's distance to the point against a padding derived from the stroke
		/// width; with fewer than two points there are no segments and the result is false.
		/// </summary>
		public override bool _containsInStroke(IPoint point)
		{
			for (
				var i = 0;
				i < this._points.Count - 1;
				i++
			)
			{
				if (_Util.pointToLine(this._points.get<IPoint>(i).x, this._points.get<IPoint>(i).y, this._points.get<IPoint>(i + 1).x, this._points.get<IPoint>(i + 1).y, point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth))
				{
					return true;
				}
			}
			return false;
		}
		public override bool _contains(IPoint point)
		{
			for (
				var i = 0;
				i < this._points.Count - 1;
				i++
			)
			{
				var from = this._points[i];
				var to = this._points[i + 1];
				// The bounding-box check first keeps points that lie on the line's extension but
				// outside the segment from matching.
				if (point.x >= Math.min(from.x, to.x) && point.x <= Math.max(from.x, to.x)
					&& point.y >= Math.min(from.y, to.y) && point.y <= Math.max(from.y, to.y))
				{
					// Compares the slopes from the point to each endpoint, so collinear points
					// give a near-zero difference: from (0,0), to (4,4), point (2,2) gives k = 1,
					// b = 1, diff = 0, so true.
					var k = (from.y - point.y) / (from.x - point.x);
					var b = (to.y - point.y) / (to.x - point.x);
					var diff = k - b;
					if (diff < 0.1 && diff > -0.1)
					{
						return true;
					}
				}
			}
			return false;
		}
		public override bool _intersectsWith(IShape other)
		{
			for (
				var i = 0;
				i < this._points.Count - 1;
				i++
			)
			{
				var start = this._points.get<IPoint>(i);
				var end = this._points.get<IPoint>(i + 1);
				// Only polyline-to-polyline crossings are tested; any other shape type returns
				// false on the first segment.
				if (other is _PolylineShape)
				{
					for (
						var j = 0;
						j < (other as _PolylineShape)._points.Count - 1;
						j++
					)
					{
						var otherStart = (other as _PolylineShape)._points.get<IPoint>(j);
						var otherEnd = (other as _PolylineShape)._points.get<IPoint>(j + 1);
						if (_AlgorithmUtils._isCross(start, end, otherStart, otherEnd))
						{
							return true;
						}
					}
				}
				else
				{
					return false;
				}
			}
			return false;
		}
		public override string type
		{
			get
			{
				return "Polyline";
			}
		}
		public override IQueryInterface queryInterface(string name)
		{
			switch (name)
			{
				case "IPolylineShape":
				case "IShapePointsAccesser":
				case "ISegmentHittestShape":
				case "ISegmentedLineShape":
					return this;
			}
			return base.queryInterface(name);
		}
		public override bool equalsWith(IShape other)
		{
			if (this == other)
			{
				return true;
			}
			if (other == null)
			{
				return false;
			}
			if ((other is _PolylineShape) == false)
			{
				return false;
			}
			// Stroke widths must match exactly, including both being null, before points are
			// compared.
			if ((other as _PolylineShape).strokeWidth != this.strokeWidth)
			{
				return false;
			}
			return _PointEqualityComparer._pointArrayEqualityComparer._equalsWith((other as _PolylineShape)._points, this._points);
		}
		public override IShape clone()
		{
			// The constructor runs `_setStrokeWidth` again, which accepts the width because it
			// already passed that check.
			return new _PolylineShape(this._points.map<IPoint, IPoint>(point => point.clone()), this.strokeWidth);
		}
		/// <summary>
		/// Counts segments, not distance: 3 points give 2, and an empty list gives -1.
		/// </summary>
		public virtual double _segmentLength
		{
			get
			{
				return this._points.Count - 1;
			}
		}
		/// <summary>
		/// Uses the same distance test as `_containsInStroke` but returns the index of the first
		/// matching segment, or -1 if none matches.
		/// </summary>
		public virtual double _hittest(IPoint point)
		{
			for (
				var i = 0;
				i < this._points.Count - 1;
				i++
			)
			{
				if (_Util.pointToLine(this._points.get<IPoint>(i).x, this._points.get<IPoint>(i).y, this._points.get<IPoint>(i + 1).x, this._points.get<IPoint>(i + 1).y, point.x, point.y) < _ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth))
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Connected means this shape's last point equals the other's first, or the other's last
		/// point equals this shape's first; last-to-last and first-to-first do not count.
		/// </summary>
		public bool _isConnect(ISegmentHittestShape shape)
		{
			if (!(shape is _PolylineShape))
			{
				return false;
			}
			var eic = _PointEqualityComparer._pointEqualityComparer;
			if (eic._equalsWith(this._points.get<IPoint>(this._points.Count - 1), (shape as _PolylineShape)._points.get<IPoint>(0)))
			{
				return true;
			}
			if (eic._equalsWith((shape as _PolylineShape)._points.get<IPoint>((shape as _PolylineShape)._points.Count - 1), this._points.get<IPoint>(0)))
			{
				return true;
			}
			return false;
		}
		public virtual System.Collections.Generic.List<System.Collections.Generic.List<double>> _getSegmentXs()
		{
			{
				// An empty cache with at least two points triggers the fill; with fewer points the
				// empty list is returned as is.
				if (this._segmentXs.Count == 0 && this._points.Count > 1)
				{
					this._initSegmentInfo();
				}
			}
			return this._segmentXs;
		}
		public virtual System.Collections.Generic.List<System.Collections.Generic.List<double>> _getSegmentYs()
		{
			{
				if (this._segmentYs.Count == 0 && this._points.Count > 1)
				{
					this._initSegmentInfo();
				}
			}
			return this._segmentYs;
		}
		private void _setStrokeWidth(double? strokeWidth)
		{
			// The negated test also rejects NaN, since NaN >= 0 is false; null is allowed and
			// stored as no width.
			if (strokeWidth.HasValue && !(strokeWidth.Value >= 0))
			{
				throw new RuntimeError(ErrorCode.PositiveOrZeroExpected, strokeWidth);
			}
			this._strokeWidth = strokeWidth;
		}
		protected virtual void _initSegmentInfo()
		{
			// Both caches are rebuilt together so `_getSegmentXs` and `_getSegmentYs` stay the
			// same length.
			this._segmentXs = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
			this._segmentYs = new System.Collections.Generic.List<System.Collections.Generic.List<double>>();
			for (
				var i = 0;
				i < this._points.Count - 1;
				i++
			)
			{
				var seg = new System.Collections.Generic.List<IPoint>()
				{
					this._points.get<IPoint>(i)
					, this._points.get<IPoint>(i + 1)
				}
				;
				// For points (0,0), (1,5), (3,2) this yields Xs [[0,1],[1,3]] and Ys
				// [[0,5],[5,2]].
				this._segmentXs.push(new System.Collections.Generic.List<double>[]
				{
					seg.map<double, IPoint>(point => point.x)
				});
				this._segmentYs.push(new System.Collections.Generic.List<double>[]
				{
					seg.map<double, IPoint>(point => point.y)
				});
			}
		}
	}
}
