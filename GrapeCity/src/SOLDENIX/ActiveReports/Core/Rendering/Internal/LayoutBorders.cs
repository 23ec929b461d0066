/*
 * Resolves the border width, style and colour of each side from a layout area's style once, at
 * construction, and exposes them through the IBorders properties. Each side's style and colour
 * lookup receives the style's default value as a fallback. Widths are looked up per side with no
 * default passed.
 */
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal sealed class LayoutBorders : IBorders
    {
        public LayoutBorders(ILayoutArea area)
        {
            // All twelve values are taken from this one style object during construction, and none
            // is recomputed afterwards.
            IStyle style = area.GetStyle();
            LeftBorderWidth = StyleExtensions.GetBorderWidth(style, BorderType.Left);
            TopBorderWidth = StyleExtensions.GetBorderWidth(style, BorderType.Top);
            RightBorderWidth = StyleExtensions.GetBorderWidth(style, BorderType.Right);
            BottomBorderWidth = StyleExtensions.GetBorderWidth(style, BorderType.Bottom);
            // The default border style is resolved once and passed to each side's lookup as its
            // fallback.
            string defaultStyle = StyleExtensions.GetDefaultBorderStyle(style);
            LeftBorderStyle = StyleExtensions.GetBorderStyle(style, BorderType.Left, defaultStyle);
            TopBorderStyle = StyleExtensions.GetBorderStyle(style, BorderType.Top, defaultStyle);
            RightBorderStyle = StyleExtensions.GetBorderStyle(style, BorderType.Right, defaultStyle);
            BottomBorderStyle = StyleExtensions.GetBorderStyle(style, BorderType.Bottom, defaultStyle);
            // Colours use the style's DefaultBorderColor as their fallback and are kept as
            // strings.
            string defaultColor = style.DefaultBorderColor;
            LeftBorderColor = StyleExtensions.GetBorderColorAsString(style, BorderType.Left, defaultColor);
            TopBorderColor = StyleExtensions.GetBorderColorAsString(style, BorderType.Top, defaultColor);
            RightBorderColor = StyleExtensions.GetBorderColorAsString(style, BorderType.Right, defaultColor);
            BottomBorderColor = StyleExtensions.GetBorderColorAsString(style, BorderType.Bottom, defaultColor);
        }


        /// <summary>
        /// Setters are private and only the constructor assigns them, so an instance does not
        /// change after it is built.
        /// </summary>
        public Length LeftBorderWidth { get; private set; }
        public Length TopBorderWidth { get; private set; }
        public Length RightBorderWidth { get; private set; }
        public Length BottomBorderWidth { get; private set; }
        public string LeftBorderStyle { get; private set; }
        public string TopBorderStyle { get; private set; }
        public string RightBorderStyle { get; private set; }
        public string BottomBorderStyle { get; private set; }
        public string LeftBorderColor { get; private set; }
        public string TopBorderColor { get; private set; }
        public string RightBorderColor { get; private set; }
        public string BottomBorderColor { get; private set; }
    }
}
