using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	///  Two coordinate values are equal if they are referencing to equal value.
	/// </summary>
	public class _CoordinateValueEqualityComparer: IEqualityComparer<ICoordinateValue>
	{
		public static readonly _CoordinateValueEqualityComparer _coordinateValueEqualityComparer = new _CoordinateValueEqualityComparer();
		public bool _equalsWith(/** @type {ICoordinateValue} */ ICoordinateValue a, /** @type {ICoordinateValue} */ ICoordinateValue b)
		{
			if (a == null)
			{
				return b == null;
			}
			if (b == null)
			{
				return false;
			}
			// A centred value and a non-centred one fall through to the x/y comparison. There the
			// centred value's NaN never compares equal.
			if (a._center())
			{
				if (b._center())
				{
					return true;
				}
			}
			// Two non-centred values that both hold NaN are also unequal.
			return a.x == b.x && a.y == b.y;
		}
	}
}
