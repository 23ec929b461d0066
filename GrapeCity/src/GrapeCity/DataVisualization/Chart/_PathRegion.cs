/*
 * Wraps an IPath as a region tagged PathRegion. Equality requires the other region to be an
 * IPathRegion and then leaves the decision to the path's own equalsWith.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _PathRegion : IPathRegion, IRegion, IEquatable<IRegion>
	{
		private readonly RegionType _type;
		private readonly IPath _path;

		public _PathRegion(IPath path)
		{
			this._type = RegionType.PathRegion;
			this._path = path;
		}

		public RegionType type
		{
			get
			{
				return this._type;
			}
		}

		public IPath path
		{
			get
			{
				return this._path;
			}
		}

		public bool equalsWith(IRegion other)
		{
			if (other == null) return false;
			// Same instance is equal at once, before any path comparison runs.
			if (ReferenceEquals(this, other)) return true;
			if (!(other is IPathRegion)) return false;
			IPathRegion otherPath = other as IPathRegion;
			return this.path.equalsWith(otherPath.path);
		}
	}
}
