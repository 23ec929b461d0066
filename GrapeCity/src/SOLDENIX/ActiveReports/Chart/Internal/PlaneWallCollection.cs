/*
 * Typed wrapper for PlaneWall over CollectionBase's list; Add returns the new index, and
 * IndexOfWall returns -1 for a wall that is not in the list.
 */
using System.Collections;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class PlaneWallCollection : CollectionBase
	{
		public int Add(PlaneWall anObject)
		{
			return base.List.Add((object)anObject);
		}

		public void Remove(PlaneWall wall)
		{
			base.List.Remove((object)wall);
		}

		public PlaneWall GetAt(int index)
		{
			return (PlaneWall)base.List[index];
		}

		public int IndexOfWall(PlaneWall wall)
		{
			return base.List.IndexOf((object)wall);
		}
	}
}
