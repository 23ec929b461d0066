/*
 * Makes sure a project has a licenses.licx file that lists the given types. FindFileInProject
 * walks the project items depth-first through folders, using a visitor that can stop the walk
 * early. UpdateLicx uses it to find the file, or creates the file and adds it to the project when
 * none is found. It then merges one line per type and writes the file back. Failures go to the
 * user through dte.ReportError instead of being thrown.
 */
using EnvDTE;

using Microsoft.VisualStudio.Shell;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Web.Design;


namespace GrapeCity.ActiveReports.VisualStudio.Wizard
{
	public static class LicxEditor
	{
		private delegate bool ProjectItemsVisitor(ProjectItem item);

		const string LicensesFileName = "licenses.licx";
		const string StrProjectKindWebSite = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

		public static string FindFileInProject(Project project, string fileName)
		{

			string fileNameFound = null;

			bool visitor(ProjectItem item)
			{
				var fname = item.FileNames[0];
				// Matching is by suffix and ignores case, so a file such as oldlicenses.licx also
				// matches. The first match wins, and null is returned when nothing matches.
				if (fname.EndsWith(fileName, StringComparison.InvariantCultureIgnoreCase))
				{
					fileNameFound = fname;
					return false;
				}
				return true;
			}

			VisitAllNonFolderProjectItems(project, visitor);
			return fileNameFound;
		}

		private static void VisitAllNonFolderProjectItems(Project projectToVisit, ProjectItemsVisitor visitor)
		{
			var stop = false;
			VisitAllNonFolderProjectItems(projectToVisit.ProjectItems, visitor, ref stop);
		}

		private static void VisitAllNonFolderProjectItems(ProjectItems projectItems, ProjectItemsVisitor visitor, ref bool stopTraversal)
		{
			if (projectItems == null) return;

			foreach (ProjectItem item in projectItems)
			{
				// stopTraversal is passed by ref, so a stop set inside a nested folder also ends
				// the loops of every enclosing folder.
				if (stopTraversal) break;
				// Items with no Properties collection are skipped, and their children are not
				// visited.
				if (item.Properties == null) continue;

				if (IsFolderKind(item.Kind))
				{
					VisitAllNonFolderProjectItems(item.ProjectItems, visitor, ref stopTraversal);
				}
				else
				{
					if (!visitor.Invoke(item))
						stopTraversal = true;
				}
			}
		}

		private static bool IsFolderKind(string itemKind)
		{
			return (itemKind == "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}" || itemKind == "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}");                
		}

		public static void UpdateLicx(EnvDTE._DTE dte, Project project, IDictionary<string, string> types)
		{
			try
			{
				var foundFilePath = FindFileInProject(project, LicensesFileName);
				if (string.IsNullOrEmpty(foundFilePath))
				{
					string path = null;
					string projectRootDir = project.Properties.GetPropertyValueSafe("FullPath");
					var dir = new DirectoryInfo(projectRootDir);
					if (!dir.Exists)
					{
						return;
					}

					
					// Website projects keep the file in the project root. Other projects put it in
					// a Properties or My Project subfolder, chosen by the code model language GUID
					// and created if absent.
					if (IsWebSiteProject(project))
					{
						foundFilePath = Path.Combine(projectRootDir, LicensesFileName);
					}
					else
					{
						var languageValue = project.CodeModel.Language;
						string propertiesFolderName =
							(languageValue == "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}") ? "Properties" : "My Project";
						path = Path.Combine(projectRootDir, propertiesFolderName);
						foundFilePath = Path.Combine(path, LicensesFileName);
					}

					try
					{
						if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
						{
							Directory.CreateDirectory(path);
						}

						File.Create(foundFilePath).Dispose();
						project.ProjectItems.AddFromFile(foundFilePath);

					}
					catch (Exception ex)
					{
						dte.ReportError(
							$"ActiveReports could not add a new licenses.licx file. Additional Information:\n{ex.Message}");
						return;
					}
				}


				if (string.IsNullOrEmpty(foundFilePath))
				{
					return;
				}

				var currentItems = File.ReadAllLines(foundFilePath).ToList();
				foreach (var type in types)
				{
					var assembly = type.Value.Split(',')[0].Trim();
					var licItem = type.Key + ", " + assembly;
					// Substring matching treats any line that contains licItem, even one with
					// extra text, as already present, so the type is not added twice.
					if (!currentItems.Any(s => s.Contains(licItem)))
					{
						currentItems.Add(licItem);
					}
				}

				// Empty lines, including ones already in the file, are dropped on rewrite.
				File.WriteAllLines(foundFilePath, currentItems.Where(i => !string.IsNullOrEmpty(i)));
			}
			catch (Exception edit)
			{
				dte.ReportError(
					$"ActiveReports could not edit your {LicensesFileName} file. Additional Information:\n{edit.Message}");
			}
		}

		private static bool IsWebSiteProject(Project project)
		{
			if (project == null) return false;
			if (project.Kind.Equals(StrProjectKindWebSite, StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}
			return false;
		}
	}
}
