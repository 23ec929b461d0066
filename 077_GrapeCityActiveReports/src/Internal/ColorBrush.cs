/*
 * Solid-color brush holding a single color that cannot change after construction. Apply writes
 * that color to both the canvas fore and back colors, so outlines and fills drawn afterwards share
 * it, and Clone makes a new brush with the same color.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Document.Section.Document;
using GrapeCity.ActiveReports.Document.Section.Document.Filters;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
#region Brush
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    sealed internal class ColorBrush : BrushEx
    {
        public ColorBrush(System.Drawing.Color color)
        {
            Color = color;
        }

        public System.Drawing.Color Color { get; private set; }

        public override object Clone() => new ColorBrush(Color);

        public void Apply(GrapeCity.ActiveReports.Document.Section.DrawCanvas drawCanvas)
        {
            drawCanvas.ForeColor = Color;
            drawCanvas.BackColor = Color;
        }
    }
#endregion
}
