namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Marks a panel of the smart panel pages (declared nowhere in the tree; its users implement it
    /// with no members, and the typed value editor only tests a child for it before walking into the
    /// child's controls).
    /// </summary>
    public interface IPanelEx
    {
    }
}
