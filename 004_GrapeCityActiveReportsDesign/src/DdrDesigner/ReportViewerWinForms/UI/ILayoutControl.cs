/*
 * Indentable layout item that supplies its own ControlInfo.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    internal interface ILayoutControl : ILayoutIndentable
    {
        ControlInfo ControlInfo { get; }
    }
}
