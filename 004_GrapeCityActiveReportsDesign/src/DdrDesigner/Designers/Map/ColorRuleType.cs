/*
 * Map color rule kinds: a color range, a color palette, or custom.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal enum ColorRuleType
    {
        ColorRange,
        ColorPalette,
        Custom
    }
}
