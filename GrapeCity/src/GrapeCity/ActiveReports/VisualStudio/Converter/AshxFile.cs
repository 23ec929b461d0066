/*
 * Rewrites WebHandler directives in a handler file. When a directive's class attribute names
 * either of the two handler types, every occurrence of that class text is removed, and an item
 * whose file is CoreHandler.ashx is deleted from the project. This part runs in every mode; only
 * FullUpdate then also rewrites old names through ScriptUpdater.
 */
using EnvDTE;
using System.Windows.Forms.Design;
using System.Text;
using System.Text.RegularExpressions;
using System;
using System.IO;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class AshxFile : WebFile
	{
		private const string StrykerHandler = "CalroRenamics.Reports.Web.CoreHandler";
		private const string ArHandler = "GrapeCity.ActiveReports.Web.Handlers.ReportBinariesStreamer";
		private readonly ProjectItem _item;

		public AshxFile(ProcessingMode processingMode, ProjectItem item, IUIService uiService, Encoding encodingToWrite)
			: base(processingMode, item, uiService, encodingToWrite)
		{
			_item = item;
		}

		protected override string ProcessContent(string content, string assemblyAlias)
		{
			// The class group captures the quoted class attribute inside a directive that starts
			// with WebHandler and ends at %>.
			foreach (Match match in new Regex("(?:WebHandler)[^>]+(?:class=\")(?<class>.*?)(?:\")[^>]+(?:%>)").Matches(content))
			{
				if (match.Success)
				{
					var classParam = match.Result("${class}");
					if (classParam.Contains(StrykerHandler) || classParam.Contains(ArHandler))
					{
						// Replace removes every occurrence of that text in the file, not only the
						// attribute value.
						content = content.Replace(classParam, string.Empty);
						if (Path.GetFileName(_item.FileNames[0]) == "CoreHandler.ashx")
						{
							_item.Delete();
						}
					}
				}
			}

			if (ProcessingMode != ProcessingMode.FullUpdate)
				return content;

			return ScriptUpdater.ReplaceCalroRenamicsNames(content, string.Empty, assemblyAlias);
		}
	}
}
