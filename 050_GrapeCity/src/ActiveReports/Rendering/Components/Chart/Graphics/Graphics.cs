using System.Drawing;

namespace GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics
{
    /// <summary>
    /// Values are implicit from zero, so reordering members changes them. Public, as the older
    /// chart's public Backdrop uses it; None (no backdrop set) comes last and draws as Transparent.
    /// </summary>
    public enum BackdropStyle {	Transparent, Solid, Gradient, Pattern, Picture, None};
    public enum AntiAliasMode {	Auto, None, Graphics, Text, Both };
    internal enum FillStyleType {	FromFillStyle, LinearBrush, PathGradientBrush };
}
