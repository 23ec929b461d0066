using System.Drawing;
using GrapeCity.ActiveReports.Core.Drawing.Gdi.Canvas;

namespace GrapeCity.ActiveReports.Rendering
{
	/// <summary>
	/// Extended methods for <see cref="Graphics"/> instance
	/// </summary>
  public static class GraphicsExtensions
  {
    private const int TwipsPerInch = 1440;
    private const int TwipsPerPoint = 20;
    private const float TwipsPerMillimetr = 56.692913f;

    /// <summary>
		/// Returns number of twips in one graphics unit (for example if unit type is Millimeter then it returns 56.69)
		/// </summary>
		/// <param name="g"><see cref="Graphics"/>. Cannot be null</param>
		/// <returns>Number of twips in one graphics unit</returns>
    public static float GetTwipsInUnit(this Graphics g)
    {
      // The twips-per-unit value depends on PageUnit only. PageScale is applied separately by
      // callers.
      return GdiDrawingCanvas.GetTwipsPerUnit(g, g.PageUnit);
    }

    /// <summary>
		/// Calculates actual DPI value for current <see cref="Graphics"/> instance
		/// </summary>
		/// <param name="graphics"><see cref="Graphics"/>. Cannot be null</param>
		/// <returns>Real DPI value</returns>
    public static float GetDpi(this Graphics graphics)
    {
      // Dividing the twips in one inch by the twips in one page unit gives units per inch, and
      // dividing by PageScale accounts for the scale. For example, with PageUnit Millimeter and
      // PageScale 1, the result is 1440 / 56.69 ≈ 25.4.
      return (TwipsPerInch / graphics.GetTwipsInUnit()) / graphics.PageScale;
    }
  }
}
