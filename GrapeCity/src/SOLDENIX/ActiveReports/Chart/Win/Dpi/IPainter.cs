/*
 * Draws into bounds given the selected, focused and enabled flags.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using System.Drawing;

	internal interface IPainter
	{
		void Draw(Graphics graphics, Rectangle bounds, bool selected, bool focused, bool enabled);
	}
}
