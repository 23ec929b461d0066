/*
 * Region tagged PolygonRegion that keeps a list of points. Equality accepts only another
 * IPolygonRegion and hands both point lists to the shared point-array comparer.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _PolygonRegion : IPolygonRegion, IRegion, IEquatable<IRegion>
	{
		private readonly RegionType _type;
		private readonly List<IPoint> _points;

		public _PolygonRegion(List<IPoint> points)
		{
			this._type = RegionType.PolygonRegion;
			// The caller's list is stored by reference, not copied, so later changes to that list
			// show in this region and in its equality result.
			this._points = points;
		}

		public RegionType type
		{
			get
			{
				return this._type;
			}
		}

		public List<IPoint> points
		{
			get
			{
				return this._points;
			}
		}

		public bool equalsWith(IRegion other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (!(other is IPolygonRegion)) return false;
			IPolygonRegion otherPolygon = other as IPolygonRegion;
			// Point-by-point comparison is left to the shared comparer.
			return _PointEqualityComparer._pointArrayEqualityComparer.
				_equalsWith(this.points, otherPolygon.points);
		}
	}
}
