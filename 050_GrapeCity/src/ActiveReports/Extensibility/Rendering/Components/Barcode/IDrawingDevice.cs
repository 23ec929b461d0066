using System.Drawing;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components.Barcode
{
	/// <summary>
	/// Describes a drawing device.
	/// </summary>
	public interface IDrawingDevice : ITextMeasurer, System.IDisposable
	{
		/// <summary>
		/// Fills the rectangle.
		/// </summary>
		/// <param name="bounds">The bounds.</param>
		void FillRectangle(RectangleF bounds);

		/// <summary>
		/// Fills the polygon.
		/// </summary>
		/// <param name="bounds">The bounds.</param>
		void FillPolygon(PointF[] bounds);

		/// <summary>
		/// Draws the ellipse.
		/// </summary>
		/// <param name="center">The center.</param>
		/// <param name="rx">The rx.</param>
		/// <param name="ry">The ry.</param>
		/// <param name="width">The width</param>
		void DrawEllipse(PointF center, float rx, float ry, float width);

		/// <summary>
		/// Draws the string.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="bounds">The bounds.</param>
		void DrawString(string text, RectangleF bounds);
	}
}
