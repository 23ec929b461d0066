/*
 * Renders at a location into a System.Drawing Graphics, taking printing and evaluation flags.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System.Drawing;

	internal interface IPrintableRenderer
	{
		void Render(Graphics graphics, PointF location, bool printing, bool evaluation);
	}
}
