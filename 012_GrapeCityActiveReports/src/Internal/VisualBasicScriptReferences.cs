/*
 * Removes Visual Basic Imports statements from report script text, collecting the imported
 * namespaces. Each statement is commented out with an apostrophe, so the result keeps the input's
 * line count. DefaultNamespaces lists Microsoft.VisualBasic modules alongside common System
 * namespaces, and a new array is built on each read.
 */
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class VisualBasicScriptReferences : ScriptReferences
    {
        private const string IMPORT = "Imports ";

        public override IList<string> DefaultNamespaces => new[]
        {
            "Microsoft.VisualBasic.Strings",
            "Microsoft.VisualBasic.Information",
            "Microsoft.VisualBasic.Interaction",
            "Microsoft.VisualBasic.VBMath",
            "Microsoft.VisualBasic.Financial",
            "Microsoft.VisualBasic.Conversion",
            "Microsoft.VisualBasic.ControlChars",
            "Microsoft.VisualBasic.Constants",
            "Microsoft.VisualBasic.DateAndTime",
            "Microsoft.VisualBasic.Globals",
            "System",
            "System.Drawing",
            "System.Diagnostics",
            "System.Data",
            "System.Collections",
            "System.Collections.Generic"
        };

        public override string Parse(string script, out StringCollection namespaces)
        {
            namespaces = new StringCollection();
            if (string.IsNullOrEmpty(script))
                return script;
            var result = new StringBuilder();
            using (TextReader tr = new StringReader(script))
            {
                var first = true;
                while (tr.ReadLine() is string line)
                {
                    if (!first)
                        result.AppendLine();
                    else first = false;
                    var checkLine = line;
                    line = line.Trim();
                    // Lines that are wholly comments are copied unchanged and never treated as
                    // Imports.
                    if (line.StartsWith("'"))
                    {
                        result.Append(checkLine);
                        continue;
                    }
                    // The keyword matches in any letter case, so "imports System.IO" counts as
                    // well.
                    var inportStatement = line.StartsWith(IMPORT, System.StringComparison.InvariantCultureIgnoreCase);
                    // Everything from the first apostrophe onward is removed before the namespace
                    // is taken; unlike the C# version, there is no semicolon to strip.
                    int index = line.IndexOf("'");
                    if (index != -1)
                    {
                        line = line.Substring(0, index);
                    }
                    if (inportStatement)
                    {
                        // Skips the 8-character "Imports " prefix: "Imports System.IO ' note" is
                        // cut to "Imports System.IO ", and trimming then yields "System.IO".
                        line = line.Substring(IMPORT.Length);
                        line = line.Trim();
                        if (!namespaces.Contains(line))
                            namespaces.Add(line);
                        result.Append("'"); //comment out imports statement                
                    }
                    result.Append(checkLine);
                }
            }
            return result.ToString();
        }
    }
}
