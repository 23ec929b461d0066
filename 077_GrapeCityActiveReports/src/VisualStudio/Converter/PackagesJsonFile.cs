/*
 * Rewrites a project's JSON package manifest so that references to the older viewer and designer
 * web packages point to renamed packages carrying the current version numbers. Modify reads the
 * whole file, passes the text through ProcessContent, and writes the result back to the same path
 * in the encoding given to the constructor. ProcessContent builds regex-to-replacement pairs from
 * the NuGet package suffix and the executing assembly's name, and substitutes every match in the
 * text.
 */
using System.Text.RegularExpressions;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using GrapeCity.ActiveReports.Web.Design;
using System.IO;
using System.Text;
using System.Windows.Forms.Design;
using System;
using System.Reflection;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class PackagesJsonFile : IConvertableProjectItem
	{
		private readonly ProjectItem _projectItem;
		private readonly string _projectItemFileName;
		private readonly Encoding _encodingToWrite;

		/// <summary>
		/// The file path is read from the DTE project item once, on the UI thread. Modify uses only
		/// this stored path.
		/// </summary>
		public PackagesJsonFile(ProjectItem codeItem, IUIService uiService, Encoding encodingToWrite)
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			_projectItem = codeItem;
			_projectItemFileName = _projectItem.get_FileNames(0);
			_encodingToWrite = encodingToWrite;
		}

		public void Dispose()
		{
		}

		public string GetDisplayName() => _projectItemFileName;

		public bool CanBeSkipped => false;

		public Project ContainingProject
		{
			get
			{
				ThreadHelper.ThrowIfNotOnUIThread();
				return _projectItem.ContainingProject;
			}
		}

		public string MainFile => _projectItemFileName;

		public IList<string> ChildFiles => new string[] { };

		/// <summary>
		/// The whole file is read and closed before it is reopened with FileMode.Create, which
		/// truncates it. Swapping these steps would empty the file before it is read. Always
		/// returns true; I/O errors propagate as exceptions.
		/// </summary>
		public bool Modify(IConvertationContext context)
		{
			var fileContent = "";
			using (var fileStream = new System.IO.FileStream(_projectItemFileName,System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.Read))
			{
				using (var readerStream = ARReportConverter.CreateStreamReader(fileStream, null))
				{
					fileContent = readerStream.ReadToEnd();
					fileContent = ProcessContent(fileContent);
				}
			}

			using ( var fileStream = new System.IO.FileStream(_projectItemFileName, FileMode.Create, FileAccess.Write, FileShare.Read) )
			{
				using ( var writerStream = new StreamWriter( fileStream, _encodingToWrite) )
				{
					writerStream.Write( fileContent );
				}
			}
			return true;
		}

		private string ProcessContent(string content)
		{
			var output = content;
			var nugetSuffix = NuGetHelper.PackageSuffix;
			// For example, a suffix of ".Abc" becomes "-Abc", which is appended to the package
			// names below.
			var packageName = nugetSuffix.Replace(".", "-");
			// Keeps the part of the assembly's full name before the first dot, lowercased. A
			// FullName of "Foo.Bar, Version=..." gives "foo".
			var assemblyName = Assembly.GetExecutingAssembly().FullName.Split('.')[0].ToLower();
			var resultContent = new Dictionary<string, string>();
			// In the dependency patterns, ".{0,}" runs to the end of the line, a "\r" included,
			// and "\n" must follow, so an entry on the file's last line with no newline is not
			// matched.
			resultContent.Add( "(\"@grapecity+[\\/]+ar-viewer+.{0,}[,]{0,}\n)", "\"@"+assemblyName + "/activereportsnet-viewer" + packageName + "\": \"" + Packages.WebViewer.Version +"\"");
			resultContent.Add("(\"@grapecity+[\\/]+ar-designer+.{0,}[,]{0,}\n)", "\"@"+ assemblyName + "/activereportsnet-designer" + packageName + "\": \"" + Packages.WebDesigner.Version + "\"");
			resultContent.Add($"(@grapecity+[\\/]+ar-viewer{packageName}+[\\/])", $"@{assemblyName}/activereportsnet-viewer{packageName}/");
			resultContent.Add($"(@grapecity+[\\/]+ar-designer{packageName}+[\\/])", $"@{assemblyName}/activereportsnet-designer{packageName}/");
			resultContent.Add("(\"@" + assemblyName + "+[\\/]+activereportsnet-viewer+.{0,}[,]{0,}\n)", "\"@" + assemblyName + "/activereportsnet-viewer" + packageName + "\": \"" + Packages.WebViewer.Version + "\"");
			resultContent.Add("(\"@" + assemblyName + "+[\\/]+activereportsnet-designer+.{0,}[,]{0,}\n)", "\"@" + assemblyName + "/activereportsnet-designer" + packageName + "\": \"" + Packages.WebDesigner.Version + "\"");
			foreach (var pair in resultContent)
			{
				Regex rg = new Regex(pair.Key);
				foreach (Match m in rg.Matches(output))
				{
					// Restores the matched line's own ending. For a match of
					// "\"@grapecity/ar-viewer\": \"1.0\",\r\n", the part trimmed off is ",\r\n",
					// and it is appended to the replacement. The comma and line break therefore
					// survive the substitution.
					var trimmedMatch = m.Value.TrimEnd(',', ' ', '\r', '\n');
					var newValue = pair.Value + m.Value.Substring(trimmedMatch.Length);
					output = output.Replace(m.Value, newValue);
				}
			}
			
			return output;
		}
	}
	
}
