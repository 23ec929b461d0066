using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using EnvDTE;
using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// package.json file
	/// </summary>
	internal class PackagesJsonFile : IConvertableProjectItem
	{
		private readonly ProjectItem _projectItem;
		private readonly string _projectItemFileName;
		private readonly Encoding _encodingToWrite;

		public PackagesJsonFile(ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
		{
			_projectItem = codeItem;
			_projectItemFileName = _projectItem.FileNames[0];
			_encodingToWrite = encodingToWrite;
		}

		public void Dispose()
		{
		}

		public string GetDisplayName()
		{
			return _projectItemFileName;
		}

		/// <summary>
		/// Indicates if this item could be skipped if user wants to convert only code
		/// </summary>
		public bool CanBeSkipped => false;

		/// <summary>
		/// Containing project
		/// </summary>
		public Project ContainingProject => _projectItem.ContainingProject;

		/// <summary>
		/// Main file. For simple items it is same as child file. For code-behind items them points to the main item
		/// </summary>
		public string MainFile => _projectItemFileName;

		/// <summary>
		/// Child files. For simple items it is same as main file. For code-behind items them points to child files
		/// </summary>
		public IList<string> ChildFiles => new string[0];

		/// <summary>
		/// Performs modification
		/// </summary>
		/// <returns>True if file was changed</returns>
		public bool Modify(IConvertationContext context)
		{
			var content = "";

			//read content
			using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (StreamReader sr = ARReportConverter.CreateStreamReader(fs, null))
				{
					content = sr.ReadToEnd();
					content = ProcessContent(content);
				}
			}
			//save content
			using (FileStream fs = new FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				using (StreamWriter sr = new StreamWriter(fs, _encodingToWrite))
				{
					sr.Write(content);
				}
			}
			// Always reports a change, even when no pattern matched and the file is written back
			// unchanged.
			return true;
		}

		/// <summary>
		/// Process file content
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		private string ProcessContent(string content)
		{
			// Each pattern is applied to the result of the previous one, so an entry that renames
			// old package names runs before the entries that match the new name and rewrite its
			// version.
			var text = content;
			// Dots become dashes so the suffix fits npm package names; an empty suffix leaves the
			// bare viewer and designer names.
			var packageSuffix = NuGetHelper.PackageSuffix.Replace(".", "-");
			// Takes the text before the first dot of the executing assembly's full name,
			// lowercased, as the npm scope.
			var newPackageName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0].ToLower();
			var regexToReplaceList = new Dictionary<string, string>
			{
				{
					"(\"@grapecity+[\\/]+ar-viewer+.{0,}[,]{0,}\n)",
					$"\"@{newPackageName}/activereportsnet-viewer{packageSuffix}\": \"{Packages.WebViewer.Version}\""
				},
				{
					"(\"@grapecity+[\\/]+ar-designer+.{0,}[,]{0,}\n)",
					$"\"@{newPackageName}/activereportsnet-designer{packageSuffix}\": \"{Packages.WebDesigner.Version}\""
				},
				{$"(@grapecity+[\\/]+ar-viewer{packageSuffix}+[\\/])", $"@{newPackageName}/activereportsnet-viewer{packageSuffix}/"},
				{$"(@grapecity+[\\/]+ar-designer{packageSuffix}+[\\/])", $"@{newPackageName}/activereportsnet-designer{packageSuffix}/"},
				{
					$"(\"@{newPackageName}+[\\/]+activereportsnet-viewer+.{{0,}}[,]{{0,}}\n)",
					$"\"@{newPackageName}/activereportsnet-viewer{packageSuffix}\": \"{Packages.WebViewer.Version}\""
				},
				{
					$"(\"@{newPackageName}+[\\/]+activereportsnet-designer+.{{0,}}[,]{{0,}}\n)",
					$"\"@{newPackageName}/activereportsnet-designer{packageSuffix}\": \"{Packages.WebDesigner.Version}\""
				}
			};
			foreach (var pair in regexToReplaceList)
			{
				// These full-line patterns need a literal "\n" at the end, so a dependency on the
				// last line with no line break is not matched.
				var rx = new Regex(pair.Key);
				var matches = rx.Matches(text);
				foreach (Match match in matches)
				{
					//keep the trailing comma and line break of each matched line
					var eol = match.Value.TrimEnd(',', ' ', '\r', '\n');
					var replaceWith = pair.Value + match.Value.Substring(eol.Length);
					// Replace swaps every occurrence of the matched text, not only this match; a
					// later identical match finds the text already replaced.
					text = text.Replace(match.Value, replaceWith);
				}
			}
			return text;
		}
	}
}
