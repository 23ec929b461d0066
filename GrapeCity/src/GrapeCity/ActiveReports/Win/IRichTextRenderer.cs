/*
 * Draws rich text into a Graphics at a location and width, between two vertical positions.
 */
using System.Drawing;

namespace GrapeCity.ActiveReports.Win
{
	public interface IRichTextRenderer
	{
		void Render ( System.Drawing.Graphics g, System.Drawing.PointF Location, float width, float startPosY, float endPosY );
	}
}
