/*
 * Public delegate raised for designer action UI state changes, taking the sender and change args.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void DesignerActionUIStateChangeEventHandler(
        object sender,
        DesignerActionUIStateChangeEventArgs e);
}
