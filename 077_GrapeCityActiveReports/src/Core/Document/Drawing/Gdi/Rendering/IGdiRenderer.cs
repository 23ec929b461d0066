/*
 * Renders onto a GDI+ Graphics at a location, told whether it is printing and whether in
 * evaluation mode.
 */
namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gdi.Rendering
{
    using System.Drawing;

    internal interface IGdiRenderer
    {
        void Render(Graphics graphics, PointF location, bool printing, bool evaluation);
    }
}
