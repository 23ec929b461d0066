using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// Represents a pair of the color and the offset in the gradient
	/// </summary>
	public class GradientStopColor
	{
		/// <summary>
		/// Initializes a new instance of the GradientStopColor class
		/// with a value of the color and the offset
		/// </summary>
		/// <param name="color">Represents the color</param>
		/// <param name="offset">Represents the offset</param>
		public GradientStopColor(Color color, float offset)
		{
			// Offset is stored as given, without any range check.
			Color = color;
			Offset = offset;
		}

		/// <summary>
		/// Gets a value of the color
		/// </summary>
		/// <value>Represents the color</value>
		public Color Color { get; }

		/// <summary>
		/// Gets a value of the offset
		/// </summary>
		/// <value>Represents an offset</value>
		public float Offset { get; }
	}
}
