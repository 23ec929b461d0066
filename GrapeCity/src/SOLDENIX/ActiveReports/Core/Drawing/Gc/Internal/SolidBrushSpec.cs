/*
 * Wraps one colour as a brush description and yields a drawing-library solid brush of that colour;
 * the colour is fixed at construction, so Clone and MapBrush both rebuild from it.
 */
using System.Drawing;
using GrapeCity.Documents.Drawing;
using Brush = GrapeCity.Documents.Drawing.Brush;
using SolidBrush = GrapeCity.Documents.Drawing.SolidBrush;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class SolidBrushSpec : BrushSpec
    {
        public SolidBrushSpec(Color color)
        {
            Color = color;
        }

        public Color Color { get; private set; }

        public override object Clone()
        {
            return new SolidBrushSpec(Color);
        }

        /// <summary>
        /// A solid brush does not depend on the target rectangle.
        /// </summary>
        public override Brush MapBrush(RectangleF targetRect)
        {
            return new SolidBrush(Color);
        }
    }
}
