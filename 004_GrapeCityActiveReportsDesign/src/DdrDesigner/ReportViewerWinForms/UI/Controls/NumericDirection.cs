/*
 * Direction of a numeric step, Up (0) or Down (1).
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
    internal enum NumericDirection
    {
        Up,
        Down
    }
}
