/*
 * Contract for adding backend initialization to a project, given the Visual Studio DTE.
 */
using EnvDTE;
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal interface IGlobalAsaxEditorAdapter
    {
        void AddBackendInitialization(_DTE dte, Project project);
    }
}
