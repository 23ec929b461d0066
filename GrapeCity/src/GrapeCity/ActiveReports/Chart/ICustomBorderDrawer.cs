using System.Drawing;
using GrapeCity.ActiveReports.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// A border that the user draws instead of the standard one, around the chart, a chart area,
	/// a title or a legend. The chart first asks how much room it takes, lays out inside that, and
	/// then lets it draw.
	/// </summary>
	public interface ICustomBorderDrawer
	{
		/// <summary>Returns the room the border takes on each side.</summary>
		BorderSizes MeasureBorder();

		/// <summary>Draws the border inside <paramref name="drawSpace"/> on <paramref name="canvas"/>.</summary>
		void DrawBorder(RectangleF drawSpace, Canvas canvas);
	}
}
