/*
 * Three chart encoding kinds with fixed numeric values: color, shape and size.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal enum EncodingType
    {
        Color = 0,
        Shape = 1,
        Size = 2,
    }
}
