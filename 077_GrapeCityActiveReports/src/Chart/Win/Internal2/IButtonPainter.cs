/*
 * Draws a button into a rectangle, given its enabled, pressed and hot states.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	using System.Drawing;

	internal interface IButtonPainter
	{
		void Draw( Graphics g, Rectangle rect, bool enabled, bool pressed, bool hot);
	}
}
