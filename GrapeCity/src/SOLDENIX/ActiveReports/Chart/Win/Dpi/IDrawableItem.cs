/*
 * Draws the item at an index into bounds with a selected flag, and is notified through Picked.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	using System.Drawing;

	internal interface IDrawableItem
	{
		void DrawItem(Graphics graphics, Rectangle bounds, int index, bool selected);
		void Picked();
	}
}
