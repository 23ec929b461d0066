/*
 * Maps an old reference assembly name to the name used after conversion. MapAssembly leaves
 * System. and Microsoft. names alone, and it strips a .v7 to .v12 suffix from versioned names
 * under the patterns' fixed prefix. It then looks the result up in the case-insensitive table
 * built by MakeOldToNewRefsMap. Names missing from the table fall back to prefix renaming, which
 * uses the text before the first dot of the executing assembly's full name. The static constructor
 * builds the table and the patterns once, before first use, and afterwards they are only read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    public static class AssemblyNameMapper
    {
        /// <summary>
        /// Maps old names to new names, with keys compared case-insensitively. Values are plain
        /// assembly names, except for one entry that holds a full display name.
        /// </summary>
        private static readonly IDictionary<string, string> _oldToNewRefsMap;
        /// <summary>
        /// Each key is the suffix to strip (".v7" to ".v12"), paired with a compiled,
        /// case-insensitive regex that recognises a name carrying that suffix.
        /// </summary>
        private static readonly IDictionary<string, Regex> _oldReferencePatterns;

        static AssemblyNameMapper()
        {
            _oldReferencePatterns = new Dictionary<string, Regex>();
            _oldToNewRefsMap = MakeOldToNewRefsMap();

            // The loop runs to 13, but the test below admits only 7 to 12, so six patterns are
            // added.
            for (int i = 7; i <= 13; i++)
            {
                if (i <= 12)
                {
                    var version = i.ToString(CultureInfo.InvariantCulture);
                    // Example for 9: the key is ".v9", and the regex accepts a name under the
                    // fixed prefix that ends in v9, optionally followed by a .dll extension.
                    _oldReferencePatterns.Add($".v{version}",
                        new Regex($@"^GrapeCity\.ActiveReports\.[\S]*v{version}(.dll)?$",
                            RegexOptions.IgnoreCase | RegexOptions.Compiled));
                }
            }
        }

        /// <summary>
        /// A null name throws NullReferenceException at the first StartsWith call.
        /// </summary>
        public static string MapAssembly(string name)
        {
            // Framework names return before any pattern or table lookup, so they are never
            // renamed.
            if (name.StartsWith("System.", StringComparison.InvariantCultureIgnoreCase) ||
                name.StartsWith("Microsoft.", StringComparison.InvariantCultureIgnoreCase))
            {
                return name;
            }

            // At most one suffix is stripped, because the loop stops at the first pattern that
            // matches.
            foreach (var pattern in _oldReferencePatterns)
            {
                if (pattern.Value.IsMatch(name))
                {
                    // Replace removes each exact, case-sensitive occurrence of the key. For
                    // example, a name ending in Viewer.v9.dll becomes one ending in Viewer.dll and
                    // keeps its extension for the table lookup.
                    name = name.Replace(pattern.Key, string.Empty);
                    break;
                }
            }

            // Because table keys compare case-insensitively, old names that differ only in casing
            // get the same new name.
            if (_oldToNewRefsMap.TryGetValue(name, out var newName))
            {
                return newName;
            }

            var arNewName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split('.')[0];

            // Names not in the table keep their suffix and are renamed by prefix only, so
            // "Fennetix.Data.X" keeps ".Data.X" under the new prefix. Any name matching neither
            // prefix is returned as is.
            if (name.StartsWith("Fennetix.Data", StringComparison.InvariantCultureIgnoreCase))
            {
                return name.Replace("Fennetix", arNewName);
            }

            if (name.StartsWith("GrapeCity.ActiveReports", StringComparison.InvariantCultureIgnoreCase))
            {
                return name.Replace("GrapeCity", arNewName);
            }

            // A name that reaches this line matched no version pattern, since all of those begin
            // with the prefix tested just above, so it is returned exactly as given.
            return name;
        }

        /// <summary>
        /// Each call builds a fresh dictionary. The static field keeps the one built at type
        /// initialisation, so changes to a returned copy do not affect MapAssembly.
        /// </summary>
        public static IDictionary<string, string> MakeOldToNewRefsMap()
        {
            // With this comparer, two keys that differ only in case would throw ArgumentException
            // during type initialisation. The unprefixed ActiveReports.Document key maps to a full
            // display name with version, culture and token, and MapAssembly returns that string
            // verbatim.
            return new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
            {
                {"ActiveReports.Interop", "SOLDENIX.ActiveReports.Interop"},
                {"ActiveReports.Interop64", "SOLDENIX.ActiveReports.Interop"},
                {"ActiveReports.Chart", "SOLDENIX.ActiveReports.Chart"},
                {"ActiveReports.Document", "SOLDENIX.ActiveReports, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff"},
                {"ActiveReports", "SOLDENIX.ActiveReports"},
                {"ActiveReports3", "SOLDENIX.ActiveReports"},
                {"ActiveReports6", "SOLDENIX.ActiveReports"},
                {"ActiveReports.Viewer", "SOLDENIX.ActiveReports.Viewer.Win"},
                {"ActiveReports.Viewer3", "SOLDENIX.ActiveReports.Viewer.Win"},
                {"ActiveReports.Viewer6", "SOLDENIX.ActiveReports.Viewer.Win"},
                {"ActiveReports.Design", "SOLDENIX.ActiveReports.Design.Win"},
                {"ActiveReports.Design2", "SOLDENIX.ActiveReports.Design.Win"},
                {"ActiveReports.Design3", "SOLDENIX.ActiveReports.Design.Win"},
                {"ActiveReports.Design6", "SOLDENIX.ActiveReports.Design.Win"},
                {"ActiveReports.PdfExport", "SOLDENIX.ActiveReports.Export.Pdf"},
                {"ActiveReports.HtmlExport", "SOLDENIX.ActiveReports.Export.Html"},
                {"ActiveReports.RtfExport", "SOLDENIX.ActiveReports.Export.Word"},
                {"ActiveReports.TextExport", "SOLDENIX.ActiveReports.Export.Xml"},
                {"ActiveReports.TiffExport", "SOLDENIX.ActiveReports.Export.Image"},
                {"ActiveReports.XlsExport", "SOLDENIX.ActiveReports.Export.Excel"},
                {"ActiveReports.Web", "SOLDENIX.ActiveReports.Web"},
                {"CalroRenamics.Reports", "SOLDENIX.ActiveReports"},
                {"CalroRenamics.Reports.Calendar", "SOLDENIX.ActiveReports.Design.Win"},
                {"CalroRenamics.Reports.Dashboard", "SOLDENIX.ActiveReports.Design.Win"},
                {"CalroRenamics.Reports.Design", "SOLDENIX.ActiveReports.Design.Win"},
                {"CalroRenamics.Reports.OracleClient", "SOLDENIX.ActiveReports"},
                {"CalroRenamics.Reports.Diagnostics", "SOLDENIX.ActiveReports"},
                {"CalroRenamics.Reports.Extensibility", "SOLDENIX.ActiveReports"},
                {"CalroRenamics.Reports.Rendering.Excel", "SOLDENIX.ActiveReports.Export.Excel"},
                {"CalroRenamics.Reports.Rendering.Graphics", "SOLDENIX.ActiveReports.Export.Image"},
                {"CalroRenamics.Reports.Rendering.Graphics.Unsafe", "SOLDENIX.ActiveReports.Export.Image"},
                {"CalroRenamics.Reports.Rendering.Html", "SOLDENIX.ActiveReports.Export.Html"},
                {"CalroRenamics.Reports.Rendering.Pdf", "SOLDENIX.ActiveReports.Export.Pdf"},
                {"CalroRenamics.Reports.Rendering.Word", "SOLDENIX.ActiveReports.Export.Word"},
                {"CalroRenamics.Reports.Rendering.Xml", "SOLDENIX.ActiveReports.Export.Xml"},
                {"CalroRenamics.Reports.Web", "SOLDENIX.ActiveReports.Web"},
                {"CalroRenamics.Reports.Windows.Forms", "SOLDENIX.ActiveReports.Viewer.Win"},
                {"GrapeCity.ActiveReports.Interop64", "SOLDENIX.ActiveReports.Interop"},
                {"GrapeCity.ActiveReports.Calendar", "SOLDENIX.ActiveReports.Design.Win"},
                {"GrapeCity.ActiveReports.Dashboard", "SOLDENIX.ActiveReports.Design.Win"},
                {"GrapeCity.ActiveReports.ArsClient", "SOLDENIX.ActiveReports.Viewer.Win"},
                {"GrapeCity.ActiveReports.OracleClient", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Extensibility", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Diagnostics", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Export.Xaml", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Export.Svg", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Export.Document", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Export.Image.Unsafe", "SOLDENIX.ActiveReports.Export.Image"},
                {"GrapeCity.ActiveReports.Document", "SOLDENIX.ActiveReports"},
                {"GrapeCity.ActiveReports.Core.Svg", "SOLDENIX.ActiveReports"},
                {"GrapeCity.DataVisualization.Chart", "SOLDENIX.ActiveReports"},
                {"Fennetix.Data.VBFunctionLib", "SOLDENIX.ActiveReports"},
                {"Fennetix.Data.ExpressionInfo", "SOLDENIX.ActiveReports"},
                {"Fennetix.Data.DataEngine", "SOLDENIX.ActiveReports"},
                {"VELROVEX.Data.VBFunctionLib", "SOLDENIX.ActiveReports"},
                {"VELROVEX.Data.ExpressionInfo", "SOLDENIX.ActiveReports"},
                {"VELROVEX.Data.DataEngine", "SOLDENIX.ActiveReports"},
                {"SOLDENIX.Data.VBFunctionLib", "SOLDENIX.ActiveReports"},
                {"SOLDENIX.Data.ExpressionInfo", "SOLDENIX.ActiveReports"},
                {"SOLDENIX.Data.DataEngine", "SOLDENIX.ActiveReports"},
                {"SOLDENIX.ActiveReports.Advanced.Win", "SOLDENIX.ActiveReports.Design.Win"},
                {"VELROVEX.ActiveReports.Advanced.Win", "SOLDENIX.ActiveReports.Design.Win"},
                {"SOLDENIX.ActiveReports.Editor.Net", "SOLDENIX.ActiveReports.Design.Win"},
                {"VELROVEX.ActiveReports.Editor.Net", "SOLDENIX.ActiveReports.Design.Win"},
                {"SOLDENIX.ActiveReports.Export.Pdf.Win", "SOLDENIX.ActiveReports.Export.Pdf"},
                {"VELROVEX.ActiveReports.Export.Pdf.Win", "SOLDENIX.ActiveReports.Export.Pdf"},
                {"SOLDENIX.ActiveReports.Export.Image.Win", "SOLDENIX.ActiveReports.Export.Image"},
                {"VELROVEX.ActiveReports.Export.Image.Win", "SOLDENIX.ActiveReports.Export.Image"},
            };
        }
    }
}
