/*
 * Declares two callback signatures: one receives only the CustomPropertyPane that raised it, the
 * other a sender and PanelStateEventArgs.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
    using GrapeCity.ActiveReports.Chart.Win.Editors;
    using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;

    internal delegate void CustomPropertyPaneHandler(CustomPropertyPane sender);

    internal delegate void PaneEventHandler(object sender, GrapeCity.ActiveReports.Chart.Win.GridSelection.PanelStateEventArgs e);
}
