using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    /// <summary>
    /// Maps the string alignment values on an image item to ImageAlignment, so the renderer can
    /// switch on enum values instead of raw style text.
    /// </summary>
    internal static class ImageAlignmentExtensions
    {
        /// <summary>
        /// Get the horizontal alignment for an IImage from ReportItem
        /// </summary>
        public static ImageAlignment GetHorizontalAlignment(this IImage image)
        {
            // Whatever StyleParsers returns for an unrecognised value falls through to the
            // renderer's default branch, which aligns left.
            return StyleParsers.ParseImageAlignment(image.HorizontalAlignment);
        }

        /// <summary>
        /// Get the vertical alignment for an IImage from ReportItem
        /// </summary>
        public static ImageAlignment GetVerticalAlignment(this IImage image)
        {
            // Top is the default in the renderer, so any value other than Middle or Bottom draws
            // from the top edge.
            return StyleParsers.ParseImageAlignment(image.VerticalAlignment);
        }
    }
}
