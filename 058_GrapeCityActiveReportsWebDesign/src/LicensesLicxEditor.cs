/*
 * Makes sure a project's licenses.licx holds current entries for a fixed set of report and export
 * types. EditLicx finds or creates the file, rewrites existing entries of those types with full
 * assembly names, and drops blank and duplicate lines. It then appends, through AddLicxEntry,
 * whichever required entries are still absent. Failures are reported through dte.ReportError
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EnvDTE;
using GrapeCity.ActiveReports.Web.Design.Tools;
using VsWebSite;

namespace GrapeCity.ActiveReports.Web.Design
{
	public static class LicensesLicxEditor
	{
		public static void EditLicx(_DTE dte, Project project)
		{
			try
			{
				string licxFile = project.FindFile("licenses.licx");

				if (string.IsNullOrEmpty(licxFile))
				{
					// Create one
					var path = project.Properties.GetPropertyValueSafe("FullPath");
					if (!new DirectoryInfo(path).Exists)
					{
						//we don't create licenses.licx for webSite or *.vbproj/*.not *.csproj
						//  project with custom structure
						return;
					}
					licxFile = Path.Combine(path, "licenses.licx");

					try
					{
						File.Create(licxFile).Dispose();
						project.ProjectItems?.AddFromFile(licxFile);
					}
					catch (Exception ex)
					{
						dte.ReportError("ActiveReports could not add a new licenses.licx file. Additional Information:\n" + ex.Message);
						return;
					}
				}

				if (string.IsNullOrEmpty(licxFile)) return;

				string[] oldRefs;

				try
				{
					oldRefs = File.ReadAllLines(licxFile);
				}
				catch (IOException)
				{
					// An unreadable file is treated as empty, so the rewrite leaves it empty and
					// the required entries are appended afterwards.
					oldRefs = new string[0];
				}

				// Keys compare without regard to case, so a line naming a listed type in another
				// case still gets its assembly part replaced.
				var typeAssemblyNames = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
				{
					{"GrapeCity.ActiveReports.SectionReport", AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports")},
					{"GrapeCity.ActiveReports.PageReport", AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports")},
					{"GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport", AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Export.Pdf")}
				};
				// The WebViewer entry is added or rewritten only when no line already names that
				// type, so an existing WebViewer line keeps its version.
				if (!ReferenceAlreadyExists("GrapeCity.ActiveReports.Web.WebViewer", oldRefs))
				{
					typeAssemblyNames["GrapeCity.ActiveReports.Web.WebViewer"] = AssemblyNames.GetAssemblyFullName("SOLDENIX.ActiveReports.Web", Packages.WebViewer.AssemblyVersion);
				}
				var newReferences = GetUpdatedReferencesStrings(oldRefs, typeAssemblyNames);

				File.WriteAllLines(licxFile, newReferences);

				// Each required entry whose exact text is not among the rewritten lines is
				// appended; for example a file with no PdfExport line gets one at the end.
				foreach (var reference in typeAssemblyNames)
				{
					if (newReferences.Contains(reference.Key + ", " + reference.Value)) continue;

					string assemblyName = reference.Value.Split(',')[0].Trim();
					AddLicxEntry(project, licxFile, assemblyName, reference.Key + ", " + reference.Value);
				}
			}
			catch (Exception ex)
			{
				dte.ReportError("ActiveReports could not edit your licenses.licx file. Additional Information:\n" + ex.Message);
			}
		}

		private static bool ReferenceAlreadyExists(string packageName, string[] oldRefs)
		{
			foreach (string reference in oldRefs)
			{
				if (reference.Trim().Length == 0) continue;

				var oldReference = reference.Split(',').FirstOrDefault()?.Trim();
				if (oldReference == packageName) return true;
			}
			return false;
		}

		private static string[] GetUpdatedReferencesStrings(string[] oldRefs, IDictionary<string, string> typeAssemblyNames)
		{
			// A HashSet collapses lines that become identical after rewriting, so two old versions
			// of one entry end up as a single line.
			var strings = new HashSet<string>();
			foreach (string reference in oldRefs)
			{
				if (reference.Trim().Length == 0) continue;

				strings.Add(GetUpdatedReferenceString(reference, typeAssemblyNames));
			}
			return strings.ToArray();
		}

		/// <summary>
		/// Lines for other types stay as they were; for a listed type everything after the first
		/// comma is replaced, so "T, Old" becomes "T, " plus the new full name.
		/// </summary>
		private static string GetUpdatedReferenceString(string originalString, IDictionary<string, string> typeAssemblyNames)
		{
			var refTypeName = originalString.Split(',')[0].Trim();
			if (typeAssemblyNames.TryGetValue(refTypeName, out var newName))
			{
				return refTypeName + ", " + newName;
			}

			return originalString;
		}

		public static void AddLicxEntry(Project project, string licFilePath, string assemblyName, string licxEntry)
		{
			
			try
			{
				// Appends through the web-site path when it applies; a FileNotFoundException there
				// falls through to the plain append below.
				if (AddLicxEntryToWebSite(project, licFilePath, assemblyName, licxEntry)) return;
			}
			catch (FileNotFoundException)
			{
			}

			using (FileStream fileStream = new FileStream(licFilePath, FileMode.Append))
			using (StreamWriter streamWriter = new StreamWriter(fileStream))
				streamWriter.WriteLine(licxEntry);
		}

		private static bool AddLicxEntryToWebSite(Project project, string licFilePath, string assemblyName, string licxEntry)
		{
			// Applies only when the project object is a VSWebSite that already references the
			// named assembly, and it then waits for the site to be ready before appending.
			if (!(project.Object is VSWebSite webSite) || webSite.References == null || !webSite.References.Cast<AssemblyReference>().Any(reference => reference.Name == assemblyName))
				return false;

			webSite.WaitUntilReady();

			using (var fileStream = new FileStream(licFilePath, FileMode.Append))
			using (var streamWriter = new StreamWriter(fileStream))
				streamWriter.WriteLine(licxEntry);

			return true;
		}
	}
}
