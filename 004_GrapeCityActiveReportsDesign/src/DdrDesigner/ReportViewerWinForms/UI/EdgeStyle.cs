/*
 * Border style passed to DrawBorder, None or Default.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum EdgeStyle
    {
        None,
        Default
    }
}
