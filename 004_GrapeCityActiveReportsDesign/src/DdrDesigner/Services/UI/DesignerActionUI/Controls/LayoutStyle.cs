/*
 * Whether an edit control shows no label or a label above it.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal enum LayoutStyle
    {
        NoLabel,
        LabelAbove
    }
}
