/*
 * Holds the per-corner radii used when drawing rounded rectangles, and maps section-report pen
 * styles onto GcGraphics dash styles for the drawing helpers.
 */
using GrapeCity.Documents.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
namespace GrapeCity.ActiveReports.Internal
{
    ///<summary>
    /// RoundRect Radius (TopLeft, TopRight, BottomRight, BottomLeft)
    ///</summary>
    internal class CornerRadii
    {
        /// <summary>
        /// Radii are whole units; when all four are zero, DrawRoundRect draws a plain rectangle
        /// instead of a path.
        /// </summary>
        public int TopLeft { get; set; } = 0;
        public int TopRight { get; set; } = 0;
        public int BottomRight { get; set; } = 0;
        public int BottomLeft { get; set; } = 0;
    }

    internal static class PenStyleExtensions
    {
        /// <summary>
        /// Any style value not listed, not only Solid and Transparent, also ends up as
        /// DashStyle.Solid.
        /// </summary>
        public static DashStyle ToGcDoc(this PenStyles style)
        {
            // PenStyles.Solid and PenStyles.Transparent are mapped to DashStyle.Solid
            var dashPatteren = style switch
            {
                PenStyles.Transparent or PenStyles.Solid => DashStyle.Solid,
                PenStyles.Dot => DashStyle.Dot,
                PenStyles.Dash => DashStyle.Dash,
                PenStyles.DashDot => DashStyle.DashDot,
                PenStyles.DashDotDot => DashStyle.DashDotDot,
                _ => DashStyle.Solid
            };

            return dashPatteren;
        }
    }
}
