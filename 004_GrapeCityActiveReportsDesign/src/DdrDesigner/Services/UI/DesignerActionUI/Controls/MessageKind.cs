/*
 * Severity of a user message: None (0), Warning or Error.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public enum MessageKind
    {
        None,
        Warning,
        Error
    }
}
