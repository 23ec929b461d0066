/*
 * Classifies Visual Studio projects by their Kind GUID. The website check walks from a service
 * provider to its ProjectItem and then to the containing project, returning false whenever a link
 * in that chain is null. The web application check accepts either a direct kind match or a match
 * through the project's extenders.
 */
using EnvDTE;
using System;


namespace GrapeCity.ActiveReports.VisualStudio
{
	public static class WebProjectHelper
	{
		public static bool IsWebSiteProject(IServiceProvider provider) {
			if(provider == null) return false;
			return (IsWebSiteProject(provider.GetService(typeof(EnvDTE.ProjectItem)) as ProjectItem));
		}
		public static bool IsWebSiteProject(ProjectItem item) {
			if(item == null || item.ContainingProject == null) return false;
			return (IsWebSiteProject(item.ContainingProject));
		}
		public static bool IsWebSiteProject(Project project) {
			if(project == null) return false;
			if(project.Kind.Equals("{E24C65DC-7377-472B-9ABA-BC803B73C61A}", StringComparison.InvariantCultureIgnoreCase)) {
				return true;
			}
			return false;
		}
		public static bool IsWebApplicationProject(Project project){
			if(project == null) return false;
			if(project.Kind.Equals("{349c5851-65df-11da-9384-00065b846f21}", StringComparison.InvariantCultureIgnoreCase)) {
				return true;
			}
			var exts = project.ExtenderNames as string[];
			// Projects of these two kinds count as web applications only when their first extender
			// name is exactly "WebApplication". A missing or empty extender list gives false.
			if(project.Kind.Equals("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.InvariantCultureIgnoreCase) ||
			   project.Kind.Equals("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", StringComparison.InvariantCultureIgnoreCase)) {
				if(exts != null && exts.Length > 0 && exts[0] == "WebApplication") {
					return true;
				}
			}
			return false;
		}
	}
}
