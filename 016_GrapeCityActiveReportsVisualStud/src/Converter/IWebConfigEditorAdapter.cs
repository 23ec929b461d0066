/*
 * Contract for editing a project's configuration through the DTE, given a dictionary of
 * assemblies.
 */
using EnvDTE;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    internal interface IWebConfigEditorAdapter
    {
        void EditConfig(_DTE dte, Project project, IDictionary<string, string> assemblies);
    }
}
