using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics
{
    /// <summary>
    /// Values are implicit from zero, so reordering members changes them.
    /// </summary>
    internal enum BackdropStyle {	Transparent, Solid, Gradient, Pattern, Picture};
    internal enum AntiAliasMode {	Auto, None, Graphics, Text, Both };
    internal enum FillStyleType {	FromFillStyle, LinearBrush, PathGradientBrush };
}
