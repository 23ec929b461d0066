/*
 * Maps report pen styles to the drawing library's dash styles; the ellipse and rounded-rectangle
 * helpers call it for every style except Double, after casting the line style through a byte.
 */
using System;
using GC = GrapeCity.Documents.Drawing;

namespace GrapeCity.ActiveReports.Internal
{
    internal static class PenStyleExtensions
    {
        /// <summary>
        /// Transparent maps to Solid here. Unknown values also fall back to Solid.
        /// </summary>
        public static GC.DashStyle ToGcDoc(this GrapeCity.ActiveReports.Document.Section.PenStyles style)
        {
            // Each dashed style maps to the dash style of the same name.
            switch (style)
            {
                // Transparent has no dash pattern of its own, so its stroke pattern matches Solid.
                case GrapeCity.ActiveReports.Document.Section.PenStyles.Transparent:
                case GrapeCity.ActiveReports.Document.Section.PenStyles.Solid:
                    return GC.DashStyle.Solid;
                case GrapeCity.ActiveReports.Document.Section.PenStyles.Dot:
                    return GC.DashStyle.Dot;
                case GrapeCity.ActiveReports.Document.Section.PenStyles.Dash:
                    return GC.DashStyle.Dash;
                case GrapeCity.ActiveReports.Document.Section.PenStyles.DashDot:
                    return GC.DashStyle.DashDot;
                case GrapeCity.ActiveReports.Document.Section.PenStyles.DashDotDot:
                    return GC.DashStyle.DashDotDot;
                // Any other value, such as one from the byte cast in the graphics helpers, ends
                // here and draws solid.
                default:
                    return GC.DashStyle.Solid;
            }
        }
    }
}
