/*
 * Passes the file text through unchanged unless the mode is FullUpdate. In that mode, old names
 * are rewritten with ScriptUpdater, passing an empty second argument and the given assembly alias.
 */
using EnvDTE;
using System.Windows.Forms.Design;
using System.Text;
using VsWebSite;
using System;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class AsaxFile : WebFile
	{
		public AsaxFile(ProcessingMode processingMode, ProjectItem item, IUIService uiService, Encoding encodingToWrite)
			: base(processingMode, item, uiService, encodingToWrite)
		{
		}

		protected override string ProcessContent(string content, string assemblyAlias)
		{
			if (ProcessingMode != ProcessingMode.FullUpdate)
				return content;
			return ScriptUpdater.ReplaceCalroRenamicsNames(content, string.Empty, assemblyAlias);
		}
	}
}
