using System;
using EnvDTE;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.Adapters;
using GrapeCity.ActiveReports.VisualStudio.Converter.Adapters;
using Microsoft.VisualStudio.Shell;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.VisualStudio
{
	/// <summary>
	/// Contains methods to check whether the project is a WebSite 
	/// </summary>
	public static class WebProjectHelper
	{
		/// <summary>
		/// Check whether the current project is a Web site project.
		/// </summary>
		/// <param name="provider">The provider.</param>
		/// <returns>
		/// true if the project is web site project, otherwise false.
		/// </returns>
		public static bool IsWebSiteProject(IServiceProvider provider)
		{
			// A missing provider counts as not a web site rather than an error, so callers need no
			// null check.
			if (provider == null)
			{
				return false;
			}

			ThreadHelper.ThrowIfNotOnUIThread(nameof (IsWebSiteProject));

			// The provider is asked for a ProjectItem; if it supplies none, the overload below
			// returns false.
			return IsWebSiteProject(provider.GetService(typeof (ProjectItem)) as ProjectItem);
		}

		/// <summary>
		/// Check whether the current project is a Web site project.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns>
		/// true if the project is web site project, otherwise false.
		/// </returns>
		public static bool IsWebSiteProject(ProjectItem item)
		{
			ThreadHelper.ThrowIfNotOnUIThread(nameof (IsWebSiteProject));

			// An item outside any project, such as a loose file, is treated as not a web site.
			if (item == null || item.ContainingProject == null)
			{
				return false;
			}

			return IsWebSiteProject(item.ContainingProject);
		}

		/// <summary>
		/// Check whether the current project is a Web site project.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>
		/// true if the project is a Web site project, otherwise false.
		/// </returns>
		public static bool IsWebSiteProject(Project project)
		{
			if (project == null)
			{
				return false;
			}

			// The null check runs before the thread check, so a null project returns false even
			// off the UI thread.
			ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebSiteProject));

			// check project type guid of a Web site project
			if (project.Kind.Equals("{E24C65DC-7377-472B-9ABA-BC803B73C61A}", StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
            
			return false;
		}

		/// <summary>
		/// Check whether the current project is a Web application project.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>
		/// true if the project is a Web application project, otherwise false.
		/// </returns>
		public static bool IsWebApplicationProject(Project project)
		{
			if (project == null)
			{
				return false;
			}

			ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebApplicationProject));

			if (project.Kind.Equals("{349c5851-65df-11da-9384-00065b846f21}", StringComparison.InvariantCultureIgnoreCase))
			{
				// this is a Web Application Project in VS2008
				return true;
			}

			// The cast yields null when ExtenderNames is not a string array, which the test below
			// then rejects.
			var extenderNames = project.ExtenderNames as string[];
			// These two kinds alone do not decide the answer; only the first extender name does.
			if (project.Kind.Equals("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.InvariantCultureIgnoreCase) ||
				project.Kind.Equals("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", StringComparison.InvariantCultureIgnoreCase))
			{
				// this is a managed project
				if (extenderNames != null && extenderNames.Length > 0 && extenderNames[0] == "WebApplication")
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Check whether the current project is a Web application project.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>
		/// true if the project is a Web application project, otherwise false.
		/// </returns>
		public static bool IsWebApplicationProject(IProjectAdapter project)
		{
			// Unlike the other overloads there is no null check, so a null adapter throws here.
			ThreadHelper.ThrowIfNotOnUIThread(nameof(IsWebApplicationProject));

			if (project.Kind.Equals("{349c5851-65df-11da-9384-00065b846f21}", StringComparison.InvariantCultureIgnoreCase))
			{
				// this is a Web Application Project in VS2008
				return true;
			}

			// The cast throws InvalidCastException for any adapter that is not a
			// DteProjectAdapter, even when Kind would have answered.
			var pr = (Project)((DteProjectAdapter)project).CurrentProject;
			var extenderNames = pr.ExtenderNames as string[];

			if (project.Kind.Equals("{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", StringComparison.InvariantCultureIgnoreCase) ||
				project.Kind.Equals("{F184B08F-C81C-45F6-A57F-5ABD9991F28F}", StringComparison.InvariantCultureIgnoreCase))
			{
				// this is a managed project
				if (extenderNames != null && extenderNames.Length > 0 && extenderNames[0] == "WebApplication")
				{
					return true;
				}
			}

			return false;
		}

	}
}
