/*
 * Kind of designer action UI state change: show, hide or refresh.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum DesignerActionUIStateChangeType
    {
        Show,
        Hide,
        Refresh
    }
}
