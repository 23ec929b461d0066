/*
 * Region tagged UnionRegion that combines a list of other regions, which may themselves be unions.
 * Equality accepts only another IUnionRegion and passes both lists to the shared region-array
 * comparer.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	public class _UnionRegion : IUnionRegion, IRegion, IEquatable<IRegion>
	{
		private readonly RegionType _type;
		private readonly List<IRegion> _regions;

		public _UnionRegion(List<IRegion> regions)
		{
			this._type = RegionType.UnionRegion;
			// The caller's list is kept by reference, so later edits to it change this union.
			this._regions = regions;
		}

		public RegionType type
		{
			get
			{
				return this._type;
			}
		}

		public List<IRegion> regions
		{
			get
			{
				return this._regions;
			}
		}

		public bool equalsWith(IRegion other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			if (!(other is IUnionRegion)) return false;
			IUnionRegion otherUnion = other as IUnionRegion;
			// List comparison, including how member regions are matched, is left to the shared
			// comparer.
			return _RegionEqualityComparer._regionArrayEqualityComparer.
				_equalsWith(this.regions, otherUnion.regions);
		}
	}
}
