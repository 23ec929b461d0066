/*
 * Draws a prepared TextLayout onto a GDI+ Graphics at the given location.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering
{
    using System.Drawing;
    using GrapeCity.Documents.Text;

    internal interface ITextLayoutRenderer
    {
        void Render(TextLayout tl, Graphics graphics, PointF location);
    }
}
