/*
 * Renders a TextLayout into a System.Drawing Graphics at a given location.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Annotations
{
	using System.Drawing;
	using GrapeCity.Documents.Text;

	internal interface ITextLayoutRenderer
	{
		void Render(TextLayout tl, Graphics graphics, PointF location);
	}
}
