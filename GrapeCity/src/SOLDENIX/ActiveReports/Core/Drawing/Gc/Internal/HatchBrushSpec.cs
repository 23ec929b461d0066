/*
 * Holds a hatch pattern style with its foreground and background colours and turns them into a
 * drawing-library hatch brush when asked. The three values are set once in the constructor and
 * only read afterwards, so Clone and MapBrush both rebuild from the same state.
 */
using System.Drawing;
using GrapeCity.Documents.Drawing;
using Brush = GrapeCity.Documents.Drawing.Brush;

namespace GrapeCity.ActiveReports.Core.Drawing.Gc.Internal
{
    internal sealed class HatchBrushSpec : BrushSpec
    {
        public HatchBrushSpec(Color foreColor, Color backColor, HatchStyle style)
        {
            ForeColor = foreColor;
            BackColor = backColor;
            Style = style;
        }

        public Color ForeColor { get; private set; }
        public Color BackColor { get; private set; }
        public HatchStyle Style { get; private set; }

        public override object Clone()
        {
            return new HatchBrushSpec(ForeColor, BackColor, Style);
        }

        /// <summary>
        /// Hatch brushes ignore the target rectangle; the pattern depends only on style and
        /// colours.
        /// </summary>
        public override Brush MapBrush(RectangleF unused)
        {
            // Each call returns a new brush object built from the stored values.
            return new HatchBrush(Style)
            {
                ForeColor = ForeColor,
                BackColor = BackColor
            };
        }
    }
}
