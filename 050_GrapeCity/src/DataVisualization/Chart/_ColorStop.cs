/*
 * Holds a color string with a stop position and compares stops on both values. The comparer fields
 * reuse the element comparer when comparing arrays of stops.
 */
namespace GrapeCity.DataVisualization.Chart
{
	public class _ColorStop : IColorStop
	{
		public _ColorStop(string color, double stop)
		{
			this.color = color;
			this.stop = stop;
		}

		public string color { get; set; }
		public double stop { get; set; }

		public bool equalsWith(IColorStop other)
		{
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}

			if (other == null)
			{
				return false;
			}

			if (color != other.color)
			{
				return false;
			}

			// Stops use exact double equality, so 0.5 and 0.50000001 count as different.
			return stop == other.stop;
		}
	}

	public class _ColorStopEqualityComparer : _ObjectEqualityComparer<IColorStop>
	{
		public static readonly _ColorStopEqualityComparer _colorStopEqualityComparer = new _ColorStopEqualityComparer();
		public static readonly _ArrayEqualityComparer<IColorStop> _colorStopArrayEqualityComparer = new _ArrayEqualityComparer<IColorStop>(_colorStopEqualityComparer);
	}
}
