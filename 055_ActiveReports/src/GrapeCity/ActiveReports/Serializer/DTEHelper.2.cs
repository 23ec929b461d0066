/*
 * Wraps Visual Studio automation calls used by the serializers: building the active projects,
 * finding output folders and project items, reading item and project properties, and checking
 * whether a .resx file is empty. Every method except IsResxFileEmpty requires the UI thread and
 * throws otherwise. Property reads and item lookups turn failures into an empty string or null
 * instead of exceptions.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.IO;
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.Serializer
{
	internal static class DTEHelper
	{
		public static bool BuildProject(this _DTE dte)
		{
			ThreadHelper.ThrowIfNotOnUIThread("BuildProject");
			// Every open document is saved before building. A null dte, or a build already in
			// progress, gives false.
			dte?.Documents.SaveAll();
			var build = dte?.Solution.SolutionBuild;
			if ((build != null) &&
			    (build.BuildState != vsBuildState.vsBuildStateInProgress))
			{
				// Projects are built one at a time and synchronously. LastBuildInfo counts the
				// projects that failed, so the first failure ends the loop with false; an empty
				// set of active projects gives true.
				foreach (Project project in (Array)dte.ActiveSolutionProjects)
				{
					build.ActiveConfiguration.Activate();
					build.BuildProject(build.ActiveConfiguration.Name, project.UniqueName, true);
					if (build.LastBuildInfo > 0)
						return false;
				}

				return true;
			}

			return false;
		}

		public static string GetBinPath(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetBinPath");
			if (projectItem.ContainingProject != null)
			{
				string path = GetFullPath(projectItem.ContainingProject);
				// Joins the project's FullPath with the active configuration's OutputPath, and
				// returns null when either of them is missing or empty.
				string outputPath =
					projectItem.ContainingProject.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath")?.Value
						?.ToString();
				if (!string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(outputPath))
					return Path.Combine(path, outputPath);
			}

			return null;
		}

		public static string GetFileName(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetFileName");
			return GetPropertyValue(projectItem, "FileName");
		}

		public static string GetFullPath(Project project)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetFullPath");
			return GetPropertyValue(project, "FullPath");
		}

		public static string GetFullPath(ProjectItem projectItem)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetFullPath");
			return GetPropertyValue(projectItem, "FullPath");
		}

		public static ProjectItem GetProjectItem(ProjectItems items, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetProjectItem");
			try
			{
				// Item throws when the name is absent, and that failure is mapped to null.
				return items.Item(name);
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Searches depth-first: direct children are checked by name first, then each child's
		/// subtree in order. The first match wins, and null means no match.
		/// </summary>
		public static ProjectItem FindProjectItem(ProjectItem rootItem, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("FindProjectItem");
			if (rootItem == null)
				return null;
			if (rootItem.ProjectItems == null)
				return null;
			ProjectItem item = GetProjectItem(rootItem.ProjectItems, name);
			if (item != null)
				return item;
			foreach (ProjectItem subItem in rootItem.ProjectItems)
			{
				item = FindProjectItem(subItem, name);
				if (item != null)
					return item;
			}

			return null;
		}

		public static string GetPropertyValue(Project project, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetPropertyValue");
			if (project == null)
				return string.Empty;

			return GetPropertyValue(project.Properties, name);
		}

		public static string GetPropertyValue(ProjectItem projectItem, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetPropertyValue");
			if (projectItem == null)
				return string.Empty;

			return GetPropertyValue(projectItem.Properties, name);
		}

		/// <summary>
		/// A missing property, a non-string value or any automation error yields an empty string,
		/// the same result as a null project or item.
		/// </summary>
		private static string GetPropertyValue(Properties properties, string name)
		{
			ThreadHelper.ThrowIfNotOnUIThread("GetPropertyValue");
			try
			{
				return (string)properties.Item(name).Value;
			}
			catch
			{
			}

			return string.Empty;
		}

		public static bool IsResxFileEmpty(string resxFilePath)
		{
			// A null or empty path throws ArgumentNullException.
			if (string.IsNullOrEmpty(resxFilePath))
				throw new ArgumentNullException(nameof(resxFilePath));

			try
			{
				// Check whether the file is 0 bytes
				var fileInfo = new FileInfo(resxFilePath);
				if (fileInfo.Length == 0)
				{
					return true; // The file is empty (0 bytes)
				}

				// Read the file as text and check if it has content
				using (StreamReader reader = new StreamReader(resxFilePath))
				{
					string line;
					// Content means any line that is not whitespace, so a file holding only blank
					// lines counts as empty.
					while ((line = reader.ReadLine()) != null)
					{
						if (!string.IsNullOrWhiteSpace(line))
						{
							return false; // The file has content
						}
					}
				}

				return true; // The file is effectively empty
			}
			catch (Exception ex)
			{
				// Errors such as a missing or unreadable file are written to the console and
				// reported as not empty.
				Console.WriteLine("Error checking .resx file: " + ex.Message);
				return false;
			}
		}
	}
}
