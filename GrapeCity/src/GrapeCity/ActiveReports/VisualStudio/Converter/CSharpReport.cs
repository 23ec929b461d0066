/*
 * Converts a report's code-behind into C# for the newer report model, working on source text with
 * regexes and index searches. GetInintializedComponentText produces the new InitializeComponent:
 * it takes the serializer's text when there is some, and otherwise loads the rpx into a
 * DesignerHost, builds a CodeDom type and prints it through GenerateCode.
 * ReplaceClassNamesInFunctionText then swaps the old base class, strips the XmlLayout assignment
 * and puts the new body in place of InitializeReport, keeping event hookups that
 * FindEventsInOldCode lifts out. Other overrides fix the resource-manager typeof, rewrite using
 * directives and write a default code file.
 */
namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	using System;
	using System.IO;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.CodeDom;
	using System.CodeDom.Compiler;
	using System.ComponentModel.Design.Serialization;
	using Microsoft.CSharp;
	using EnvDTE;
	using System.Windows.Forms.Design;
	using System.Diagnostics;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel.Design;
	using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
	using ServiceContainer = System.ComponentModel.Design.ServiceContainer;
	using CodeNamespace = System.CodeDom.CodeNamespace;
	using GrapeCity.ActiveReports.Core.Rendering.Tools;

	/// <summary>
	/// The C# side of the Report conversion; every override here treats code as plain text, so
	/// results depend on the exact spelling the constants and patterns expect.
	/// </summary>
	internal class CSharpReport : Report
	{
		/// <summary>
		/// Brace characters used to find where InitializeReport and InitializeComponent bodies open
		/// and close.
		/// </summary>
		const char StartParenthesis = '{';
		const char EndParenthesis = '}';
		protected const string ENDREGION = "#endregion";
		/// <summary>
		/// Exact declaration texts searched for; a method declared with other modifiers or spacing
		/// is not found.
		/// </summary>
		const string INITIALIZECOMPONENT_CSHARP = "private void InitializeComponent()";
		const string INITIALIZEREPORT_CSHARP1 = "private void InitializeReport()";
		const string INITIALIZEREPORT_CSHARP2 = "public void InitializeReport()";
		const string RESOURCE_CS_2005 = @"new System.ComponentModel.ComponentResourceManager(typeof(";


		internal CSharpReport(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports,
			ServiceContainer serviceContainer, IConverterUIService uiService, Encoding encodingToWrite,
			string projectName, string projectFilePath, string projectKind, string defaultNamespace, bool isWebProject,
			IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer, IFileSystem fileSystem)
			: base(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite, projectName, projectFilePath, projectKind, defaultNamespace, isWebProject, projectManagement, codeBehindSerializer, fileSystem)
		{
		}

		#region Implementations

		protected override string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource, string dsTypeName, bool getMemberVariables, out byte[] resxData, out string memberVariables)
		{
			// Defaults for the out values, left as they are when GenerateCode gives null and the
			// method returns early.
			resxData = null;
			memberVariables = string.Empty;

			// The integration's serializer writes the layout's InitializeComponent; the designer
			// loader below is the fallback where it gives no text.
			string serialized = CodeBehindSerializer?.GetInitializeComponentText(encodingToWrite, rpxFileName, codeFileName, hasDataSource, dsTypeName, getMemberVariables, out resxData, out memberVariables);
			if (serialized != null)
				return serialized;

			// Fallback path: the rpx layout is loaded into a designer host so a CodeDom
			// InitializeComponent can be generated from it.
			ConverterDesignerLoader loader = new ConverterDesignerLoader(rpxFileName);
			DesignerHost host = new DesignerHost(ServiceContainer);
			host.LoadDocument(loader);

			// Every loader error is joined into one exception message, one per line, and the host
			// is disposed before throwing.
			if (loader.Errors.Count > 0)
			{
				StringBuilder errors = new StringBuilder();
				foreach (string error in loader.Errors)
				{
					errors.AppendFormat("{0}\r\n", error);
				}
				host.Dispose();
				throw new ApplicationException(errors.ToString());
			}

			CodeTypeDeclaration codeUnit = loader.GenerateInitializeComponent(Path.GetFileNameWithoutExtension(codeFileName));
			if (codeUnit == null)
			{
				host.Dispose();
				throw new ApplicationException(Resources.CouldNotGenerateInitializeComponent);
			}

			// For data-bound reports, appends this.ds = (dsTypeName)this.DataSource; as the last
			// statement of InitializeComponent.
			if (hasDataSource)
			{
				foreach (CodeTypeMember member in codeUnit.Members)
				{
					if (member is CodeMemberMethod)
					{
						CodeMemberMethod cmeth = member as CodeMemberMethod;
						if (cmeth.Name.CompareTo("InitializeComponent") == 0)
						{
							// This v1-converted report is data bound, so add a call for the subreport to set its data source.
							CodeFieldReferenceExpression lhs = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "ds");
							CodeExpression rhsStart = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "DataSource");
							// Have to cast to dataSetType because DataSource is of supertype DataSource
							CodeExpression rhs = new CodeCastExpression(dsTypeName, rhsStart);
							CodeAssignStatement assignDataSource = new CodeAssignStatement(lhs, rhs);
							cmeth.Statements.Add(assignDataSource);
						}
					}
				}
			}

			string text = GenerateCode(codeUnit, encodingToWrite);
			if (text == null)
			{
				host.Dispose();
				return null;
			}

			resxData = loader.GenerateResources();
			// Member variables are the text between the class header's opening brace and the
			// InitializeComponent declaration, i.e. the generated field declarations; if either
			// pattern misses, memberVariables stays empty.
			if (getMemberVariables)
			{
				Regex classDeclr = new Regex(@"(class)\s+(?<ClassName>\w+)\s*:\s*(?<BaseClass>\S+)\s*({)\s*");
				Match classMatch = classDeclr.Match(text);
				if (classMatch.Success)
				{
					Regex memberDecl = new Regex(@"\s+(private|public)\s+(void InitializeComponent())");
					Match memberMatch = memberDecl.Match(text);
					if (memberMatch.Success)
					{
						int startIndex = classMatch.Index + classMatch.Length;
						int len = memberMatch.Index - startIndex;
						memberVariables = text.Substring(startIndex, len);
					}
				}

			}
			// From here on the text is only the InitializeComponent body, braces included, or
			// empty if that body is not found.
			text = GetInintializedComponentInnerText(text);

			// Cleanup errors are swallowed so the generated text is still returned; the root
			// component is destroyed before the host is disposed.
			try
			{
				if (loader != null)
				{
					loader.Dispose();
				}

				if (host != null)
				{
					if (host.RootComponent != null)
					{
						host.DestroyComponent(host.RootComponent);
					}
					host.Dispose();
				}
			}
			catch
			{
			}

			return text;
		}

		/// <summary>
		/// Only compiled into DEBUG builds; the generated text is discarded.
		/// </summary>
		[Conditional("DEBUG")]
		internal static void DumpCode(CodeTypeDeclaration codeUnit, string message)
		{
			Encoding encodingToWrite = Encoding.ASCII;
			GenerateCode(codeUnit, encodingToWrite);
		}

		/// <summary>
		/// Prints one type as C#: it is placed in a temporary namespace, written with C-style
		/// braces on their own lines, tab indents and no blank lines between members.
		/// </summary>
		static string GenerateCode(CodeTypeDeclaration codeUnit, Encoding encodingToWrite)
		{
			CodeGeneratorOptions option = new CodeGeneratorOptions();
			option.BracingStyle = "C";
			option.ElseOnClosing = false;
			option.IndentString = "\t";
			option.BlankLinesBetweenMembers = false;
			CodeCompileUnit compileUnit = new CodeCompileUnit();
			CodeNamespace codeNamespace = new CodeNamespace("ARTemp");
			compileUnit.Namespaces.Add(codeNamespace);
			codeNamespace.Types.Add(codeUnit);

			ICodeGenerator gen = new CSharpCodeProvider().CreateGenerator();
			if (gen == null)
			{
				return null;
			}

			string text;
			// The code is written to memory, rewound and read back with the same encoding; the
			// reader detects a byte-order mark, so none ends up in the text.
			using (MemoryStream ms = new MemoryStream())
			{
				using (StreamWriter writer = new StreamWriter(ms, encodingToWrite))
				{
					gen.GenerateCodeFromCompileUnit(compileUnit, writer, option);
					writer.Flush();
					ms.Position = 0;
					using (StreamReader sr = new StreamReader(ms, encodingToWrite, true))
					{
						text = sr.ReadToEnd();
					}
				}
			}
			if (text == null)
			{
				throw new ApplicationException("Text returned null for initialize component 1");
			}
			return text;
		}

		/// <summary>
		/// Works in three text passes: base class, XmlLayout removal, then InitializeReport body
		/// replacement and renaming.
		/// </summary>
		protected override string ReplaceClassNamesInFunctionText(string code, string replaceText, string assemblyAlias)
		{
			string oldCode = string.Empty;
			int iBaseBegin = -1;
			int searchStart = 0;

			// Change base class at the class level
			Regex namespaceRegex = new Regex(@"(namespace)\s+(?<NamespaceName>\S+).*{.*(public|private)\s+(class)\s+(?<ClassName>\S+)\s*(:)\s*(?<BaseClass>ActiveReport|CalroRenamics.ActiveReports.ActiveReport)",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
			Match namespaceMatch = namespaceRegex.Match(code);
			if (namespaceMatch.Success)
			{
				if (namespaceMatch.Groups["BaseClass"].Success)
				{
					// Search for the base name starts three characters before the captured group,
					// e.g. group at index 10 gives a search from 7, so the IndexOf below finds
					// that same occurrence.
					iBaseBegin = namespaceMatch.Groups["BaseClass"].Index - 3;
				}
			}

			StringBuilder builder = new StringBuilder(code);
			if (iBaseBegin != -1)
			{
				// A captured value as long as the short name means the short form was matched;
				// otherwise the long qualified form is searched.
				int iBase = namespaceMatch.Groups["BaseClass"].Value.Length == "ActiveReport".Length ? code.IndexOf("ActiveReport", iBaseBegin) : -1;
				if (iBase == -1)
				{
					iBase = code.IndexOf("CalroRenamics.ActiveReports.ActiveReport", iBaseBegin);
					if (iBase != -1)
					{
						int ind = iBase + "CalroRenamics.ActiveReports.ActiveReport".Length;
						// A name directly followed by '3' is left unchanged; the end-of-text check
						// keeps the index read in range.
						if (code.Length <= ind || code[ind] != '3')
						{
							builder.Remove(iBase, "CalroRenamics.ActiveReports.ActiveReport".Length);
							builder.Insert(iBase, "GrapeCity.ActiveReports.SectionReport");
						}
					}
				}
				else
				{
					int ind = iBase + "ActiveReport".Length;
					if (code.Length <= ind || code[ind] != '3')
					{
						builder.Remove(iBase, "ActiveReport".Length);
						builder.Insert(iBase, "GrapeCity.ActiveReports.SectionReport");
					}
				}
			}
			code = builder.ToString();

			// Remove this.XmlLayoutString from the InitializeComponent function
			int iXmlLayout = code.IndexOf("this.XmlLayout = \"");
			if (iXmlLayout != -1)
			{
				int iEndXmlLayout = code.IndexOf(">\";", iXmlLayout);
				if (iEndXmlLayout != -1)
				{
					// The end marker >"; is three characters long, so the cut resumes just after
					// the semicolon.
					iEndXmlLayout += 3; // ">\";" so offset is 3
					code = code.Substring(0, iXmlLayout) + code.Substring(iEndXmlLayout, code.Length - iEndXmlLayout);
				}
			}

			// The private declaration is tried first, then the public one.
			int startInitFunctionIndex = code.IndexOf(INITIALIZEREPORT_CSHARP1);
			if ( startInitFunctionIndex == -1)
			{
				startInitFunctionIndex = code.IndexOf(INITIALIZEREPORT_CSHARP2);
			}

			if (startInitFunctionIndex != -1)
			{
				startInitFunctionIndex = code.IndexOf(StartParenthesis, startInitFunctionIndex);
			}

			if (startInitFunctionIndex != -1)
			{
				searchStart = code.IndexOf(EndParenthesis, startInitFunctionIndex);
			}

			// Add a 1 so that we include both '{' and '}'
			int len = searchStart - startInitFunctionIndex + 1;
			if ((startInitFunctionIndex != -1) && (searchStart != -1) && (searchStart > startInitFunctionIndex))
			{
				oldCode = code.Substring(startInitFunctionIndex, len);
			}

			// Old init function found events to hook to controls or sections.
			string events = FindEventsInOldCode(oldCode);
			if (events != string.Empty)
			{
				// Find the end brace of init function
				replaceText = replaceText.Insert(replaceText.Length - 2, events);
			}

			if (oldCode != null && oldCode != string.Empty)
			{
				// Every identical copy of the old body is replaced, not just the first.
				code = code.Replace(oldCode, replaceText);
			}

			// InitializeReport becomes InitializeComponent
			code = code.Replace("InitializeReport", "InitializeComponent");
			return code;
		}

		protected override string ReplaceClassName(string code, string className)
		{
			// Only a resource manager built with typeof( is handled; without it, or without a
			// following ';', the code is returned unchanged.
			int iResources = code.IndexOf(RESOURCE_CS_2005);
			if (iResources == -1)
			{
				return code;
			}

			int iResEnd = code.IndexOf(";", iResources);
			if (iResEnd == -1)
			{
				return code;
			}

			if (iResources == -1 && iResEnd == -1)
			{
				return code;
			}

			// E.g. ...ComponentResourceManager(typeof(Old)); becomes
			// ...ComponentResourceManager(typeof(NewName)); for every identical occurrence.
			string newResourceLine = RESOURCE_CS_2005 + className + "));";
			string oldResourceLine = code.Substring(iResources, (iResEnd - iResources) + 1);
			if (oldResourceLine != string.Empty && oldResourceLine != null)
			{
				code = code.Replace(oldResourceLine, newResourceLine);
			}

			return code;
		}

		protected override string FindClassName(string code)
		{
			// A class name is reported only when the code creates a resource manager; the first
			// class X : Y declaration found supplies it.
			if (code.IndexOf(RESOURCE_CS_2005) == -1)
			{
				return string.Empty;
			}

			Match classMatchVB = Regex.Match(code, @"(class)\s+(?<ClassName>\w+)\s*:\s*(?<BaseClass>\w+)");
			if (classMatchVB.Success)
			{
				if (classMatchVB.Groups["ClassName"].Success)
				{
					return (classMatchVB.Groups["ClassName"].Value);
				}
			}

			return string.Empty;
		}

		protected override string GetInintializedComponentInnerText(string text)
		{
			int startInitFunctionIndex = text.IndexOf(INITIALIZECOMPONENT_CSHARP);
			if (startInitFunctionIndex != -1)
			{
				startInitFunctionIndex = text.IndexOf(StartParenthesis, startInitFunctionIndex);
			}

			int searchStart = -1;
			if (startInitFunctionIndex != -1)
			{
				// The index returned is taken as the closing brace, and the substring keeps both
				// braces; empty is returned when either end is missing.
				searchStart = FindEndOfInitializeComponent(text, startInitFunctionIndex);
			}

			// Add a 1 so that we include both '{' and '}'
			string oldCode = string.Empty;
			if ((startInitFunctionIndex != -1) && (searchStart != -1) && (searchStart > startInitFunctionIndex))
			{
				oldCode = text.Substring(startInitFunctionIndex, searchStart - startInitFunctionIndex + 1);
			}
			return oldCode;
		}

		protected override string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code)
		{
			// Spaces become underscores, e.g. "My Report.rpx" gives class My_Report in "My Report"
			// folder's My_Report.cs, overwritten if it exists.
			string safeName = Path.GetFileNameWithoutExtension(rpxFileName);
			safeName = safeName.Replace(' ', '_');
			string path = Path.GetDirectoryName(rpxFileName);
			string codeFile = string.Format("{0}\\{1}.cs", path, safeName);

			code = Resources.ActiveReport_cs;
			code = code.Replace("[!output SAFE_NAMESPACE_NAME]", nameSpace);
			code = code.Replace("[!output SAFE_CLASS_NAME]", safeName);

			using (FileStream outstream = new FileStream(codeFile, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				using (StreamWriter writer = new StreamWriter(outstream, encoding))
				{
					writer.Write(code);
				}
			}

			return codeFile;
		}

		/// <summary>
		/// Rewrites each using directive whose namespace is a key of the map (or lies below one) to its
		/// replacements, keeping the suffix; a replacement already among the usings is not repeated.
		/// </summary>
		protected override string ReplaceStatementNamespaces(string code, IDictionary<string, IList<string>> map)
		{
			return ReplaceImports(code, map, @"using\s+", "using {0};", @"^\s*using\s+([^\r\n;]+)", @"\s*;");
		}

		/// <summary>
		/// Shared helper: keyword, format, existingPattern and end let one routine serve different
		/// import syntaxes.
		/// </summary>
		internal static string ReplaceImports(string code, IDictionary<string, IList<string>> map, string keyword, string format, string existingPattern, string end)
		{
			// Longer keys come first in the alternation so "A.B" wins over "A" when both are keys.
			var patterns = map.Keys.OrderByDescending(x => x.Length).Select(Regex.Escape);
			string pattern = @"(^|\n)(?<indent>[ \t]*)" + keyword + "(?<ns>" + string.Join("|", patterns) + @")(?<suffix>(\.[A-Za-z_][A-Za-z0-9_]*)*)" + end;
			// Namespaces already imported, trimmed and compared case-sensitively; the set also
			// grows as replacements are added, so a namespace is emitted at most once.
			var existing = new HashSet<string>(Regex.Matches(code, existingPattern, RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value.Trim()), StringComparer.Ordinal);
			return Regex.Replace(code, pattern, match =>
			{
				// The suffix is re-attached, e.g. map {"Old": ["New"]} turns using Old.Sub; into
				// using New.Sub; with the original indent.
				if (!map.TryGetValue(match.Groups["ns"].Value, out var replacements))
					return match.Value;
				var added = new List<string>();
				foreach (string replacement in replacements)
				{
					string ns = replacement + match.Groups["suffix"].Value;
					if (existing.Add(ns))
						added.Add(match.Groups["indent"].Value + string.Format(format, ns));
				}
				// When every replacement already exists the directive and the newline before it
				// are dropped; several replacements are joined with CRLF.
				return added.Count == 0 ? string.Empty : match.Groups[1].Value + string.Join("\r\n", added);
			}, RegexOptions.Multiline);
		}

		/// <summary>
		/// Returns the text from the start of the first statement containing += up to, but not
		/// including, the next '}', e.g. "{ a = 1; x.E += h; }" yields " x.E += h; ".
		/// </summary>
		protected override string FindEventsInOldCode(string oldCode)
		{
			string events = string.Empty;
			int iCallbackMethods = oldCode.IndexOf("+=");
			if (iCallbackMethods == -1)
			{
				return events;
			}

			int iEndOfStatement = iCallbackMethods;
			int iStartOfStatement = -1;
			// Walks back from += to the previous ';', which ends the statement before the hookup;
			// reaching '{' first means the hookup is the body's first statement, and an exception
			// is thrown.
			do
			{
				if (oldCode[--iEndOfStatement] == ';')
				{
					iStartOfStatement = iEndOfStatement;
					break;
				}
				else if (oldCode[iEndOfStatement] == '{')
				{
					//we technically should not reach start of initializereport
					throw new Exception(" reached the start of InitializeReport");
				}
			}
			while (iStartOfStatement == -1);

			if (iStartOfStatement == -1)
			{
				return events;
			}

			//endOfBrace will always succeed because oldCode ends in }
			int endOfBrace = oldCode.IndexOf('}', iCallbackMethods);
			if (endOfBrace == -1)
			{
				return events;
			}

			++iStartOfStatement;
			if (iStartOfStatement >= oldCode.Length)
			{
				return events;
			}

			events = oldCode.Substring(iStartOfStatement, endOfBrace - iStartOfStatement);
			return events;
		}

		#endregion
	}
}
