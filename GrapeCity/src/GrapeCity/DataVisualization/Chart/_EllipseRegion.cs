/*
 * Stores an ellipse as a center and two radii fixed at construction, and compares it by value with
 * other regions.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _EllipseRegion : IEllipseRegion
	{
		private readonly RegionType _type;
		private readonly double _cx;
		private readonly double _cy;
		private readonly double _rx;
		private readonly double _ry;

		public RegionType type => this._type;

		public double cx => this._cx;

		public double cy => this._cy;

		public double rx => this._rx;

		public double ry => this._ry;

		public _EllipseRegion(double cx, double cy, double rx, double ry)
		{
			this._type = RegionType.EllipseRegion;
			this._cx = cx;
			this._cy = cy;
			this._rx = rx;
			this._ry = ry;
		}

		public bool equalsWith(IRegion other)
		{
			if (other == null)
			{
				return false;
			}

			if (this == other)
			{
				return true;
			}
			else
			{
				// The type tag is checked before the cast, so another kind of region is rejected
				// early. The later is-check still rejects an object that reports the ellipse type
				// without implementing IEllipseRegion.
				if (type != other.type)
				{
					return false;
				}

				var region = other as IEllipseRegion;
				if (other is IEllipseRegion)
				{
					// Comparison is exact, so values that differ only by rounding count as
					// different.
					if (cx != region.cx || cy != region.cy || rx != region.rx || ry != region.ry)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
				else
				{
					return false;
				}
			}
		}
	}
}
