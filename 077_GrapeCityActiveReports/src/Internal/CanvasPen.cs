/*
 * Holds pen settings as plain auto-properties and passes some of them on to a DrawCanvas. Clone
 * copies every property into a new instance; the new DashPattern refers to the same array. Apply
 * sets the canvas foreground colour, a transparent background, a converted dash style and a scaled
 * width. The caps, join, alignment and dash pattern are not passed to the canvas.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Document.Section;


namespace GrapeCity.ActiveReports.Internal
{
    [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
    internal sealed class CanvasPen: PenEx
    {
        public override Color Color { get; set; }

        public override float Width { get; set; }

        public override PenStyleEx DashStyle { get; set; }
        public override PenAlignment Alignment { get; set; }
        public override LineCap StartCap { get; set; }
        public override LineCap EndCap { get; set; }
        public override DashCap DashCap { get; set; }
        public override LineJoin LineJoin { get; set; }
        public override float[] DashPattern { get; set; }

        /// <inheritdoc />
        public override object Clone()
        {
            return new CanvasPen
            {
                Color = Color,
                Width = Width,
                DashStyle = DashStyle,
                Alignment = Alignment,
                StartCap = StartCap,
                EndCap = EndCap,
                DashCap = DashCap,
                LineJoin = LineJoin,
                DashPattern = DashPattern
            };
        }

        /// <summary>
        /// Apply only sets canvas state, so it affects what the canvas draws after this call. Width
        /// is divided by ten and truncated to a short: a width of 25 becomes 2, and any width below
        /// 10 becomes 0.
        /// </summary>
        public void Apply(DrawCanvas canvas)
        {
            canvas.ForeColor = Color;
            canvas.BackColor = System.Drawing.Color.Transparent;
            canvas.PenStyle = Convert(DashStyle);
            canvas.PenWidth = (short)(Width / 10);
        }

        /// <summary>
        /// Maps each of the five listed dash styles to the canvas style of the same name. Any other
        /// value throws NotSupportedException, with the style's name as the message.
        /// </summary>
        private static PenStyles Convert(PenStyleEx style)
        {
            switch (style)
            {
                case PenStyleEx.Dash:
                    return PenStyles.Dash;
                case PenStyleEx.DashDot:
                    return PenStyles.DashDot;
                case PenStyleEx.DashDotDot:
                    return PenStyles.DashDotDot;
                case PenStyleEx.Dot:
                    return PenStyles.Dot;
                case PenStyleEx.Solid:
                    return PenStyles.Solid;
            }
            throw new NotSupportedException(style.ToString());
        }
    }
}
