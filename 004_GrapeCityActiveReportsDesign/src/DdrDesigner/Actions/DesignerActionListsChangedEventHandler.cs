/*
 * Handler signature for a change in designer action lists; EditorBrowsable Never hides it from
 * editor member lists.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Actions
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public delegate void DesignerActionListsChangedEventHandler(object sender, DesignerActionListsChangedEventArgs e);
}
