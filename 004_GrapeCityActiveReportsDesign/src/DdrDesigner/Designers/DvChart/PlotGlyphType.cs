/*
 * Kinds of glyph in the chart plot designer: eleven values, from SeriesGroup (0) to Values (10).
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal enum PlotGlyphType
    {
        SeriesGroup,
        Color,
        Shape,
        Size,
        Series,
        Category,
        Pointer,
        CustomLabel,
        Text,
        Details,
        Values
    }
}
