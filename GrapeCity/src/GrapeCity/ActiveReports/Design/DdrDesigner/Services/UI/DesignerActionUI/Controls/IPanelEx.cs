namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Marks the action pane's container panels, which the value editors' layout looks for
    /// (it has no members). Written from its callers (declared in no file of the tree).
    /// </summary>
    public interface IPanelEx
    {
    }
}
