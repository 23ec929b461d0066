/*
 * Public delegate for the wizard navigator's StepChanged event, taking the sender and step change
 * args.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void StepChangedEventHandler(
        object sender,
        StepChangedEventArgs args);
}
