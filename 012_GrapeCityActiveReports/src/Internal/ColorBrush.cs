/*
 * Wraps one color as a cloneable BrushEx that can be applied to a DrawCanvas.
 */
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using System.Drawing;
using System.ComponentModel;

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

        override public object Clone()
        {
            return new ColorBrush(Color);
        }

        /// <summary>
        /// Sets foreground and background to the same color.
        /// </summary>
        public void Apply(DrawCanvas canvas)
        {
            canvas.ForeColor = Color;
            canvas.BackColor = Color;
        }

    }
}
