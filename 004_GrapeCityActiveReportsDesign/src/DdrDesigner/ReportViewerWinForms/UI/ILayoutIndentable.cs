/*
 * Settable indentation count shared by layout containers and layout controls.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
    internal interface ILayoutIndentable
    {
        int Indentions { get; set; }
    }
}
