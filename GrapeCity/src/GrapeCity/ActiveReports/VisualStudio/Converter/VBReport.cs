/*
 * Produces and rewrites the Visual Basic code-behind of a converted report by overriding the base
 * Report's text hooks. GetInintializedComponentText builds the InitializeComponent text from the
 * rpx layout. It asks the code-behind serializer first; otherwise it loads the layout in a
 * designer host, emits VB through CodeDOM and cuts the Sub body out with
 * GetInintializedComponentInnerText. The other overrides edit existing VB source as plain text:
 * the base class, the InitializeReport Sub, the resource manager's GetType argument and Imports
 * lines. Every search here is literal or regex text matching, so code formatted differently from
 * these patterns passes through unchanged.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms.Design;
using EnvDTE;
using Microsoft.VisualBasic;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using ServiceContainer = System.ComponentModel.Design.ServiceContainer;
using CodeNamespace = System.CodeDom.CodeNamespace;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	internal class VBReport : Report
	{
		#region "Methods"
		#region Constants
		/// <summary>
		/// Searched for with plain IndexOf, so a match needs this exact spelling, spacing and
		/// letter case.
		/// </summary>
		private const string INITIALIZECOMPONENT_VB = "Private Sub InitializeComponent()";
		private const string INITIALIZEREPORT_VB1 = "Private Sub InitializeReport()";
		private const string INITIALIZEREPORT_VB2 = "Public Sub InitializeReport()";
		private const string ENDCOMPONENT_VB = "End Sub";
		/// <summary>
		/// Opening of the resource manager construction; ReplaceClassName and FindClassName do
		/// nothing unless this text is present.
		/// </summary>
		private const string RESOURCE_VB_2005 = "New System.ComponentModel.ComponentResourceManager(GetType(";
		#endregion

		#region Internal Methods
		internal VBReport(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports,
			ServiceContainer serviceContainer, IConverterUIService uiService, Encoding encodingToWrite,
			string projectName, string projectFilePath, string projectKind, string defaultNamespace, bool isWebProject,
			IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer, IFileSystem fileSystem)
			: base(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite, projectName, projectFilePath, projectKind, defaultNamespace, isWebProject, projectManagement, codeBehindSerializer, fileSystem)
		{
		}

		/// <summary>
		/// Returns the InitializeComponent body as VB text, optionally the member declarations that
		/// precede it, and the resx bytes. Throws ApplicationException when the designer loader
		/// reports errors or yields no type.
		/// </summary>
		protected override string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName,
			bool hasDataSource, string dsTypeName, bool getMemberVariables, out byte[] resxData, out string memberVariables)
		{
			resxData = null;
			memberVariables = string.Empty;
			// The integration's serializer writes the layout's InitializeComponent; the designer
			// loader below is the fallback where it gives no text.
			string serialized = CodeBehindSerializer?.GetInitializeComponentText(encodingToWrite, rpxFileName, codeFileName, hasDataSource, dsTypeName, getMemberVariables, out resxData, out memberVariables);
			// A serializer result is returned with the resxData and memberVariables it produced; a
			// null serializer makes the ?. chain give null, so the loader path runs.
			if (serialized != null)
				return serialized;
			ConverterDesignerLoader loader = new ConverterDesignerLoader(rpxFileName);
			DesignerHost designerHost = new DesignerHost(ServiceContainer);
			designerHost.LoadDocument(loader);
			// All loader errors are joined into one exception message, one per CRLF-terminated
			// line.
			if (loader.Errors.Count > 0)
			{
				var err = new System.Text.StringBuilder();
				foreach (var errtext in loader.Errors)
				{
					err.AppendFormat("{0}\r\n", errtext);
				}
				throw new ApplicationException(err.ToString());
			}
			// The generated type is named after the code file without its extension, e.g.
			// "Report1.vb" gives "Report1".
			CodeTypeDeclaration codeUnitFromRpxFile = loader.GenerateInitializeComponent(Path.GetFileNameWithoutExtension(codeFileName));
			if (codeUnitFromRpxFile == null)
			{
				throw new ApplicationException(Resources.CouldNotGenerateInitializeComponent);
			}

			// With a data source, a last statement is appended to InitializeComponent that assigns
			// Me.DataSource, cast to dsTypeName, to the field "ds".
			if (hasDataSource)
			{
				foreach (CodeTypeMember member in codeUnitFromRpxFile.Members)
				{
					if (member is CodeMemberMethod)
					{
						CodeMemberMethod method = member as CodeMemberMethod;
						if (method.Name.CompareTo("InitializeComponent") == 0)
						{

							CodeFieldReferenceExpression fieldRef1 = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "ds");
							CodeExpression fieldref2 = new CodeFieldReferenceExpression(new CodeThisReferenceExpression(), "DataSource");
							CodeExpression castExpr = new CodeCastExpression(dsTypeName, fieldref2);
							CodeAssignStatement assignExpr = new CodeAssignStatement(fieldRef1, castExpr);
							method.Statements.Add(assignExpr);
						}
					}
				}
			}


			string textInintializedComponent = GenerateCode(encodingToWrite, codeUnitFromRpxFile);

			if (textInintializedComponent == null)
			{
				throw new ApplicationException("Text returned null for intialize component 1");
			}

			// Resources are read from the loader before it is disposed below.
			resxData = loader.GenerateResources();
			if (getMemberVariables)
			{
				// Member variables are the text between the end of the "Class X Inherits Base"
				// match (its trailing whitespace included) and the whitespace before the
				// InitializeComponent Sub. If either match fails, memberVariables stays empty.
				Match matchClassName = Regex.Match(textInintializedComponent, @"(Class)\s+(?<ClassName>\w+)\s*(Inherits)\s*(?<TypeName>\S+)\s+");
				if (matchClassName.Success)
				{
					// The trailing "()" in this pattern is an empty regex group, so the match does
					// not require the parentheses.
					Match matchInintialize = Regex.Match(textInintializedComponent, @"\s+(Private|Public)\s+(Sub InitializeComponent())");
					if (matchInintialize.Success)
					{
						int indexOfInheritsDeclaration = matchClassName.Index + matchClassName.Length;
						int indexOfInitializeComponent = matchInintialize.Index;
						memberVariables = textInintializedComponent.Substring(indexOfInheritsDeclaration, indexOfInitializeComponent - indexOfInheritsDeclaration);
					}
				}
			}
			// The Sub body is cut out only after the member text has been taken from the full
			// generated text.
			textInintializedComponent = GetInintializedComponentInnerText(textInintializedComponent);
			// Cleanup errors are swallowed, so a failing dispose cannot discard text that was
			// already generated.
			try
			{
				if (loader != null)
				{
					loader.Dispose();
				}
				if (designerHost != null)
				{
					if (designerHost.RootComponent != null)
					{
						designerHost.DestroyComponent(designerHost.RootComponent);
					}
					designerHost.Dispose();
				}
			}
			catch
			{
			}
			return textInintializedComponent;
		}

		/// <summary>
		/// Changes a legacy base class to the SectionReport base, deletes the XmlLayout assignment,
		/// replaces the InitializeReport Sub with replaceText and renames every remaining
		/// InitializeReport to InitializeComponent.
		/// </summary>
		protected override string ReplaceClassNamesInFunctionText(string code, string replaceText, string assemblyAlias)
		{
			// The function code is replaced with replaceText. Patterns are:
			// Private Sub InitializeReport()
			// Public Sub InitializeReport()

			#region Processing for namespace
			int indexOfEndSub = 0;
			int indexOfBaseStart = -1;
			// Singleline lets .* cross lines, so "Inherits" can sit on a later line than the class
			// name; because .* is greedy, the last matching Inherits is used. ExplicitCapture
			// keeps only the named groups.
			Regex regexNameSpace = new Regex(@"(Public)\s+(Class)\s+(?<ClassName>\S+).*(Inherits)\s+(?<BaseClass>ActiveReport|CalroRenamics.ActiveReports.ActiveReport)",
				RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Singleline | RegexOptions.IgnorePatternWhitespace);
			Match matchNameSpace = regexNameSpace.Match(code);

			if (matchNameSpace.Success)
			{
				if (matchNameSpace.Groups["BaseClass"].Success)
				{
					indexOfBaseStart = matchNameSpace.Groups["BaseClass"].Index;
					// Backs up three characters so the IndexOf searches below start just before
					// the matched base name.
					indexOfBaseStart = indexOfBaseStart - 3;
				}
			}
			StringBuilder oldCode = new StringBuilder(code);
			if (indexOfBaseStart != -1)
			{
				// An "ActiveReport" hit is tried only for the short base name: the qualified
				// "CalroRenamics.ActiveReports.ActiveReport" also contains "ActiveReports", whose
				// rewrite would break the name, so it takes the full-name branch.
				int activeReportStartIndex = matchNameSpace.Groups["BaseClass"].Value.Length == "ActiveReport".Length
					? code.IndexOf("ActiveReport", indexOfBaseStart)
					: -1;

				if (activeReportStartIndex == -1)
				{
					activeReportStartIndex = code.IndexOf("CalroRenamics.ActiveReports.ActiveReport", indexOfBaseStart);
					if (activeReportStartIndex != -1)
					{
						int index = activeReportStartIndex + "CalroRenamics.ActiveReports.ActiveReport".Length;
						// The rewrite is skipped when the name is immediately followed by '3', so
						// a base such as ActiveReport3 stays unchanged. The length check covers a
						// name that ends the text.
						if (code.Length <= index || code[index] != '3')
						{
							// The edit uses an index found in the unmodified code, which is valid
							// because nothing before it has changed in the builder.
							oldCode.Remove(activeReportStartIndex, "CalroRenamics.ActiveReports.ActiveReport".Length);
							oldCode.Insert(activeReportStartIndex, "GrapeCity.ActiveReports.SectionReport");
						}
					}
				}
				else
				{
					int index = activeReportStartIndex + "ActiveReport".Length;
					if (code.Length <= index || code[index] != '3')
					{
						oldCode.Remove(activeReportStartIndex, "ActiveReport".Length);
						oldCode.Insert(activeReportStartIndex, "GrapeCity.ActiveReports.SectionReport");
					}
				}
			}
			#endregion

			code = oldCode.ToString();

			//removing a strage string(for 6) "Me.XmlLayout = "CalroRenamics.ActiveReports.Core.Layout.LayoutDoc, CalroRenamics.ActiveReports.Core, Version=6.0.#####.##, Culture=neutral, ..."

			int indexXmlLayout = code.IndexOf("Me.XmlLayout = \"");
			// Removes everything from "Me.XmlLayout = \"" through the first following >"
			// inclusive. Nothing is removed if that closing >" is missing or ends the text.
			if (indexXmlLayout != -1)
			{
				int indexToReplaceEnd = code.IndexOf(">\"", indexXmlLayout);
				if (indexToReplaceEnd != -1)
				{
					indexToReplaceEnd += 2;
					if (indexToReplaceEnd < code.Length)
					{
						code = code.Substring(0, indexXmlLayout) + code.Substring(indexToReplaceEnd, code.Length - indexToReplaceEnd);
					}
				}
			}

			// The Private form is searched first; the Public form is searched only when no Private
			// one exists.
			int indexOfInitializeReport = code.IndexOf(INITIALIZEREPORT_VB1);
			if (indexOfInitializeReport == -1)
			{
				indexOfInitializeReport = code.IndexOf(INITIALIZEREPORT_VB2);
			}

			if (indexOfInitializeReport != -1)
			{
				indexOfEndSub = code.IndexOf(ENDCOMPONENT_VB, indexOfInitializeReport);
			}
			// When InitializeReport is absent this size is meaningless, but the guard below keeps
			// it from being used.
			int sizeOfIRText = indexOfEndSub - indexOfInitializeReport;
			string functionText = string.Empty;

			if (indexOfInitializeReport != -1 && indexOfEndSub != -1 && indexOfEndSub > indexOfInitializeReport)
			{
				functionText = code.Substring(indexOfInitializeReport, sizeOfIRText);
			}

			if (functionText != null && functionText != string.Empty)
			{
				// Trims the line break (and one tab) before End Sub, so "Private Sub
				// InitializeReport()\r\n  x\r\n\tEnd Sub" gives "Private Sub
				// InitializeReport()\r\n  x" and replaceText is still followed by "\r\n\tEnd Sub".
				if (functionText.EndsWith("\r\n\t") || functionText.EndsWith("\r\n"))
				{
					if (functionText.EndsWith("\r\n\t"))
					{
						functionText = functionText.Substring(0, functionText.Length - 3);
					}
					else
					{
						functionText = functionText.Substring(0, functionText.Length - 2);
					}
				}
				// Replace changes every occurrence of this exact text, not only the first.
				code = code.Replace(functionText, replaceText);
			}
			// Also renames calls and any other mention, including text inside comments or strings.
			code = code.Replace("InitializeReport", "InitializeComponent");
			return code;
		}

		/// <summary>
		/// Puts className into the GetType argument of the resource manager construction. The code
		/// is returned unchanged when the construction or a closing ')' is missing.
		/// </summary>
		protected override string ReplaceClassName(string code, string className)
		{
			int startIndexOfResourceClassName = code.IndexOf(RESOURCE_VB_2005);
			if(startIndexOfResourceClassName == -1)
			{
				return code;
			}
			int endIndexOfResourceClassName = code.IndexOf(')', startIndexOfResourceClassName);
			if(endIndexOfResourceClassName == -1)
			{
				return code;
			}
			endIndexOfResourceClassName = code.IndexOf(')', endIndexOfResourceClassName);
			if(endIndexOfResourceClassName == -1)
			{
				return code;
			}
			// Worked example: "…ComponentResourceManager(GetType(Report1))" gives an old span
			// ending at the first ')' after Report1, which is replaced by "…GetType(Report2)"; the
			// outer ")" stays.
			string newResourceCode = RESOURCE_VB_2005 + className + ")";
			string oldResourceCode = code.Substring(startIndexOfResourceClassName, endIndexOfResourceClassName - startIndexOfResourceClassName + 1);
			if(oldResourceCode != string.Empty && oldResourceCode != null)
			{
				code = code.Replace(oldResourceCode, newResourceCode);
			}
			return code;
		}

		protected override string FindClassName(string code)
		{
			// The class name is looked for only in code that builds the resource manager; other
			// code yields an empty string.
			if (code.IndexOf(RESOURCE_VB_2005) == -1)
			{
				return string.Empty;
			}
			// \w+ takes the first "Class X Inherits" in the text; an empty string is returned if
			// none matches.
			Match matchClassName = Regex.Match(code, @"(Class)\s+(?<ClassName>\w+)\s*(Inherits)");
			if (matchClassName.Success && matchClassName.Groups["ClassName"].Success)
			{
				return matchClassName.Groups["ClassName"].Value;
			}
			return string.Empty;
		}

		/// <summary>
		/// Takes the text from "Private Sub InitializeComponent()" up to, but not including, the
		/// last "End Sub" after it. An empty string results when either marker is missing.
		/// </summary>
		protected override string GetInintializedComponentInnerText(string text)
		{
			int indexOfInitializeComponent = -1;
			int indexOfEndSub = 0;
			indexOfInitializeComponent = text.IndexOf(INITIALIZECOMPONENT_VB);

			if (indexOfInitializeComponent != -1)
			{
				// LastIndexOf searches backward from the end over length-1-start characters, which
				// covers everything after the Sub header's first character.
				indexOfEndSub = text.LastIndexOf(ENDCOMPONENT_VB, text.Length - 1, text.Length - 1 - indexOfInitializeComponent);
			}
			string func = string.Empty;

			if (indexOfInitializeComponent != -1 && indexOfEndSub != -1 && indexOfEndSub > indexOfInitializeComponent)
			{
				func = text.Substring(indexOfInitializeComponent, indexOfEndSub - indexOfInitializeComponent);
			}

			// Splitting on '\n' leaves any '\r' on each line, and rejoining with '\n' restores the
			// original line endings.
			List<string> arrText = new List<string>(func.Split('\n'));
			for (int i = arrText.Count - 1; i >= 0; i--)
			{
				if (arrText[i].Trim().StartsWith("New ") && i != 0)
				{
					if (arrText[i - 1].Trim().EndsWith("="))
					{
						continue;
					}
					arrText.RemoveAt(i);
				}
			}
			func = string.Join("\n", arrText.ToArray());

			return func;
		}

		/// <summary>
		/// Fills the namespace and class placeholders of the VB template and writes it to
		/// &lt;dir&gt;\&lt;name&gt;.vb beside the rpx, e.g. "dir\Report1.rpx" gives
		/// "dir\Report1.vb". An existing file is overwritten. Returns the path; the code is
		/// returned through the out parameter.
		/// </summary>
		protected override string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code)
		{
			string typeName = Path.GetFileNameWithoutExtension(rpxFileName);
			string directoryName = Path.GetDirectoryName(rpxFileName);
			code = Resources.ActiveReport_vb;
			code = code.Replace("[!output SAFE_NAMESPACE_NAME]", nameSpace);
			code = code.Replace("[!output SAFE_CLASS_NAME]", typeName);
			string codeFileName = string.Format("{0}\\{1}.vb", directoryName, typeName);
			using (var fileStream = new FileStream(codeFileName, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				using (var writer = new StreamWriter(fileStream, encoding))
				{
					writer.Write(code);
				}
			}
			return codeFileName;
		}

		/// <summary>
		/// Rewrites each Imports statement whose namespace is a key of the map (or lies below one) to its
		/// replacements, as the C# report does for using directives.
		/// </summary>
		protected override string ReplaceStatementNamespaces(string code, IDictionary<string, IList<string>> map)
		{
			return CSharpReport.ReplaceImports(code, map, @"Imports\s+", "Imports {0}", @"^\s*Imports\s+([^\r\n]+)", @"[ \t]*(?=\r?$)");
		}

		/// <summary>
		/// VB code yields no event text here; the result is always empty.
		/// </summary>
		protected override string FindEventsInOldCode(string oldCode)
		{
			return string.Empty;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Wraps the type in the temporary namespace "ARTemp" and generates VB with VBCodeProvider.
		/// The text goes through a MemoryStream in the given encoding and is read back with
		/// byte-order-mark detection. Returns null if no generator is created.
		/// </summary>
		private string GenerateCode(Encoding encodingToWrite, CodeTypeDeclaration codeUnitFromRpxFile)
		{
			CodeGeneratorOptions Options = new CodeGeneratorOptions();
			Options.BracingStyle = "C";
			Options.ElseOnClosing = false;
			Options.IndentString = "    ";
			Options.BlankLinesBetweenMembers = false;

			CodeCompileUnit compileUnit = new CodeCompileUnit();
			CodeNamespace Namespace = new CodeNamespace("ARTemp");
			compileUnit.Namespaces.Add(Namespace);
			Namespace.Types.Add(codeUnitFromRpxFile);

			ICodeGenerator codeGenerator = new VBCodeProvider().CreateGenerator();
			if (codeGenerator == null)
			{
				return null;
			}

			using (MemoryStream mStream = new MemoryStream())
			{
				using (StreamWriter streamWriter = new StreamWriter(mStream, encodingToWrite))
				{
					codeGenerator.GenerateCodeFromCompileUnit(compileUnit, streamWriter, Options);
					// The flush must come before rewinding; otherwise buffered text would not yet
					// be in the stream.
					streamWriter.Flush();
					mStream.Position = 0;

					using (var streamReader = new StreamReader(mStream, encodingToWrite, true))
					{
						return streamReader.ReadToEnd();
					}
				}
			}
		}
		#endregion

		#endregion
	}
}
