/*
 * Passes the DTE, the project and the assembly map straight to WebConfigEditor, keeping the static
 * editor behind the IWebConfigEditorAdapter interface.
 */
using EnvDTE;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal sealed class VsWebConfigEditorAdapter : IWebConfigEditorAdapter
	{
		public void EditConfig(EnvDTE._DTE dte, Project project, System.Collections.Generic.IDictionary<string, string> assemblies)
		{
			WebConfigEditor.EditConfig(dte, project, assemblies);
		}
	}
}
