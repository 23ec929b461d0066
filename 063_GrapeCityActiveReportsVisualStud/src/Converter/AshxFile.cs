/*
 * Rewrites a web handler file's text. For every WebHandler directive whose class names either
 * handler type in the constants, ProcessContent blanks that class name, and it flags the file for
 * deletion when its file name is exactly CoreHandler.ashx. That stripping runs in every processing
 * mode, while ScriptUpdater's name replacement runs only in full update mode.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.General;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public class AshxFile : WebFile
    {
        public AshxFile(ProcessingMode processingMode, string mainFilePath, IEnumerable<string> childFilePaths,
            string projectName, string projectFilePath, string projectKind,
            Encoding encoding)
            : base(processingMode, mainFilePath, childFilePaths, projectName, projectFilePath, projectKind, encoding)
        {
        }

        private const string StrykerHandler = "CalroRenamics.Reports.Web.CoreHandler";
        private const string ArHandler = "GrapeCity.ActiveReports.Web.Handlers.ReportBinariesStreamer";

        protected override string ProcessContent(string content, string assemblyAlias)
        {
            // The lazy class group ends at the first quote after class=. At least one other
            // character must sit between WebHandler and the attribute, and between the closing
            // quote and %>.
            var matchExpression = @"(?:WebHandler)[^>]+(?:class="")(?<class>.*?)(?:"")[^>]+(?:%>)";

            var registerRegex = new Regex(matchExpression);
            var matches = registerRegex.Matches(content);

            foreach (Match match in matches)
            {
                if (!match.Success) continue;

                var classname = match.Result("${class}");

                if (classname.Contains(StrykerHandler) || classname.Contains(ArHandler))
                {
                    // Replace clears every occurrence of that name in the file, not only the one
                    // inside the directive, so the directive is left with class="".
                    content = content.Replace(classname, string.Empty);

                    //Delete if its corehandler
                    if (System.IO.Path.GetFileName(MainFile) == "CoreHandler.ashx")
                    {
                        ShouldDelete = true;
                    }
                }
            }

            if (ProcessingMode != ProcessingMode.FullUpdate)
                return content;

            content = ScriptUpdater.ReplaceCalroRenamicsNames(content, string.Empty, assemblyAlias);

            return content;
        }
    }
}
