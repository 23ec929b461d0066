/*
 * A brush holding one fixed color; Apply writes that color into a DrawCanvas as both the fore and
 * back color, so the strokes and fills drawn after it use it.
 */
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class ColorBrush : BrushEx
    {
        public ColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }

        public override object Clone()
        {
            // Returns a separate brush with the same color; Color can only be set by the
            // constructor.
            return new ColorBrush(Color);
        }

        public void Apply(DrawCanvas drawCanvas)
        {
            drawCanvas.ForeColor = Color;
            drawCanvas.BackColor = Color;
        }
    }
}
