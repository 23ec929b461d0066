using System.Drawing;

namespace GrapeCity.ActiveReports.Drawing
{
	/// <summary>
	/// GradientStopColor
	/// </summary>
	public class GradientStopColor
	{
		/// <summary>
		/// GradientStopColor
		/// </summary>
		/// <param name="color">Stop color.</param>
		/// <param name="offset">Stop offset.</param>
		public GradientStopColor(Color color, float offset)
		{
			this.Color = color;
			this.Offset = offset;
		}

		/// <summary>
		/// GradientStopColor
		/// </summary>
		public Color Color { get; }

		/// <summary>
		/// GradientStopColor
		/// </summary>
		public float Offset { get; }
	}
}
