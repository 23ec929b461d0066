/*
 * Static helpers over the DTE automation model that build projects, compute the output folder,
 * read item and project properties by name and find items by name. Property reads return an empty
 * string when the object is null or the read fails, and item lookups return null instead of
 * throwing.
 */
using System;
using System.IO;
using EnvDTE;
using EnvDTE80;
namespace GrapeCity.ActiveReports.Serializer.Internal
{
	internal static class DteProjectHelpers
	{
		/// <summary>
		/// Saves all documents, then builds each active solution project in the active
		/// configuration and waits for each build to finish. Nothing is built when dte is null or a
		/// build is already in progress.
		/// </summary>
		public static void BuildProject(this EnvDTE._DTE dte)
		{
			if (dte != null)
			{
				dte.Documents.SaveAll();
			}
			EnvDTE.SolutionBuild solutionBuild = ((dte != null) ? dte.Solution.SolutionBuild : null);
			if (solutionBuild != null && solutionBuild.BuildState != vsBuildState.vsBuildStateInProgress)
			{
				foreach (EnvDTE.Project project in (Array)dte.ActiveSolutionProjects)
				{
					solutionBuild.ActiveConfiguration.Activate();
					solutionBuild.BuildProject(solutionBuild.ActiveConfiguration.Name, project.UniqueName, true);
				}
			}
		}

		/// <summary>
		/// Joins the project's FullPath and the active configuration's OutputPath, e.g. C:\proj\
		/// and bin\Debug\ give C:\proj\bin\Debug\. Returns null when there is no project or either
		/// part is empty.
		/// </summary>
		public static string GetBinPath(EnvDTE.ProjectItem projectItem)
		{
			if (projectItem.ContainingProject == null)
			{
				return null;
			}
			string projectPath = GetFullPath(projectItem.ContainingProject);
			EnvDTE.Property outputPathProperty = projectItem.ContainingProject.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath");
			string outputPath;
			if (outputPathProperty == null)
			{
				outputPath = null;
			}
			else
			{
				object value = outputPathProperty.Value;
				outputPath = ((value != null) ? value.ToString() : null);
			}
			if (!string.IsNullOrEmpty(projectPath) && !string.IsNullOrEmpty(outputPath))
			{
				return Path.Combine(projectPath, outputPath);
			}
			return null;
		}

		public static string GetFileName(EnvDTE.ProjectItem projectItem)
		{
			return GetPropertyValue(projectItem, "FileName");
		}

		public static string GetFullPath(EnvDTE.Project project)
		{
			return GetPropertyValue(project, "FullPath");
		}

		public static string GetFullPath(EnvDTE.ProjectItem projectItem)
		{
			return GetPropertyValue(projectItem, "FullPath");
		}

		public static EnvDTE.ProjectItem GetProjectItem(EnvDTE.ProjectItems items, string name)
		{
			try
			{
				// A name that is not in the collection throws here; that and any other failure
				// become null.
				return items.Item(name);
			}
			catch
			{
			}
			return null;
		}

		/// <summary>
		/// Checks rootItem's children by name, then recurses depth-first into each child;
		/// rootItem's own name is never compared.
		/// </summary>
		public static EnvDTE.ProjectItem FindProjectItem(EnvDTE.ProjectItem rootItem, string name)
		{
			if (rootItem == null)
			{
				return null;
			}
			if (rootItem.ProjectItems == null)
			{
				return null;
			}
			EnvDTE.ProjectItem projectItem = GetProjectItem(rootItem.ProjectItems, name);
			if (projectItem != null)
			{
				return projectItem;
			}
			foreach (object childItem in rootItem.ProjectItems)
			{
				projectItem = FindProjectItem((EnvDTE.ProjectItem)childItem, name);
				if (projectItem != null)
				{
					return projectItem;
				}
			}
			return null;
		}

		public static string GetPropertyValue(EnvDTE.Project project, string name)
		{
			if (project == null)
			{
				return string.Empty;
			}
			return GetPropertyValue(project.Properties, name);
		}

		public static string GetPropertyValue(EnvDTE.ProjectItem projectItem, string name)
		{
			if (projectItem == null)
			{
				return string.Empty;
			}
			return GetPropertyValue(projectItem.Properties, name);
		}

		private static string GetPropertyValue(EnvDTE.Properties properties, string name)
		{
			try
			{
				// A missing property or a non-string value throws on the cast and ends up as an
				// empty string.
				return (string)properties.Item(name).Value;
			}
			catch
			{
			}
			return string.Empty;
		}
	}
}
