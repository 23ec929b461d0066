/*
 * Builds and edits the C# Global.asax pair for a web project so that it starts the reporting
 * backend. New files come from fixed line templates, and existing code-behind is patched in place.
 * Callers hand in the code-behind as a mutable List<string> of lines; AddBackEndInit first adds
 * any missing usings and then inserts the UseReporting block, and both steps change that list.
 * File paths come from the project directory given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Web.Design
{
    internal class CSGlobalAsaxEditor : IGlobalAsaxEditor
    {
        private readonly string _projectDir;
        private readonly string _asaxCodeBehindDir;
        private static readonly string _globalAsaxCodeBehindFileName = "Global.asax.cs";

        /// <summary>
        /// The doubled braces survive interpolation as a literal {0}, which GetNewGlobalAsax later
        /// fills with string.Format or removes.
        /// </summary>
        private static readonly string _newGlobalAsax = $"<%@ Application Codebehind=\"{_globalAsaxCodeBehindFileName}\" Inherits=\"{{0}}.Global\" Language=\"C#\" %>";

        /// <summary>
        /// The file store path is a resource string, and the final element renders as "});" once
        /// interpolated.
        /// </summary>
        private static readonly string[] _codeForBackendInit = new string[]
        {
            "this.UseReporting(settings => {",
            $"\tsettings.UseFileStore(new DirectoryInfo(\"{Resources.AsaxEditor_SpecifyPath}\"));",
            $"\tsettings.UseCompression = true;",
            $"}});"
        };

        private static readonly string[] _usings = new string[] {"System.IO", "GrapeCity.ActiveReports.Web"};

        private static readonly string[] _newGlobalAsaxCodeBehind = new string[]
        {
            "using System;",
            "using System.Web;",
            string.Empty,
            "namespace {0}",
            "{",
            "\tpublic class Global : HttpApplication",
            "\t{",
            "\t\tvoid Application_Start(object sender, EventArgs e)",
            "\t\t{",
            "\t\t}",
            "\t}",
            "}",
        };

        private static readonly string[] _newWebSiteGlobalAsaxCodeBehind = new string[]
        {
            "using System;",
            "using System.Web;",
            string.Empty,
            "public class Global : HttpApplication",
            "{",
            "\tvoid Application_Start(object sender, EventArgs e)",
            "\t{",
            "\t}",
            "}",
        };

        public CSGlobalAsaxEditor(string projectDir, bool isWebSite = false)
        {
            _projectDir = projectDir;
            _asaxCodeBehindDir = projectDir;

            // In a web site the code-behind lives under App_Code, while Global.asax itself stays
            // in the project directory.
            if(isWebSite)
            {
                _asaxCodeBehindDir = Path.Combine(_projectDir, "App_Code");
            }
        }

        public void AddBackEndInit(List<string> file)
        {
            InjectUsings(file);
            InjectBackendInitCode(file);
        }

        private static void InjectUsings(List<string> file)
        {
            // Counts blank lines through a side effect of the lazy Where, so the count is only
            // final after ToArray has run. Because Where must skip the blank line after the usings
            // to reach the stopping line, the count includes it. For the template lines "using
            // System;", "using System.Web;", "", "namespace X", that gives 1 blank plus 2 usings
            // minus 1, so the insert goes at index 2, right after the last using.
            var newUsingsPos = 0;
            var oldUsings = file.Where(s =>
            {
                bool b = string.IsNullOrWhiteSpace(s);
                if (b) newUsingsPos++;
                return !b;
            }).TakeWhile(s => s.StartsWith("using ")).ToArray();

            newUsingsPos += (oldUsings.Length > 0 ? oldUsings.Length - 1 : 0);

            // A namespace counts as present if any existing using line contains its text as a
            // substring.
            var newUsingsForInjection = _usings.Where(u => oldUsings.All(s => !s.Contains(u)))
                .Select(u => $"using {u};");

            file.InsertRange(newUsingsPos, newUsingsForInjection);
        }

        private static void InjectBackendInitCode(List<string> file)
        {
            // Requires an Application_Start line: otherwise the index is -1 and the second
            // FindIndex throws ArgumentOutOfRangeException. The brace search starts on that same
            // line, so a brace on the method line also counts.
            var indexApplicationStartLine = file.FindIndex(s => s.Contains("Application_Start"));
            var indexBraceOpening = file.FindIndex(indexApplicationStartLine, s => s.Contains("{"));

            // Inserting right after the opening brace makes the reporting setup the first
            // statements of Application_Start.
            file.InsertRange(indexBraceOpening + 1, _codeForBackendInit);
        }

        public IEnumerable<string> GetNewGlobalAsaxCodeBehind(string projectNamespace)
        {
            if (!string.IsNullOrEmpty(projectNamespace))
            {
                var codeBehind = _newGlobalAsaxCodeBehind.ToList();
                // Only the namespace line goes through string.Format, because the other template
                // lines hold literal braces that Format would reject.
                var indexNamespaceLine = codeBehind.FindIndex(s => s.Contains("namespace"));
                codeBehind[indexNamespaceLine] = string.Format(codeBehind[indexNamespaceLine], projectNamespace);
                AddBackEndInit(codeBehind);
                return codeBehind;
            }
            else
            {
                var codeBehind = _newWebSiteGlobalAsaxCodeBehind.ToList();
                AddBackEndInit(codeBehind);
                return codeBehind;
            }
        }

        public string GetNewGlobalAsax(string projectNamespace) => string.IsNullOrEmpty(projectNamespace)
            ? _newGlobalAsax.Replace("{0}.Global", "Global")
            : string.Format(_newGlobalAsax, projectNamespace);

        /// <summary>
        /// True only when both the markup file and its code-behind are on disk.
        /// </summary>
        public bool ExistsGlobalAsax => File.Exists(FullPathToGlobalAsax) && File.Exists(FullPathToGlobalAsaxCodeBehind);

        public string FullPathToGlobalAsax => Path.Combine(_projectDir, GlobalAsaxEditor.GlobalAsax);

        public string FullPathToGlobalAsaxCodeBehind => Path.Combine(_asaxCodeBehindDir, _globalAsaxCodeBehindFileName);
    }
}
