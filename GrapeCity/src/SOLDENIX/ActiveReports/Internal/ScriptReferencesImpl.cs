/*
 * Two script-reference parsers, one for C# and one for VB.NET, each with a fixed default namespace
 * list and a Parse method. Parse reads the script line by line, collects the namespaces named in
 * using or Imports directives into a deduplicated collection, and returns the script with those
 * directive lines commented out. All other lines are kept as they were. Lines are rejoined with
 * AppendLine, so line endings become the environment newline and any trailing newline is dropped.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

namespace GrapeCity.ActiveReports.Internal
{
	#region C# ScriptReferences

	internal sealed class CSharpScriptReferences : GrapeCity.ActiveReports.ScriptReferences
	{
		private const string USING = "using ";

		public override IList<string> DefaultNamespaces
		{
			get
			{
				// A new array is built on each get, so a caller's changes never carry into later
				// calls.
				return new string[]
				{
					"System",
					"System.Drawing",
					"System.Diagnostics",
					"System.Data",
					"System.Collections",
					"System.Collections.Generic"
				};
			}
		}

		public override string Parse(string script, out StringCollection namespaces)
		{
			namespaces = new StringCollection();
			// A null or empty script is returned as is, with an empty namespaces collection.
			if (String.IsNullOrEmpty(script))
				return script;

			StringBuilder sb = new StringBuilder();
			using (TextReader reader = new StringReader(script))
			{
				bool first = true;
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (!first)
						sb.AppendLine();
					else
						first = false;

					string value = line;
					line = line.Trim();
					// Whole-line comments pass through before the directive check, so a
					// commented-out using is not collected.
					if (line.StartsWith("//"))
					{
						sb.Append(value);
						continue;
					}

					bool change = line.StartsWith(USING);
					int index = line.IndexOf("//");
					if (index == -1)
					{
						change = change && line.EndsWith(";");
					}
					else
					{
						// A trailing comment is cut off before the semicolon test, so "using
						// System.IO; // io" still counts as a directive.
						line = line.Substring(0, index);
						line = line.Trim();
						change = change && line.EndsWith(";");
					}
					if (change)
					{
						// For "using System.IO;" (length 16) this takes Substring(6, 9), which is
						// "System.IO".
						line = line.Substring(USING.Length, line.Length - USING.Length - 1);
						line = line.Trim();
						if (!namespaces.Contains(line))
							namespaces.Add(line);

						// The original line, indentation included, is kept behind "//", so the
						// directive stays visible but no longer compiles.
						sb.Append("//");
					}
					sb.Append(value);
				}
			}
			return sb.ToString();
		}
	}

	#endregion

	#region VB.NET ScriptReferences

	internal sealed class VisualBasicScriptReferences : GrapeCity.ActiveReports.ScriptReferences
	{
		private const string IMPORT = "Imports ";

		public override IList<string> DefaultNamespaces
		{
			get
			{
				return new string[]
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
			}
		}

		public override string Parse(string script, out StringCollection namespaces)
		{
			namespaces = new StringCollection();
			if (String.IsNullOrEmpty(script))
				return script;

			StringBuilder sb = new StringBuilder();
			using (TextReader reader = new StringReader(script))
			{
				bool first = true;
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					if (!first)
						sb.AppendLine();
					else
						first = false;

					string value = line;
					line = line.Trim();
					if (line.StartsWith("'"))
					{
						sb.Append(value);
						continue;
					}

					// The match ignores case, and no terminating semicolon is required.
					bool change = line.StartsWith(IMPORT, StringComparison.InvariantCultureIgnoreCase);
					int index = line.IndexOf("'");
					if (index != -1)
						line = line.Substring(0, index);

					if (change)
					{
						// For "Imports System.IO ' x", the comment is already cut, so Substring(8)
						// plus Trim gives "System.IO".
						line = line.Substring(IMPORT.Length);
						line = line.Trim();
						if (!namespaces.Contains(line))
							namespaces.Add(line);

						sb.Append("'");
					}
					sb.Append(value);
				}
			}
			return sb.ToString();
		}
	}

	#endregion
}
