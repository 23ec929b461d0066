/*
 * Represents the intersection of a list of regions, keeping the caller's list by reference. It
 * compares with another intersection by delegating to the shared region array comparer.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _IntersectionRegion : IIntersectionRegion
	{
		private readonly RegionType _type;
		private readonly List<IRegion> _regions;

		public RegionType type => this._type;

		public List<IRegion> regions => this._regions;

		public _IntersectionRegion(List<IRegion> regions)
		{
			this._type = RegionType.IntersectionRegion;
			this._regions = regions;
		}

		public bool equalsWith(IRegion other)
		{
			if (this == other)
			{
				return true;
			}
			else
			{
				if (other == null)
				{
					return false;
				}

				if (other is IIntersectionRegion)
				{
					var region = other as IIntersectionRegion;
					// Only the interface is checked here, not the type tag. Member order and
					// length rules come from the array comparer.
					return _RegionEqualityComparer._regionArrayEqualityComparer._equalsWith(this.regions, region.regions);
				}
				else
				{
					return false;
				}
			}
		}
	}
}
