/*
 * Detects whether a C# or Visual Basic project contains code-based section reports by finding the
 * project's source files and searching each one's text with a regular expression. Source files
 * come from the project's Compile items. If reading the project fails or yields no existing .cs or
 * .vb files, every .cs and .vb file under the project folder is scanned instead. The search stops
 * at the first matching file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Utilities
{
    /// <summary>
    /// Helper class for project-related operations and detections
    /// </summary>
    internal static class ProjectHelper
    {
        /// <summary>
        /// Matches the class keyword, then any text without a brace or semicolon, then a colon and
        /// a base list naming SectionReport as a whole word, as in public partial class Invoice :
        /// GrapeCity.ActiveReports.SectionReport. It is case-sensitive, as C# is.
        /// </summary>
        private static readonly Regex _csReportBaseRegex = new Regex(@"\bclass\b[^{;]*:\s*[^{;]*\b(?:SectionReport|GrapeCity\.ActiveReports\.SectionReport)\b", RegexOptions.Compiled);
        /// <summary>
        /// Matches Inherits followed by SectionReport, with or without its namespace, ignoring case
        /// to suit Visual Basic.
        /// </summary>
        private static readonly Regex _vbReportBaseRegex = new Regex(@"\bInherits\s+(?:SectionReport|GrapeCity\.ActiveReports\.SectionReport)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Determines whether a given project contains code-based ActiveReports (inherits from SectionReport).
        /// </summary>
        /// <param name="projectFile">The .csproj or .vbproj file path</param>
        /// <returns>True if project has at least one source file with SectionReport-derived classes; otherwise false</returns>
        public static bool HasCodeBasedRpt(string projectFile)
        {
            // A null, empty or nonexistent project path reports no reports rather than throwing.
            if (string.IsNullOrEmpty(projectFile) || !File.Exists(projectFile)) return false;

            string projectDir = Path.GetDirectoryName(projectFile);
            return GetProjectSourceFiles(projectFile, projectDir).Any(IsCodeBasedSourceFile);
        }

        private static IEnumerable<string> GetProjectSourceFiles(string projectFile, string projectDir)
        {
            var files = new List<string>();
            try
            {
                // DTD processing is prohibited and no resolver is set, so no DTD or external
                // resource is processed while the project file loads.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };

                var xmlDoc = new XmlDocument();
                using (var reader = XmlReader.Create(projectFile, settings))
                {
                    xmlDoc.Load(reader);
                }

                // The local-name() test makes the query match Compile items with or without the
                // MSBuild namespace.
                var compileNodes = xmlDoc.SelectNodes("//*[local-name()='Compile'][@Include]");
                if (compileNodes != null)
                {
                    foreach (XmlNode node in compileNodes)
                    {
                        var include = node.Attributes?["Include"]?.Value;
                        // Wildcard includes are skipped, and only existing .cs and .vb files,
                        // resolved against the project folder, are kept.
                        if (string.IsNullOrEmpty(include) || include.Contains("*"))
                            continue;

                        if (include.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) ||
                            include.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
                        {
                            var fullPath = Path.GetFullPath(Path.Combine(projectDir, include));
                            if (File.Exists(fullPath)) files.Add(fullPath);
                        }
                    }
                }
            }
            catch { /* Fallback to full folder scan below */ }

            // An empty list, as with projects whose sources are implicit, triggers the folder
            // scan; that scan is lazy, so Any stops reading files at the first match.
            if (files.Count > 0) return files;

            // Fallback: scan folder tree.
            var all = Directory.EnumerateFiles(projectDir, "*.cs", SearchOption.AllDirectories)
                      .Concat(Directory.EnumerateFiles(projectDir, "*.vb", SearchOption.AllDirectories));
            return all;
        }

        private static bool IsCodeBasedSourceFile(string filePath)
        {
            string content;
            // An unreadable file counts as not containing a report.
            try { content = File.ReadAllText(filePath); }
            catch { return false; }

            if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
                return _csReportBaseRegex.IsMatch(content);

            if (filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
                return _vbReportBaseRegex.IsMatch(content);

            return false;
        }
    }
}
