/*
 * Rewrites a web file's text during conversion. In full update mode, ProcessContent passes the
 * whole text through ScriptUpdater's name replacement with an empty string and the caller's
 * assembly alias. In any other processing mode the text comes back exactly as it was read.
 */
using System.Collections.Generic;
using System.Text;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class AsaxFile : WebFile
    {
        public AsaxFile(ProcessingMode processingMode, string mainFilePath, IEnumerable<string> childFilePaths,
            string projectName, string projectFilePath, string projectKind,
            Encoding encoding)
            : base(processingMode, mainFilePath, childFilePaths, projectName, projectFilePath, projectKind, encoding)
        {
        }

        protected override string ProcessContent(string content, string assemblyAlias)
        {
            if (ProcessingMode != ProcessingMode.FullUpdate)
                return content;

            content = ScriptUpdater.ReplaceCalroRenamicsNames(content, string.Empty, assemblyAlias);

            return content;
        }
    }
}
