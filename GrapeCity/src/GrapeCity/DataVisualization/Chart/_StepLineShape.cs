/*
 * Treats a step line as a polyline whose hit testing and per-segment coordinates come from
 * separate point runs, one run per segment; the runs' x and y values are split into cached lists
 * on first request, and hit testing reports the first run lying near a point.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _StepLineShape : _PolylineShape
	{
		/// <summary>
		/// Each inner list holds one segment's points in drawing order; its count becomes
		/// _segmentLength.
		/// </summary>
		private readonly List<List<IPoint>> segmentPoints;

		public _StepLineShape(List<IPoint> points, List<List<IPoint>> segmentPoints, double? strokeWidth = null)
			: base(points, strokeWidth)
		{
			this.segmentPoints = segmentPoints;
		}

		public override List<List<double>> _getSegmentXs()
		{
			// The cache is built only when segments exist and the cache is still empty, so later
			// calls reuse it.
			if (this.segmentPoints.Count > 0 && this._segmentXs.Count == 0)
			{
				this._initSegmentInfo();
			}

			return this._segmentXs;
		}

		public override List<List<double>> _getSegmentYs()
		{
			if (this.segmentPoints.Count > 0 && this._segmentYs.Count == 0)
			{
				this._initSegmentInfo();
			}

			return this._segmentYs;
		}

		public override double _segmentLength
		{
			get
			{
				return this.segmentPoints.Count;
			}
		}

		public override double _hittest(IPoint point)
		{
			for (int i = 0; i < this._segmentLength; i++)
			{
				var points = this.segmentPoints.get(i);
				// A run of n points gives n-1 lines to test, so a single-point run is never hit.
				for (int j = 0; j < points.Count - 1; j++)
				{
					if (_Util.pointToLine(points.get(j).x, points.get(j).y, points.get(j + 1).x, points.get(j + 1).y, point.x, point.y) <
						_ShapeUtil._getAppropriateHitestPaddingBy(this.strokeWidth))
					{
						// Returns the segment index, not the index of the line inside it.
						return i;
					}
				}
			}

			return -1;
		}

		protected override void _initSegmentInfo()
		{
			// Fresh lists keep a rebuild from appending to earlier entries.
			this._segmentXs = new List<List<double>>();
			this._segmentYs = new List<List<double>>();
			for (int i = 0; i < this.segmentPoints.Count; i++)
			{
				var segmentPoints = this.segmentPoints.get(i);
				// Entry i of both caches comes from segment i.
				this._segmentXs.push(new List<double>[]
				{segmentPoints.map(point => point.x)});
				this._segmentYs.push(new List<double>[]
				{segmentPoints.map(point => point.y)});
			}
		}
	}
}
