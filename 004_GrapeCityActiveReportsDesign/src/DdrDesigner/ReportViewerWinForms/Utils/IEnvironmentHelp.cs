/*
 * Names a help entity and shows help topics by F1 keyword.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Utils
{
    internal interface IEnvironmentHelp
    {
        string HelpEntity { get; }
        void DisplayTopicFromF1Keyword(string keyword);
    }
}
