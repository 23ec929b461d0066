/*
 * Supplies the Visual Basic text and paths used to create or extend Global.asax and its
 * code-behind with the reporting backend setup. AddBackEndInit works in place on a list of lines:
 * it first adds missing Imports lines, then inserts the UseReporting block into Application_Start.
 * A new code-behind is the built-in class template passed through the same step. Web sites keep
 * the code-behind in App_Code, and other projects keep it beside Global.asax.
 */
using System.IO;
using System.Collections.Generic;
using System.Linq;

using GrapeCity.ActiveReports.Web.Design;

namespace GrapeCity.ActiveReports.Web.Design
{
    internal class VBGlobalAsaxEditor : IGlobalAsaxEditor
    {
        private readonly string _projectDir;
        private readonly string _asaxCodeBehindDir;

        #region mutable strings for replacing and adding

        private static readonly string _globalAsaxCodeBehindFileName = "Global.asax.vb";

        private static readonly string _newGlobalAsax = @"<%@ Application Codebehind=""Global.asax.vb"" Inherits=""{0}.Global_asax"" Language=""vb"" %>";

        /// <summary>
        /// Inserted just after the Application_Start line, so these lines run as that method's
        /// first statements.
        /// </summary>
        private static readonly string[] _codeForBackendInit = new[]
        {
            "Me.UseReporting(Sub(settings)",
            @"	settings.UseFileStore(New DirectoryInfo(""" + Resources.AsaxEditor_SpecifyPath + @"""))",
            "	settings.UseCompression = True",
            @"End Sub)"
        };

        private static readonly string[] _imports = new[] {"System.IO", "GrapeCity.ActiveReports.Web" };

        private static readonly string[] _newGlobalAsaxCodeBehind = new[]
        {
            @"",
            @"Public Class Global_asax",
            @"	Inherits HttpApplication",
            @"	Sub Application_Start(sender As Object, e As EventArgs)",
            @"	End Sub",
            @"End Class"
        };

        #endregion

        public VBGlobalAsaxEditor(string projectDir, bool isWebSite = false)
        {
            _projectDir = projectDir;
            _asaxCodeBehindDir = projectDir;
            if (isWebSite)
            {
                _asaxCodeBehindDir = Path.Combine(_projectDir, "App_Code");
            }
        }

        public void AddBackEndInit(List<string> file)
        {
            InjectImports(file);
            InjectBackendInitCode(file);
        }

        public IEnumerable<string> GetNewGlobalAsaxCodeBehind(string projectNamespace)
        {
            var global = _newGlobalAsaxCodeBehind.ToList();
            AddBackEndInit(global);
            return global;
        }

        public string GetNewGlobalAsax(string projectNamespace)
        {
            return string.IsNullOrEmpty(projectNamespace)
                ? _newGlobalAsax.Replace("{0}.Global_asax", "Global_asax")
                : string.Format(_newGlobalAsax, projectNamespace);
        }

        /// <summary>
        /// True only when both Global.asax and the code-behind are on disk.
        /// </summary>
        public bool ExistsGlobalAsax => File.Exists(FullPathToGlobalAsax) && File.Exists(FullPathToGlobalAsaxCodeBehind);

        public string FullPathToGlobalAsax => Path.Combine(_projectDir, GlobalAsaxEditor.GlobalAsax);

        public string FullPathToGlobalAsaxCodeBehind => Path.Combine(_asaxCodeBehindDir, _globalAsaxCodeBehindFileName);

        private static void InjectImports(List<string> file)
        {
            // For ["", "Public Class Global_asax", ...] the blank line raises the count to 1, no
            // Imports are found, the loop backs up over the blank line, and the Imports go in at
            // index 0. For ["", "Imports A", "Imports B", "", "Public Class"] the count ends at 3,
            // right after Imports B.
            var newImportsPos = 0;
            //inject after latest import
            var oldImports = file.Where(s => {
                var isWhiteSpace = string.IsNullOrWhiteSpace(s);
                if (isWhiteSpace)
                {
                    newImportsPos++;
                }

                return !isWhiteSpace;
            }).TakeWhile(s => s.StartsWith("Imports ")).ToArray();
            //compensate added whitespaces with no new Imports
            newImportsPos += oldImports.Length == 0 ? 0 : oldImports.Length - 1;
            while (newImportsPos > 0 && string.IsNullOrWhiteSpace(file[newImportsPos - 1]))
            {
                newImportsPos--; //remove excess whitespaces
            }
            //project may already import the _imports
            var newImports = (from import in _imports
                where oldImports.All(s => !s.Contains(import))
                select "Imports " + import).AsEnumerable();

            // Inserts nothing when every namespace already appears as text in some existing
            // Imports line.
            file.InsertRange(newImportsPos, newImports);   
        }

        private static void InjectBackendInitCode(List<string> file)
        {
            // With no Application_Start line an empty one is added before the last End Class.
            var index = file.FindIndex(s => s.Contains("Application_Start"));
            if (index < 0)
            {
                var classEnd = file.FindLastIndex(s => s.Trim().StartsWith("End Class", System.StringComparison.OrdinalIgnoreCase));
                if (classEnd >= 0)
                {
                    // The new empty Sub sits before End Class, and index points at its Sub line so
                    // the block below goes inside it.
                    file.InsertRange(classEnd, new[] { "	Sub Application_Start(sender As Object, e As EventArgs)", "	End Sub" });
                    index = classEnd;
                }
            }
            file.InsertRange(index + 1, _codeForBackendInit);
        }
    }
}
