/*
 * Adds a reporting backend initialization call to a web project's Global.asax code-behind through
 * Visual Studio automation. AddBackendInitialization resolves the project directory and lets
 * GetLanguage choose the VB or C# IGlobalAsaxEditor. It then either edits the existing code-behind
 * or writes a new Global.asax pair, and finally saves the project if it has unsaved changes. The
 * editor object supplies paths and text, while this class handles project items, open editor
 * windows and formatting. Failures in the edit and create steps are shown through dte.ReportError.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EnvDTE;
using GrapeCity.ActiveReports.Web.Design.Tools;

namespace GrapeCity.ActiveReports.Web.Design
{
	public static class GlobalAsaxEditor
	{
		internal static readonly string GlobalAsax = "Global.asax";

		private static readonly string WebSiteUniqueGuid = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";

		private enum Language
		{
			CSharp,
			VisualBasic
		}

		public static void AddBackendInitialization(_DTE dte, Project project, IFileSystem fs)
		{
			string projectDir = project.Properties.GetPropertyValueSafe("FullPath");
			if (!fs.DirectoryExists(projectDir))
			{
				//don't edit project
				return;
			}
			var editor = GetAsaxEditor(project, projectDir);
			// Edits when the editor reports the files exist or when at least the .asax file is on
			// disk, so only a missing Global.asax leads to creating new files.
			if (editor.ExistsGlobalAsax || File.Exists(editor.FullPathToGlobalAsax))
			{
				ModifyGlobalAsax(dte, project, editor, fs);
			}
			else
			{
				AddNewGlobalAsax(dte, project, editor, fs);
			}
			if (!project.Saved)
			{
				project.Save();
			}
		}

		private static IGlobalAsaxEditor GetAsaxEditor(Project project, string projectDir)
		{
			var language = GetLanguage(project, projectDir);
			// Project kind is upper-cased and compared against the web-site GUID, and the flag
			// lets the editor place the code-behind differently for web sites.
			bool isWebSite = project.Kind.ToUpper() == WebSiteUniqueGuid;
			switch (language)
			{
				case Language.VisualBasic:
					return new VBGlobalAsaxEditor(projectDir, isWebSite);
				default:
					return new CSGlobalAsaxEditor(projectDir, isWebSite);
			}
		}

		private static void AddNewGlobalAsax(_DTE dte, Project project, IGlobalAsaxEditor editor, IFileSystem fs)
		{
			//dir for code behind file can be not existing (App_Code directory)
			if (!Directory.Exists(Path.GetDirectoryName(editor.FullPathToGlobalAsaxCodeBehind)))
			{
				Directory.CreateDirectory(Path.GetDirectoryName(editor.FullPathToGlobalAsaxCodeBehind));
			}

			try
			{
				string rootNamespace = project.GetLocalNamespace();
				var codeBehind = editor.GetNewGlobalAsaxCodeBehind(rootNamespace);
				string newGlobalAsax = editor.GetNewGlobalAsax(rootNamespace);
				fs.WriteAllLines(editor.FullPathToGlobalAsaxCodeBehind, codeBehind);
				fs.WriteAllText(editor.FullPathToGlobalAsax, newGlobalAsax);
			}
			catch (Exception)
			{
				dte.ReportError(Resources.CouldNotAddGlobalAsax);
			}
			finally
			{
				// Runs even after a failed write; files are added to the project only when the
				// editor now finds them, and the code-behind is then formatted and saved.
				if (editor.ExistsGlobalAsax)
				{
					FormatDocument(project.ProjectItems?.AddFromFile(editor.FullPathToGlobalAsaxCodeBehind));
					project.ProjectItems?.AddFromFile(editor.FullPathToGlobalAsax);
				}
			}
		}

		private static void ModifyGlobalAsax(_DTE dte, Project project, IGlobalAsaxEditor editor, IFileSystem fs)
		{
			try
			{
				// Looks for a top-level item named Global.asax in any case and treats its first
				// nested item as the code-behind.
				var codeBehindItem = project.ProjectItems?.Cast<ProjectItem>().FirstOrDefault(item => GlobalAsax.Equals(item.Name, StringComparison.InvariantCultureIgnoreCase))?.ProjectItems?.Cast<ProjectItem>().FirstOrDefault();
				if (codeBehindItem == null)
				{
					// When no nested item is found the files are added to the project and the
					// added code-behind item is used below.
					if (editor.ExistsGlobalAsax)
					{
						codeBehindItem = project.ProjectItems?.AddFromFile(editor.FullPathToGlobalAsaxCodeBehind);
						project.ProjectItems?.AddFromFile(editor.FullPathToGlobalAsax);
					}
					else
					{
						dte.ReportError(Resources.CouldNotFindGlobalAsax);
						return;
					}
				}

				// FileNames is indexed from 1, so this is the code-behind's own path on disk.
				string path = codeBehindItem.FileNames[1];
				var file = fs.ReadAllLines(path).ToList();
				// Any line containing UseReporting counts as existing initialization, so running
				// this again leaves the file unchanged.
				if (file.Any(s => s.Contains("UseReporting")))
				{
					//has bankend init
					return;
				}

				editor.AddBackEndInit(file);
				if (codeBehindItem.IsOpen[EnvDTE.Constants.vsViewKindAny])
				{
					var t = codeBehindItem.Document.Object() as TextDocument;
					if (t != null)
					{
						//if asaxCodeBehind is opened in visual studio, we need to save chages through TextDocument
						//otherwise next line Save will create second tab with same file
						var selection = t.Selection;
						selection.SelectAll();
						selection.Insert(string.Join(Environment.NewLine, file));
						EditPoint start = t.StartPoint.CreateEditPoint();
						EditPoint end = t.EndPoint.CreateEditPoint();
						start.SmartFormat(end);
                        codeBehindItem.Document.Save();
						return;
					}
				}
                // When the file is not open, the edited lines go straight to disk and
                // FormatDocument then opens, formats and saves it.
                fs.WriteAllLines(path, file);
                FormatDocument(codeBehindItem);
            }
			catch (Exception)
			{
				dte.ReportError(Resources.CouldNotEditGlobalAsax);
			}
		}

		private static void FormatDocument(ProjectItem item)
		{
			var window = item.Open(Constants.vsViewKindPrimary);
			if (window == null)
			{
				return;
			}

			if (window.Document.Object() is TextDocument t)
			{
				EditPoint start = t.StartPoint.CreateEditPoint();
				EditPoint end = t.EndPoint.CreateEditPoint();
				start.SmartFormat(end);
			}
			window.ProjectItem.Save();
		}

		private static Language GetLanguage(Project project, string projectDir)
		{
			if (project.Kind.ToUpper() == WebSiteUniqueGuid)
			{
				// A web site counts as VB when Global.asax exists and its text, with spaces
				// removed, matches the Codebehind pattern; for example Codebehind="Global.asax.vb"
				// matches.
				if (File.Exists(Path.Combine(projectDir, GlobalAsax)) && Regex.IsMatch(File.ReadAllText(Path.Combine(projectDir, GlobalAsax)).Replace(" ", ""), @"Codebehind=.*.vb\"""))
				{
					return Language.VisualBasic;
				}
			}
			else
			{
				// Other projects count as VB only when their code model reports this language
				// GUID, and every other case falls back to C#.
				if (project.CodeModel.Language == "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}")
				{
					return Language.VisualBasic;
				}
			}
			return Language.CSharp;
		}
	}
}
