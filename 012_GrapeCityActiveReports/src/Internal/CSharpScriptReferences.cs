/*
 * Strips C# using directives out of report script text line by line, collecting the namespaces
 * they name and turning each directive into a comment. Lines are rejoined with line breaks only
 * between them, so the result has exactly as many lines as the input script.
 */
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace GrapeCity.ActiveReports.Internal
{
    internal sealed class CSharpScriptReferences : ScriptReferences
    {
        private const string USING = "using ";

        /// <summary>
        /// A new array is built on every read, so callers should not expect the same instance
        /// twice.
        /// </summary>
        public override IList<string> DefaultNamespaces => new[]
            {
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
            // Null or empty input comes back unchanged, while namespaces is still a fresh empty
            // collection.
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
                    // Whole-line comments are copied with their original indentation and are never
                    // checked for directives.
                    if (line.StartsWith("//"))
                    {
                        result.Append(checkLine);
                        continue;
                    }

                    var isUsingStatement = line.StartsWith(USING);
                    // A trailing // comment is cut off before the semicolon check, so "using
                    // System.Text; // x" is tested as "using System.Text;".
                    var index = line.IndexOf("//");
                    if (index == -1)
                    {
                        isUsingStatement = isUsingStatement && line.EndsWith(";");
                    }
                    else
                    {
                        line = line.Substring(0, index);
                        line = line.Trim();
                        isUsingStatement = isUsingStatement && line.EndsWith(";");
                    }

                    if (isUsingStatement)
                    {
                        // Drops the leading "using " and the final ';': for "using System.Text;"
                        // (length 18) this takes 11 characters from index 6, giving "System.Text".
                        line = line.Substring(USING.Length, line.Length - (USING.Length + 1));
                        line = line.Trim();
                        // Repeated namespaces are skipped by exact comparison.
                        if (!namespaces.Contains(line))
                            namespaces.Add(line);
                        // The // goes in front of the untrimmed original line, which disables the
                        // directive but keeps its text and the line count.
                        result.Append("//"); //comment out using statement                
                    }
                    result.Append(checkLine);
                }
            }
            return result.ToString();
        }
    }
}
