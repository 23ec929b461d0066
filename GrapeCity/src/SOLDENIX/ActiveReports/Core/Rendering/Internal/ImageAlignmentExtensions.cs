/*
 * Reads an image's horizontal and vertical alignment settings and turns them into ImageAlignment
 * values through StyleParser. ImageRenderer uses these values to place proportionally fitted and
 * clipped images.
 */
#nullable enable
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ImageAlignmentExtensions
    {
        /// <summary>
        /// This is an extension method, so callers write image.GetHorizontalAlignment(); the raw
        /// property value is parsed on every call and not cached.
        /// </summary>
        public static GrapeCity.ActiveReports.Rendering.ImageAlignment GetHorizontalAlignment(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage image)
        {
            return StyleParser.ParseImageAlignment(image.HorizontalAlignment);
        }

        public static GrapeCity.ActiveReports.Rendering.ImageAlignment GetVerticalAlignment(this GrapeCity.ActiveReports.Extensibility.Rendering.Components.IImage image)
        {
            return StyleParser.ParseImageAlignment(image.VerticalAlignment);
        }
    }
}
