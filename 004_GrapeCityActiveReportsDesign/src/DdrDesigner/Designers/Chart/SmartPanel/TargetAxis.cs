/*
 * Selects one of two axes, X (value 0) or Y (value 1).
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    internal enum TargetAxis
    {
        X,
        Y
    }
}
