/*
 * Side on which a control's button sits, Left (0) or Right; GetButtonRect and GetContentRect take
 * it.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum ButtonAlign
    {
        Left,
        Right
    }
}
