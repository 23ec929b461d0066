/*
 * Forwards Global.asax backend initialization to GlobalAsaxEditor, creating a new FileSystem for
 * each call.
 */
using EnvDTE;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal sealed class VsGlobalAsaxEditorAdapter : IGlobalAsaxEditorAdapter
	{
		public void AddBackendInitialization(EnvDTE._DTE dte, Project project)
		{
			GlobalAsaxEditor.AddBackendInitialization(dte, project, new FileSystem());
		}
	}
}
