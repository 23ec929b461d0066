/*
 * Decides whether legacy report project items need conversion, then converts them. Static scanners
 * parse C# or VB source with Roslyn to read base-class names, and also search .resx and other
 * files for report markers. An instance is built through CreateCSharpReport or CreateVBReport and
 * holds the report path, its code-behind path and its child files. Modify closes the open
 * documents and runs ModifyImpl. A code-based report is rewritten in place with regexes, the
 * CodeProcessor and .resx conversion. An .rpx report is either turned into a code-based report or
 * has its layout saved again, and a Roslyn rewrite of the code file runs last. The encoding
 * helpers at the end detect each file's encoding, and the same choice is used when a file is
 * written back.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using System.ComponentModel.Design.Serialization;
using System.Collections.Generic;
using TypeSyntax = Microsoft.CodeAnalysis.CSharp.Syntax.TypeSyntax;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	/// <summary>
	/// Base for the C# and VB report converters; the abstract members supply the language-specific
	/// code generation and regex rewriting.
	/// </summary>
	public abstract class Report : IConvertableProjectItem, IDisposable
	{
		readonly string _projectName;
		readonly string _projectFilePath;
		readonly string _projectKind;
		readonly string _defaultNamespace;
		readonly bool _isWebProject;
		readonly IReportProjectManagement _projectManagement;
		/// <summary>
		/// Encoding used for every file this instance writes or regenerates.
		/// </summary>
		readonly Encoding _encodingToWrite;

		/// <summary>
		/// Set by the constructor from the caller's flag or from ForceReportReplacement; when true,
		/// an .rpx report is replaced by a generated code-based report.
		/// </summary>
		bool _replaceRpxReports;
		/// <summary>
		/// Starts as the report's main file, but ReplaceRpxReport points it at the new code file,
		/// so MainFile, ToString and later steps see the replacement.
		/// </summary>
		string _rpxFileName;
		/// <summary>
		/// First .cs or .vb child that differs from the main file; ReplaceRpxReport sets it back to
		/// null once that item is deleted from the project.
		/// </summary>
		string _codeFileName;
		/// <summary>
		/// Private copy of the child paths passed to the constructor; empty when null was passed.
		/// </summary>
		readonly IList<string> _allChildFilePaths;
		readonly ServiceContainer _serviceContainer;
		readonly IConverterUIService _uiService;
		protected readonly ICodeBehindSerializer CodeBehindSerializer;
		readonly IFileSystem _fileSystem;

		/// <summary>
		/// Used by UpdateCodeBehind: returns the generated layout text, the resx bytes and, when
		/// asked, member-variable declarations; the last four members rewrite code text for one
		/// language.
		/// </summary>
		protected abstract string GetInintializedComponentText(Encoding encodingToWrite, string rpxFileName, string codeFileName, bool hasDataSource, string dsTypeName, bool getMemberVariables, out byte[] resxData, out string memberVariables);
		protected abstract string ReplaceClassNamesInFunctionText(string code, string replaceText, string assemblyAlias);
		protected abstract string ReplaceClassName(string code, string className);
		protected abstract string FindClassName(string code);
		protected abstract string GetInintializedComponentInnerText(string text);
		protected abstract string GenDefaultCodeFile(Encoding encoding, string rpxFileName, string nameSpace, out string code);
		protected abstract string FindEventsInOldCode(string oldCode);
		protected abstract string ReplaceStatementNamespaces(string code, IDictionary<string, IList<string>> map);

		/// <summary>
		/// Calls are compiled out unless the NUNIT symbol is defined.
		/// </summary>
		[Conditional("NUNIT")]
		static void Log(string message)
		{
			Console.WriteLine(message);
		}

		#region project parsing 

		/// <summary>
		/// Only the first .resx in the list is examined: its result is returned at once, and any
		/// other files are never opened.
		/// </summary>
		public static bool ContainsResourceToConvert(IEnumerable<string> childFilePaths)
		{
			foreach (var fileName in childFilePaths)
			{
				// Files that are not .resx are skipped; with no .resx at all the method returns
				// false.
				if (fileName.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
				{
					var doc = new XmlDocument();
					// DTD processing is prohibited and no resolver is set, so the document cannot
					// pull in external entities or files.
					var xrSettigns = new XmlReaderSettings
										 {
											 DtdProcessing = DtdProcessing.Prohibit,
											 XmlResolver = null,
										 };

					using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					using (var textReader = CreateStreamReader(stream))
					using (var reader = XmlReader.Create(textReader, xrSettigns))
					{
						doc.Load(reader);
					}

					// .resx is considered a .rpx resx file if
					// it has at least one value node that's either
					// an ActiveReports object (e.g. Page Setup), or
					// a report parameter (e.g. $this.Parameters["variable"].Value)

					var root = doc.DocumentElement;
					// An empty document has no root element and counts as nothing to convert.
					if (root == null)
						return false;

					return root.SelectSingleNode("//data[contains(@type,'GrapeCity.ActiveReports')]") != null
						   || root.SelectSingleNode("//assembly[contains(@alias,'GrapeCity.ActiveReports')]") != null
						   || root.SelectSingleNode("//data[contains(@name,'$this.Parameters')]") != null;
				}
			}

			return false;
		}

		/// <summary>
		/// True only for a .cs or .vb file in which some class, nested ones included, lists a base
		/// whose simple name is in Ar7ClassNamesNeedConvert; any other extension returns false
		/// without reading the file.
		/// </summary>
		public static bool IsCodeBased(string filePath)
		{
			if (!IsCodeFile(filePath))
				return false;

			string content = ReadAllText(filePath);

			if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
			{
				var tree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(content);
				var root = tree.GetRoot();
				var classDecls = root.DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.ClassDeclarationSyntax>();
				return classDecls.Any(c => CSharpClassHasBase(c, CodeProcessor.Ar7ClassNamesNeedConvert));
			}
			else // .vb
			{
				var tree = Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(content);
				var root = tree.GetRoot();
				var classBlocks = root.DescendantNodes().OfType<Microsoft.CodeAnalysis.VisualBasic.Syntax.ClassBlockSyntax>();
				return classBlocks.Any(c => VbClassHasBase(c, CodeProcessor.Ar7ClassNamesNeedConvert));
			}
		}

		/// <summary>
		/// The main file's base classes are checked against both name lists; failing that, every
		/// path in allFilePaths is read and searched for corner-radius assignments or the text
		/// "ImageData".
		/// </summary>
		public static bool ContainsReportToConvert(string mainFilePath, IEnumerable<string> allFilePaths)
		{
			if (!IsCodeFile(mainFilePath))
				return false;

			string content = ReadAllText(mainFilePath);
			var baseClassNames = mainFilePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase)
				? GetCSharpBaseClassNames(content)
				: GetVbBaseClassNames(content);

			// case: class derived from GrapeCity.ActiveReports.SectionReport.
			if (baseClassNames.Any(n => IsReportClassName(n, CodeProcessor.ArClassNamesNeedConvert)))
				return true;

			// case: class derived from CalroRenamics.ActiveReports.ActiveReport.
			if (baseClassNames.Any(n => IsReportClassName(n, CodeProcessor.Ar7ClassNamesNeedConvert)))
				return true;

			// The sequence is materialized once, because both scanners below enumerate it in full.
			var files = allFilePaths.ToList();

			if (ContainsReportImplicitAssignments(files) ||
				ContainsImageData(files))
				return true;

			return false;
		}

		private static bool IsCodeFile(string filePath)
		{
			return
				filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) ||
				filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Yields the simple name of each base of every class; DescendantNodes already reaches
		/// nested classes, so a nested class's bases can be yielded twice, which is harmless for
		/// the Any checks that consume this.
		/// </summary>
		private static IEnumerable<string> GetCSharpBaseClassNames(string content)
		{
			var syntaxTree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(content);
			var root = syntaxTree.GetRoot();
			foreach (var classDecl in root.DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.ClassDeclarationSyntax>())
			{
				if (classDecl.BaseList != null)
				{
					foreach (var item in classDecl.BaseList.Types)
					{
						yield return GetCSharpSimpleName(item.Type);
					}

					// Also check nested classes.
					foreach (var inner in classDecl.Members.OfType<Microsoft.CodeAnalysis.CSharp.Syntax.ClassDeclarationSyntax>())
					{
						if (inner.BaseList != null)
						{
							foreach (var item in inner.BaseList.Types)
							{
								yield return GetCSharpSimpleName(item.Type);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Yields every name listed in Inherits clauses; nested class blocks are reached through
		/// DescendantNodes.
		/// </summary>
		private static IEnumerable<string> GetVbBaseClassNames(string content)
		{
			var syntaxTree = Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(content);
			var root = syntaxTree.GetRoot();
			foreach (var classBlock in root.DescendantNodes().OfType<Microsoft.CodeAnalysis.VisualBasic.Syntax.ClassBlockSyntax>())
			{
				foreach (var inherits in classBlock.Inherits)
				{
					foreach (var type in inherits.Types)
					{
						yield return GetVbSimpleName(type);
					}
				}
			}
		}

		/// <summary>
		/// Reduces a base type to its last identifier: "GrapeCity.ActiveReports.SectionReport"
		/// gives "SectionReport", "A.B&lt;T&gt;" gives "B", and "Base&lt;T&gt;" gives "Base"; any
		/// other form, such as "global::X", comes back as its full text.
		/// </summary>
		private static string GetCSharpSimpleName(Microsoft.CodeAnalysis.CSharp.Syntax.TypeSyntax typeSyntax)
		{
			if (typeSyntax is Microsoft.CodeAnalysis.CSharp.Syntax.IdentifierNameSyntax id)
				return id.Identifier.Text;
			if (typeSyntax is Microsoft.CodeAnalysis.CSharp.Syntax.QualifiedNameSyntax qn)
				return qn.Right.Identifier.Text;
			if (typeSyntax is Microsoft.CodeAnalysis.CSharp.Syntax.GenericNameSyntax gn)
				return gn.Identifier.Text;
			return typeSyntax.ToString();
		}

		/// <summary>
		/// Same reduction for VB: "A.B" gives "B"; any other form keeps its full source text.
		/// </summary>
		private static string GetVbSimpleName(Microsoft.CodeAnalysis.VisualBasic.Syntax.TypeSyntax typeSyntax)
		{
			if (typeSyntax is Microsoft.CodeAnalysis.VisualBasic.Syntax.IdentifierNameSyntax id)
				return id.Identifier.Text;
			if (typeSyntax is Microsoft.CodeAnalysis.VisualBasic.Syntax.QualifiedNameSyntax qn)
				return qn.Right.Identifier.Text;
			return typeSyntax.ToString();
		}

		private static bool CSharpClassHasBase(Microsoft.CodeAnalysis.CSharp.Syntax.ClassDeclarationSyntax classDecl, string[] names)
		{
			if (classDecl.BaseList == null)
				return false;

			foreach (var baseType in classDecl.BaseList.Types)
			{
				if (IsReportClassName(GetCSharpSimpleName(baseType.Type), names))
					return true;
			}

			return false;
		}

		private static bool VbClassHasBase(Microsoft.CodeAnalysis.VisualBasic.Syntax.ClassBlockSyntax classBlock, string[] names)
		{
			foreach (var typeSyntax in classBlock.Inherits.SelectMany(inh => inh.Types))
			{
				if (IsReportClassName(GetVbSimpleName(typeSyntax), names))
					return true;
			}

			return false;
		}

		/// <summary>
		/// The comparison is ordinal and ignores case, so "sectionreport" matches "SectionReport".
		/// </summary>
		private static bool IsReportClassName(string className, string[] names)
		{
			foreach (string name in names)
			{
				if (name.Equals(className, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A plain case-sensitive substring search for "ImageData" in each file's text, with no
		/// parsing.
		/// </summary>
		private static bool ContainsImageData(IEnumerable<string> filePaths)
		{
			foreach (var fileName in filePaths)
			{
				string reportText;
				try
				{
					// GetEncodingForFile opens the file too, so it sits inside the try and a
					// missing file is skipped rather than thrown.
					reportText = File.ReadAllText(fileName, GetEncodingForFile(fileName));
				}
				catch (IOException)
				{
					// It is OK, some files may be locked or missing
					continue;
				}
				if (reportText.Contains("ImageData"))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True as soon as any regex key from ScriptUpdater matches anywhere in any readable file;
		/// the replacement values are not used here.
		/// </summary>
		private static bool ContainsReportImplicitAssignments(IEnumerable<string> filePaths)
		{
			foreach (var fileName in filePaths)
			{
				string reportText;
				try
				{
					reportText = File.ReadAllText(fileName, GetEncodingForFile(fileName));
				}
				catch (IOException)
				{
					// It is OK, some files may be locked or missing
					continue;
				}
				foreach (var rxp in GrapeCity.ActiveReports.General.ScriptUpdater.RegexToMatchCornersRadiusImplicitAssignment)
				{
					var matches = rxp.Key.Matches(reportText);
					if (matches.Count > 0)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Handles reports whose main file is source code. Method bodies are rewritten first, then
		/// the whole file goes through the CodeProcessor, then each child file, and finally
		/// picture-property access in code is switched to the renamed resources collected from
		/// every .resx.
		/// </summary>
		void ModifyCodeBasedReport(CodeProcessor codeProcessor, ProcessingMode processingMode)
		{
			if (!IsCodeFile(_rpxFileName))
				return;

			// Update the original ScriptEngine.
			ModifyMethodBodiesInFile(_rpxFileName, string.Empty, GrapeCity.ActiveReports.General.ScriptUpdater.RegexToMatchAR3);
			// Apply the main modifier.
			codeProcessor.ModifyFile(_rpxFileName, _encodingToWrite, processingMode);

			var replacedPictureProperties = new Dictionary<string, string>();
			foreach (var childFile in _allChildFilePaths)
			{
				if (childFile.EndsWith(".RESX", StringComparison.InvariantCultureIgnoreCase))
				{
					// The .resx is converted into memory and written back only after the read
					// stream is closed, because the same path is both input and output.
					MemoryStream ms = new MemoryStream();
					using (var stream = File.OpenRead(childFile))
					{
						ConvertResxFile(stream, ms, _encodingToWrite, replacedPictureProperties);
					}

					File.WriteAllBytes(childFile, ms.ToArray());
				}
				else
					codeProcessor.ModifyFile(childFile, _encodingToWrite, processingMode);
			}

			// Update code-based .rpx: Replace picture resources.
			if (replacedPictureProperties.Count > 0)
				ReplacePictureImageDataInCode(string.Empty, replacedPictureProperties);
		}

		/// <summary>
		/// Applies regex replacements only to the text inside method declarations.
		/// Top-level declarations (using, namespace, imports, field assignments) are unchanged.
		/// </summary>
		static void ModifyMethodBodiesInFile(string filePath, string assemblyAlias, IDictionary<Regex, string> regexes)
		{
			if (!IsCodeFile(filePath))
				return;

			string content = ReadAllText(filePath);
			string modified;
			if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
				modified = ModifyCSharpMethodBodies(content, regexes);
			else
				modified = ModifyVbMethodBodies(content, regexes);

			if (modified != content)
				File.WriteAllText(filePath, modified, GetEncodingForFile(filePath));
		}

		/// <summary>
		/// Each method declaration's span is rewritten as a unit, so text outside methods, such as
		/// usings and field initializers, is never touched.
		/// </summary>
		static string ModifyCSharpMethodBodies(string source, IDictionary<Regex, string> regexes)
		{
			var syntaxTree = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(source);
			var root = syntaxTree.GetRoot();
			var menthods = root.DescendantNodes().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax>();

			// Apply replacements to each method's text, collecting replacements by position (descending to avoid offset shifting).
			var replacements = new SortedDictionary<int, (int length, string newText)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));
			foreach (var method in menthods)
			{
				var span = method.Span;
				var oldText = source.Substring(span.Start, span.Length);
				var newText = GrapeCity.ActiveReports.General.ScriptUpdater.RegexMatchAndReplace(oldText, regexes, null);
				// Only changed spans are recorded; with none, the source string is returned
				// unchanged.
				if (newText != oldText)
					replacements[span.Start] = (span.Length, newText);
			}

			if (replacements.Count == 0)
				return source;

			var sb = new StringBuilder(source);
			foreach (var kvp in replacements)
			{
				// Keys come out in descending order, so replacing a later span never moves the
				// start index of an earlier one.
				sb.Remove(kvp.Key, kvp.Value.length);
				sb.Insert(kvp.Key, kvp.Value.newText);
			}

			return sb.ToString();
		}

		/// <summary>
		/// VB counterpart of ModifyCSharpMethodBodies: MethodBlockSyntax spans are replaced from
		/// the last one back to the first.
		/// </summary>
		static string ModifyVbMethodBodies(string source, IDictionary<Regex, string> regexes)
		{
			var syntaxTree = Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(source);
			var root = syntaxTree.GetRoot();
			var methods = root.DescendantNodes().OfType<Microsoft.CodeAnalysis.VisualBasic.Syntax.MethodBlockSyntax>();

			var replacements = new SortedDictionary<int, (int length, string newText)>(Comparer<int>.Create((a, b) => b.CompareTo(a)));
			foreach (var method in methods)
			{
				var span = method.Span;
				var oldText = source.Substring(span.Start, span.Length);
				var newText = GrapeCity.ActiveReports.General.ScriptUpdater.RegexMatchAndReplace(oldText, regexes, null);
				if (newText != oldText)
					replacements[span.Start] = (span.Length, newText);
			}

			if (replacements.Count == 0)
				return source;

			var sb = new StringBuilder(source);
			foreach (var kvp in replacements)
			{
				sb.Remove(kvp.Key, kvp.Value.length);
				sb.Insert(kvp.Key, kvp.Value.newText);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Loads a .resx from a seekable stream and removes report-parameter data entries. It
		/// converts each element directly under the top-level nodes, then saves the document with
		/// the detected writer settings and outEncoding. replacedPictureProperties collects the
		/// picture resources that were renamed.
		/// </summary>
		public static void ConvertResxFile(Stream inputStream, Stream outStream, Encoding outEncoding, Dictionary<string, string> replacedPictureProperties)
		{
			var doc = new XmlDocument();
			var badXmlPrefixes = new HashSet<string>();
			var xrSettigns = new XmlReaderSettings
									 {
										 DtdProcessing = DtdProcessing.Prohibit,
										 XmlResolver = null,
										 CheckCharacters = false,
									 };
			// XmlWriterSettings are found from the initial content.
			var xwSettigns = GrapeCity.ActiveReports.VisualStudio.Tools.XmlHelper.DetectXmlSettings(inputStream);

			if (!inputStream.CanSeek)
				throw new ArgumentException("Input stream must be seekable", nameof(inputStream));

			inputStream.Seek(0, SeekOrigin.Begin);

			using (var textReader = CreateStreamReader(inputStream))
			using (var reader = XmlReader.Create(textReader, xrSettigns))
			{
				doc.Load(reader);
			}

			foreach (XmlNode node in doc.ChildNodes)
			{
				// Remove Data Elements
				var dataElementNodeList = node.SelectNodes("//data[contains(@name,'$this.Parameters')]");
				if (dataElementNodeList != null)
				{
					// The list is walked backwards while nodes are removed; the "//" XPath
					// searches the whole document whichever child node it starts from.
					for (var i = dataElementNodeList.Count - 1; i >= 0; i--)
					{
						var dataElementNode = dataElementNodeList[i];
						dataElementNode.ParentNode?.RemoveChild(dataElementNode);
					}
				}

				foreach (XmlNode childNode in node.ChildNodes)
					ConvertResxElement(doc, childNode, replacedPictureProperties, badXmlPrefixes);
			}

			xwSettigns.Encoding = outEncoding;
			using (var xmlWriter = XmlWriter.Create(outStream, xwSettigns))
			{
				doc.Save(xmlWriter);
			}
		}

		/// <summary>
		/// Fixes up one .resx element. Namespace declarations bound to the reserved XML namespace
		/// are dropped, picture data is re-encoded and renamed, RTF text is cleaned, and assembly
		/// and type references are mapped to the project's assemblies.
		/// </summary>
		private static void ConvertResxElement(
			XmlDocument doc,
			XmlNode element,
			Dictionary<string, string> replacedPictureProperties,
			HashSet<string> badXmlPrefixes)
		{
			// Remove bad XmlNamespaceDeclaration - in case it exists.
			var badXmlAttribute = element.Attributes?.Cast<XmlAttribute>()
				.FirstOrDefault(attr => attr.Value == @"http://www.w3.org/XML/1998/namespace");
			// The removed prefix is stored in the shared set, so attributes with that prefix on
			// this element and on later elements are rewritten to use "xml".
			if (badXmlAttribute != null && badXmlAttribute.Prefix == "xmlns")
			{
				badXmlPrefixes.Add(badXmlAttribute.LocalName);
				element.Attributes.Remove(badXmlAttribute);
			}
			element.Attributes?.Cast<XmlAttribute>().Where(x => badXmlPrefixes.Contains(x.Prefix)).ToList()
				.ForEach(x => x.Prefix = "xml");

			if (element.Name == "data")
			{
				if (element.Attributes?["name"]?.Value == "$this.Script")
					element.InnerText = GrapeCity.ActiveReports.General.ScriptUpdater.UpdateScript(element.InnerText);
			}

			// After ReplacePictureImageDataInResx every attribute except "name" is removed, so the
			// later "type" mapping does not apply to this element.
			if (element.Name == "data" && element.Attributes?["name"]?.Value?.EndsWith(".ImageData") == true)
			{
				var oldName = element.Attributes["name"].Value;
				ReplacePictureImageDataInResx(element, doc, oldName);
				// ".ImageData" replaced with ".ImageBase64String", because EmbeddedHtml trims long base64 string
				replacedPictureProperties[oldName] = oldName.Replace(".ImageData", ".ImageBase64String");
			}

			if (element.Name == "data" && element.Attributes?["name"]?.Value?.EndsWith(".ImageBytes") == true)
			{
				var name = element.Attributes["name"].Value;
				ReplacePictureImageBytesInResx(element, doc, name);
				// ".ImageBytes" replaced with ".ImageBase64String", because EmbeddedHtml trims long base64 string
				replacedPictureProperties[name] = name.Replace(".ImageBytes", ".ImageBase64String");
			}

			if (element.Name == "data" && element.Attributes?["name"]?.Value?.EndsWith(".RTF") == true)
			{
				// Space, TAB and LF chars are saved as &#x9; &#xA; &#x20; that's why removing them and pasting into resx file crashes.
				element.InnerText = StripInvalidXMLCharacters(element.InnerText);
			}

			if (element.Name == "assembly")
			{
				if (element.Attributes?["alias"] != null)
				{
					// map assembly name (alias) to the alias from project's template
					element.Attributes["alias"].Value = AssemblyNameMapper.MapAssembly(element.Attributes["alias"].Value);
					if (element.Attributes["name"] == null)
						element.Attributes.Append(doc.CreateAttribute("name"));
					// When the mapped assembly is in the GAC, GetFullName gives its full display
					// name; otherwise the alias itself is written as the name.
					element.Attributes["name"].Value = GetFullName(element.Attributes["alias"].Value);
				}
			}

			if (element.Name == "data")
			{
				if (element.Attributes?["type"] != null)
				{
					var typeInfo = element.Attributes["type"].Value.Split(new[] { ',' });
					// Only "TypeName, Assembly" with a single comma is remapped; a fully qualified
					// value such as "T, Asm, Version=..., Culture=..." has more parts and stays
					// unchanged.
					if (typeInfo.Length == 2) // there are 2 parts: type and assembly
					{
						// map assembly name to the internal "alias" from project's template
						var mapped = AssemblyNameMapper.MapAssembly(typeInfo[1].Trim());
						element.Attributes["type"].Value = typeInfo[0].Trim() + ", " + mapped;
					}
				}
			}
		}

		/// <summary>
		/// Keeps tab, LF, CR and the listed ranges and drops anything else, such as 0x01 or 0x0B;
		/// null or empty input gives an empty string.
		/// </summary>
		private static string StripInvalidXMLCharacters(string s)
		{
			if (string.IsNullOrEmpty(s))
				return string.Empty;

			// The output can never be longer than the input, so the capacity and maximum capacity
			// are both the input length.
			var builder = new StringBuilder(s.Length, s.Length);
			foreach (var ch in s)
			{
				// This method accepts all chars valid in use: 
				// #x9 (tab) | #xA (LF) | #xD (CR) | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]
				// which a char in a C# string (which is a series of UTF-16 chars) can be:
				//     #x9 (tab) | #xA (LF) | #xD (CR) | [#x20-#xD7FF] | [#xE000-#xFFFD] | [#x10000-#x10FFFF]
				if (ch == 0x9 || ch == 0xA || ch == 0xD ||
					(ch >= 0x20 && ch <= 0xD7FF) ||
					(ch >= 0xE000 && ch <= 0xFFFD) ||
					(ch >= 0x10000 && ch <= 0x10FFFF))
				{
					builder.Append(ch);
				}
			}
			return builder.ToString();
		}

		/// <summary>
		/// Turns a serialized image stream into a plain base64 string entry. The whitespace-free
		/// text is decoded and deserialized, with only MemoryStream allowed, and the first five
		/// bytes of the stream are dropped.
		/// </summary>
		private static void ReplacePictureImageDataInResx(XmlNode elem, XmlDocument doc, string oldName)
		{
			string storedObj = elem.FirstChild.InnerText
				.Replace(" ", string.Empty)
				.Replace("\t", string.Empty)
				.Replace("\n", string.Empty)
				.Replace("\r", string.Empty);

			MemoryStream ms;
			try
			{
				BinaryFormatter bf = new BinaryFormatter { Binder = new MemoryStreamOnlyBinder() };
				ms = (MemoryStream)bf.Deserialize(new MemoryStream(Convert.FromBase64String(storedObj)));
			}
			catch
			{
				// On any failure, five zero bytes are written, so the five-byte skip below leaves
				// an empty base64 string.
				ms = new MemoryStream();
				for (int i = 0; i < 5; i++)
					ms.WriteByte(0);
			}

			// clear element
			foreach (var attrNode in elem.Attributes.Cast<XmlAttribute>().ToList())
				elem.Attributes.Remove(attrNode);

			var newNameAttr = doc.CreateAttribute("name");
			newNameAttr.Value = oldName.Replace(".ImageData", ".ImageBase64String");
			elem.Attributes.Append(newNameAttr);
			elem.FirstChild.InnerText = Convert.ToBase64String(ms.ToArray(), 5, (int)ms.Length - 5);
		}

		/// <summary>
		/// Re-encodes the whitespace-free base64 text and renames the entry to
		/// ".ImageBase64String"; text that is not valid base64 becomes an empty value.
		/// </summary>
		private static void ReplacePictureImageBytesInResx(XmlNode elem, XmlDocument doc, string oldName)
		{
			string storedObj = elem.FirstChild.InnerText
				.Replace(" ", string.Empty)
				.Replace("\t", string.Empty)
				.Replace("\n", string.Empty)
				.Replace("\r", string.Empty);

			byte[] ibytes;
			try
			{
				ibytes = Convert.FromBase64String(storedObj);
			}
			catch
			{
				ibytes = Array.Empty<byte>();
			}

			// clear element
			foreach (var attrNode in elem.Attributes.Cast<XmlAttribute>().ToList())
				elem.Attributes.Remove(attrNode);

			var newNameAttr = doc.CreateAttribute("name");
			newNameAttr.Value = oldName.Replace(".ImageBytes", ".ImageBase64String");
			elem.Attributes.Append(newNameAttr);
			elem.FirstChild.InnerText = Convert.ToBase64String(
				ibytes, 0, ibytes.Length);
		}

		/// <summary>
		/// Builds four patterns per renamed resource, for C# and VB with Stream and byte-array
		/// casts. For example, this.Picture1.ImageData =
		/// ((System.IO.Stream)(resources.GetObject("Picture1.ImageData"))); becomes
		/// this.Picture1.ImageBase64String = resources.GetString("Picture1.ImageBase64String");
		/// </summary>
		private void ReplacePictureImageDataInCode(string codeAlias, IDictionary<string, string> replacedPictureProperties)
		{
			Dictionary<Regex, string> ManyTemplates = new Dictionary<Regex, string>();
			const RegexOptions templateOptions = RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.CultureInvariant;

			foreach (var pair in replacedPictureProperties)
			{
				// C#: this.Picture.Image = ((System.IO.Stream)(resources.GetObject("Picture.Image")));
				ManyTemplates.Add(new Regex(@"this\." + pair.Key + @"(\s*)(=)(\s*)(\()(\(*)(System\.IO\.Stream)(\))(\)*)(\(*)(resources\.GetObject)(\()(\"")" + pair.Key + @"(\"")(\))(\)*)(\;)", templateOptions), "this." + pair.Value + " = resources.GetString(\"" + pair.Value + "\");");

				// C#: this.Picture.Image = ((byte[])(resources.GetObject("Picture.Image")));
				ManyTemplates.Add(new Regex(@"this\." + pair.Key + @"(\s*)(=)(\s*)(\()(\(*)((System\.)*Byte\[\])(\))(\)*)(\(*)(resources\.GetObject)(\()(\"")" + pair.Key + @"(\"")(\))(\)*)(\;)", templateOptions), "this." + pair.Value + " = resources.GetString(\"" + pair.Value + "\");");

				// VB: Me.Picture.Image = CType(resources.GetObject("Picture.Image"), System.IO.Stream)
				ManyTemplates.Add(new Regex(@"Me\." + pair.Key + @"(\s*)(=)(\s*)(\(*)(CType)(\()(resources\.GetObject)(\()(\"")" + pair.Key + @"(\"")(\))(\s*)(\,)(\s*)(System\.IO\.Stream)(\))(\)*)", templateOptions), "Me." + pair.Value + " = resources.GetString(\"" + pair.Value + "\")");

				// VB: Me.Picture.Image = CType(resources.GetObject("Picture.Image"), Byte())
				ManyTemplates.Add(new Regex(@"Me\." + pair.Key + @"(\s*)(=)(\s*)(\(*)(CType)(\()(resources\.GetObject)(\()(\"")" + pair.Key + @"(\"")(\))(\s*)(\,)(\s*)((System\.)*Byte\(\))(\))(\)*)", templateOptions), "Me." + pair.Value + " = resources.GetString(\"" + pair.Value + "\")");
			}

			// Only method bodies are rewritten, first in every child file and then in the main
			// file; files that are not .cs or .vb are skipped by ModifyMethodBodiesInFile.
			foreach (var childFile in _allChildFilePaths)
			{
				ModifyMethodBodiesInFile(childFile, codeAlias, ManyTemplates);
			}
			ModifyMethodBodiesInFile(_rpxFileName, codeAlias, ManyTemplates);
		}

		/// <summary>
		/// Returns the full display name only for an assembly that loads and comes from the GAC; in
		/// every other case the given name is returned unchanged.
		/// </summary>
		static string GetFullName(string referenceName)
		{
			var assembly = LoadAssembly(referenceName);
			if ((assembly != null) && assembly.GlobalAssemblyCache)
			{
				try
				{
					return assembly.FullName;
				}
				catch
				{
				}
			}

			return referenceName;
		}

		/// <summary>
		/// IOException and BadImageFormatException give null; other exceptions reach the caller.
		/// </summary>
		static System.Reflection.Assembly LoadAssembly(string referenceName)
		{
			try
			{
				return System.Reflection.Assembly.LoadWithPartialName(referenceName);
			}
			catch (IOException)
			{
			}
			catch (BadImageFormatException)
			{
			}

			return null;
		}
		#endregion

		#region Class initialization
		internal static Report CreateCSharpReport(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports,
			ServiceContainer serviceContainer, IConverterUIService uiService, Encoding encodingToWrite,
			string projectName, string projectFilePath, string projectKind, string defaultNamespace, bool isWebProject,
			IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
		{
			Report newReport = new CSharpReport(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite, projectName, projectFilePath, projectKind, defaultNamespace, isWebProject, projectManagement, codeBehindSerializer, fileSystem);
			return newReport;
		}

		internal static Report CreateVBReport(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports,
			ServiceContainer serviceContainer, IConverterUIService uiService, Encoding encodingToWrite,
			string projectName, string projectFilePath, string projectKind, string defaultNamespace, bool isWebProject,
			IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
		{
			Report newReport = new VBReport(rpxFilePath, childFilePaths, replaceRpxReports, serviceContainer, uiService, encodingToWrite, projectName, projectFilePath, projectKind, defaultNamespace, isWebProject, projectManagement, codeBehindSerializer, fileSystem);
			return newReport;
		}

		/// <summary>
		/// The order matters: _codeFileName must be set from the child list before
		/// ForceReportReplacement reads it.
		/// </summary>
		internal Report(string rpxFilePath, IEnumerable<string> childFilePaths, bool replaceRpxReports,
			ServiceContainer serviceContainer, IConverterUIService uiService, Encoding encodingToWrite,
			string projectName, string projectFilePath, string projectKind, string defaultNamespace, bool isWebProject,
			IReportProjectManagement projectManagement, ICodeBehindSerializer codeBehindSerializer = null, IFileSystem fileSystem = null)
		{
			_rpxFileName = rpxFilePath;
			_encodingToWrite = encodingToWrite;
			_isWebProject = isWebProject;
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			_defaultNamespace = defaultNamespace;
			_projectManagement = projectManagement;
			_serviceContainer = serviceContainer;
			_uiService = uiService;
			CodeBehindSerializer = codeBehindSerializer;
			_fileSystem = fileSystem ?? RealFileSystem.Instance;

			var allChildFiles = childFilePaths != null ? new List<string>(childFilePaths) : new List<string>();
			_allChildFilePaths = allChildFiles;

			foreach (var childFilePath in allChildFiles)
			{
				// The first .cs or .vb child other than the main file becomes the code-behind; the
				// loop stops there, so any further code files are ignored.
				if (childFilePath != _rpxFileName)
				{
					if (childFilePath.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) ||
						childFilePath.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase)
						)
					{
						_codeFileName = childFilePath;
						break;
					}
				}
			}

			_replaceRpxReports = replaceRpxReports || ForceReportReplacement();
		}

		/// <summary>
		/// Replacement is forced when an existing .rpx has an existing .cs or .vb code-behind, even
		/// if the caller did not ask for it.
		/// </summary>
		private bool ForceReportReplacement()
		{
			var rpxValid = _fileSystem.Exists(_rpxFileName) && _rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase);
			var rptCodeValid = !string.IsNullOrEmpty(_codeFileName) && _fileSystem.Exists(_codeFileName) &&
				(_codeFileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) ||
				 _codeFileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase));
			return rpxValid && rptCodeValid;
		}
		#endregion

		#region IConvertableProjectItem Members
		public void Dispose()
		{
		}

		public string ProjectName => _projectName;

		public string ProjectFilePath => _projectFilePath;

		public string ProjectKind => _projectKind;

		public string MainFile => _rpxFileName;

		/// <summary>
		/// Rebuilt on each read: the code-behind when it differs from the main file, plus
		/// "&lt;report&gt;.resx" from the child list if that file exists. Web projects look for the
		/// .resx in the global resources folder and return without it when no folder is available.
		/// </summary>
		public IList<string> ChildFiles
		{
			get
			{
				List<string> childFiles = new List<string>();
				// If it is code based report childFiles contain a source file which name is different from rpx file name
				if (!string.IsNullOrEmpty(_codeFileName) && _codeFileName != _rpxFileName)
				{
					childFiles.Add(_codeFileName);
				}
				string reportName = Path.GetFileNameWithoutExtension(_rpxFileName);
				var resxCandidate = _allChildFilePaths.FirstOrDefault(f => string.Equals(Path.GetFileName(f), reportName + ".resx", StringComparison.InvariantCultureIgnoreCase));
				if (_isWebProject)
				{
					var resourcesFolder = _projectManagement.EnsureGlobalResourcesFolder();
					if (resourcesFolder == null)
						return childFiles;

					if (resxCandidate != null)
						resxCandidate = Path.Combine(resourcesFolder, Path.GetFileName(resxCandidate));
				}
				if (!string.IsNullOrEmpty(resxCandidate) && _fileSystem.Exists(resxCandidate))
				{
					childFiles.Add(resxCandidate);
				}
				return childFiles;
			}
		}

		/// <summary>
		/// Returns false without changing anything when the context has no CodeProcessor for this
		/// project. Otherwise it closes the open documents for the report and code file before the
		/// files on disk are rewritten.
		/// </summary>
		bool IConvertableProjectItem.Modify(IConversionContext context, CancellationToken ct)
		{
			var codeProcessor = context.FindCodeProcessor(ProjectName);
			if (codeProcessor == null)
			{
				return false;
			}
			_projectManagement.CloseDocument(_rpxFileName);
			if (_codeFileName != null)
			{
				_projectManagement.CloseDocument(_codeFileName);
			}
			ModifyImpl(codeProcessor, ProcessingMode.FullUpdate);
			return true;
		}

		public override string ToString()
		{
			return _rpxFileName;
		}

		public string GetDisplayName()
		{
			return _rpxFileName;
		}

		public bool CanBeSkipped => false;
		#endregion

		protected ServiceContainer ServiceContainer => _serviceContainer;

		#region ReportModification

		/// <summary>
		/// For a code-based main file, everything is done by ModifyCodeBasedReport. For an .rpx,
		/// the code-behind is loaded or generated and updated; then the .rpx is replaced by the
		/// code, or its layout is saved again, and the resulting code file gets a Roslyn rewrite.
		/// </summary>
		private void ModifyImpl(CodeProcessor codeProcessor, ProcessingMode processingMode)
		{
			if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
			{
				ModifyCodeBasedReport(codeProcessor, processingMode);
				return;
			}

			// Get the code behind for this report.
			string codeFile;
			string code = GetCodeBehind(out codeFile);

			// Attempt to fix up the code behind file and rpx
			byte[] resxFile = null;
			if (!string.IsNullOrEmpty(code))
			{
				UpdateCodeBehind(codeProcessor, codeFile, ref code, out resxFile);
			}

			//Replace RPX report if replaceReports key is true
			if (_replaceRpxReports && code != null)
			{
				//Replace rpx report with code based report
				ReplaceRpxReport(codeFile, code);
				AddResourcesFile(resxFile, codeFile);
			}
			else
			{
				UpdateRpx();
			}

			// Process code file with Roslyn.
			string processingFilePath = null;
			// ReplaceRpxReport clears _codeFileName and points _rpxFileName at the new code file,
			// so after a replacement the second branch picks up that new file.
			if (_codeFileName != null)
				processingFilePath = _codeFileName;
			else if (!_rpxFileName.EndsWith(".RPX", StringComparison.InvariantCultureIgnoreCase))
				processingFilePath = _rpxFileName;

			if (processingFilePath != null)
				ApplyRoslynRewriter(codeProcessor, processingFilePath, processingMode);
		}

		/// <summary>
		/// The file is read with _encodingToWrite, with BOM detection on, and written back with the
		/// same encoding; a .vb extension selects the VB processor and anything else the C# one.
		/// </summary>
		private void ApplyRoslynRewriter(CodeProcessor codeProcessor, string filePath, ProcessingMode processingMode)
		{
			string content;
			using (var stream = _fileSystem.OpenRead(filePath))
			using (var reader = new StreamReader(stream, _encodingToWrite, true))
				content = reader.ReadToEnd();

			var newContent = filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase)
				? codeProcessor.ProcessVbCode(content, processingMode)
				: codeProcessor.ProcessCode(content, processingMode);

			_fileSystem.WriteText(filePath, newContent, _encodingToWrite);
		}

		/// <summary>
		/// When there is no code-behind, one is generated only if replacement is on; otherwise both
		/// codeFile and the result stay null or empty.
		/// </summary>
		private string GetCodeBehind(out string codeFile)
		{
			codeFile = _codeFileName;

			string code = null;
			if (string.IsNullOrEmpty(codeFile))
			{
				string nameSpace = string.IsNullOrEmpty(_defaultNamespace) ? "Default" : _defaultNamespace;

				if (_replaceRpxReports) //For creating a new report code file
				{
					codeFile = GenDefaultCodeFile(_encodingToWrite, _rpxFileName, nameSpace, out code);
				}
			}
			else
			{
				using (Stream file = _fileSystem.OpenRead(_codeFileName))
				{
					using (StreamReader sr = CreateStreamReader(file))
					{
						code = sr.ReadToEnd();
					}
				}
			}

			return code;
		}

		/// <summary>
		/// A null payload, or an empty path from GetResourceFile, means no project item is added;
		/// any exception is swallowed so that the conversion goes on.
		/// </summary>
		private void AddResourcesFile(byte[] resourceFile, string codeFile)
		{
			try
			{
				if (null == resourceFile)
					return;
				string resFile = GetResourceFile(codeFile, resourceFile);
				if (resFile == string.Empty)
					return;
				if (_isWebProject)
				{
					_projectManagement.AddFileAsChildOfItem(codeFile, resFile);
				}
				else
				{
					_projectManagement.AddFileAsChildOfItem(codeFile, resFile);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Loads the .rpx through a designer host, updates its script and saves the layout over the
		/// same file. Loader errors are joined one per line into an ApplicationException, and a
		/// root that is not a SectionReport also throws.
		/// </summary>
		private void UpdateRpx()
		{
			ConverterDesignerLoader loader = new ConverterDesignerLoader(_rpxFileName);
			DesignerHost host = new DesignerHost(_serviceContainer);
			host.LoadDocument(loader);
			if (0 < loader.Errors.Count)
			{
				StringBuilder sbErrors = new StringBuilder();
				foreach (string strError in loader.Errors)
				{
					sbErrors.AppendFormat("{0}\r\n", strError);
				}
				throw new ApplicationException(sbErrors.ToString());
			}
			var report = host.RootComponent as SectionReport;
			if (report == null)
			{
				throw new ApplicationException(string.Format("Could not parse rpx file: {0}.", _rpxFileName));
			}

			report.Script = GrapeCity.ActiveReports.General.ScriptUpdater.UpdateScript(report.Script);
			string targetFile = _rpxFileName;
			var writeSettings = new XmlWriterSettings();
			// Entitize writes line breaks as character references, so they survive in attribute
			// values such as the script.
			writeSettings.NewLineHandling = NewLineHandling.Entitize;
			writeSettings.Encoding = _encodingToWrite;
			using (XmlWriter xw = GrapeCity.ActiveReports.VisualStudio.Tools.XmlHelper.CreateXmlWriter(targetFile, writeSettings))
			{
				report.SaveLayout(xw);
			}
		}

		/// <summary>
		/// The project items are deleted before the new file is written and added, so codeFile can
		/// be the old code-behind's own path. Afterwards _rpxFileName names the code file.
		/// </summary>
		private void ReplaceRpxReport(string codeFile, string code)
		{
			// Delete code file from project
			if (_codeFileName != null)
			{
				_projectManagement.DeleteItem(_codeFileName);
				_codeFileName = null;
			}
			_projectManagement.DeleteItem(_rpxFileName);
			//Create a new code based report
			if (!string.IsNullOrEmpty(code))
			{
				_fileSystem.WriteText(codeFile, code, _encodingToWrite);
			}
			_projectManagement.AddCodeBasedReportToProject(codeFile);
			_rpxFileName = codeFile;
		}

		/// <summary>
		/// Rewrites the code-behind text in code. It first detects a data-source field and any
		/// member-variable declarations, then merges in the generated layout and adds member
		/// variables where none were found. It also updates namespaces and renames the class. Only
		/// CSharpReport and VBReport instances get past the regex checks; code of any other type is
		/// left unchanged.
		/// </summary>
		internal void UpdateCodeBehind(CodeProcessor codeProcessor, string codeFile, ref string code, out byte[] resourceFile)
		{
			resourceFile = null;
			string dsTypeName = string.Empty;

			bool hasDataSource = false;
			Regex regexDSTypeName = null;
			if (this is CSharpReport)
			{
				// For example, "public MyData ds = null;" sets dsTypeName to "MyData" and
				// hasDataSource to true.
				regexDSTypeName = new Regex(@"(public)\s+(?<TypeName>\S+)\s*ds\s*=\s*null;");
			}
			else if (this is VBReport)
			{
				regexDSTypeName = new Regex(@"(Public)\s+ds\s*As\s*(?<TypeName>\S+)\s*=\s*Nothing");
			}

			if (regexDSTypeName != null)
			{
				Match match = regexDSTypeName.Match(code);
				if (match.Success && match.Groups["TypeName"].Success)
				{
					dsTypeName = match.Groups["TypeName"].Value;
					hasDataSource = true;
				}
			}

			// When the code already declares member variables, the generator is told not to
			// produce them; when none are found, its declarations are inserted below.
			bool getMemberVariables = false;
			Regex regexMemberVariables = null;
			if (this is CSharpReport)
			{
				regexMemberVariables = new Regex(@"(private)\s+(?<TypeName>\S+)\s*(?<MemberVariable>\S+)\s*=\s*null;");
			}
			else if (this is VBReport)
			{
				regexMemberVariables = new Regex(@"(Private)\s+(WithEvents)\s+(?<MemberVariable>\S+)\s*As\s*(?<TypeName>\S+)\s*=\s*Nothing");
			}

			if (regexMemberVariables != null)
			{
				Match match = regexMemberVariables.Match(code);
				if (match.Success)
				{
					getMemberVariables = true;
				}
				else
				{
					Regex regexDeclareVariables = null;
					if (this is CSharpReport)
					{
						regexDeclareVariables = new Regex(@"(private)\s+(?<TypeName>\S+)\s*(?<MemberVariable>\S+);");
					}
					else if (this is VBReport)
					{
						regexDeclareVariables = new Regex(@"(Private)\s+(?<MemberVariable>\S+)\s*As\s*(?<TypeName>\S+)");
					}
					if (regexDeclareVariables != null)
					{
						match = regexDeclareVariables.Match(code);
						if (match.Success)
						{
							getMemberVariables = true;
						}
					}
				}

				string memberVariables;
				// Get the rpx definition for the layout.
				string initializeComponentText = GetInintializedComponentText(this._encodingToWrite, this._rpxFileName, codeFile, hasDataSource, dsTypeName, !getMemberVariables, out resourceFile, out memberVariables);

				// In all other places, change the names to use only the prefix of the base class
				code = ReplaceClassNamesInFunctionText(code, initializeComponentText, string.Empty);

				if (!getMemberVariables)
				{
					Regex regexClassDef = null;
					if (this is CSharpReport)
					{
						regexClassDef = new Regex(@"(class)\s+(?<ClassName>\w+)\s*:\s*(?<BaseClass>\S+)\s*({)\s*");
					}
					else if (this is VBReport)
					{
						regexClassDef = new Regex(@"(#Region ""ActiveReports Designer generated code"")\s*");
					}

					if (regexClassDef != null)
					{
						match = regexClassDef.Match(code);
						if (match.Success)
						{
							// C# inserts right after the class header's opening brace; VB inserts
							// right after the designer-code region directive.
							code = code.Insert(match.Index + match.Length, memberVariables + "\r\n\r\n\t\t");
						}
					}
				}

				if (!string.IsNullOrEmpty(code))
				{
					//Replace old namespaces in the code behind with the new ones
					code = ReplaceStatementNamespaces(code, CodeProcessor.NamespacesMap);

					var map = new Dictionary<string, string>
					{
						{ "CalroRenamics.ActiveReports.Document", "GrapeCity.ActiveReports.Document.SectionDocument" },
						{ "CalroRenamics.ActiveReports.DataSources", "GrapeCity.ActiveReports.Data" },
						{ "CalroRenamics.ActiveReports", "GrapeCity.ActiveReports.SectionReportModel" },
					};
					// Longest namespaces first so "CalroRenamics.ActiveReports.Document" wins over
					// its prefix "CalroRenamics.ActiveReports" in the alternation.
					var escapedNamespaces = map.Keys.OrderByDescending(x => x.Length).Select(Regex.Escape);
					// Trailing dotted segments are captured so the whole qualified name is handed
					// to the resolver, e.g. "CalroRenamics.ActiveReports.Document.Page" becomes
					// "GrapeCity.ActiveReports.Document.SectionDocument.Page".
					string namespacePattern = @"\b(" + string.Join("|", escapedNamespaces) + @")(\.[A-Za-z_][A-Za-z0-9_]*)*";
					code = Regex.Replace(code, namespacePattern, m => ResolveNamespaceReplacement(m.Value, map));
				}


				// Rename the class.
				string className = FindClassName(code);
				if (className != string.Empty)
				{
					code = ReplaceClassName(code, className);
				}
			}
		}

		/// <summary>
		/// The longest key that starts the match wins, and the rest is kept:
		/// "…ActiveReports.DataSources.OleDBDataSource" becomes
		/// "GrapeCity.ActiveReports.Data.OleDBDataSource".
		/// </summary>
		private string ResolveNamespaceReplacement(string fullMatch, Dictionary<string, string> namespaceMap)
		{
			foreach (var pair in namespaceMap.OrderByDescending(k => k.Key.Length))
			{
				if (fullMatch.StartsWith(pair.Key))
				{
					string rest = fullMatch.Substring(pair.Key.Length);
					return pair.Value + rest;
				}
			}

			return fullMatch;
		}

		/// <summary>
		/// Writes the resx bytes as "&lt;code file name&gt;.resx" beside the code file, or in the
		/// global resources folder for web projects. If no folder is available, the path is
		/// returned without writing; an empty payload or a write failure gives an empty string.
		/// </summary>
		protected string GetResourceFile(string codeFileName, byte[] resourceData)
		{
			if (resourceData == null || resourceData.Length == 0)
				return string.Empty;

			string directory = Path.GetDirectoryName(codeFileName);
			string outputFileName = Path.GetFileNameWithoutExtension(codeFileName);

			if (directory == null)
			{
				directory = string.Empty;
			}

			outputFileName = Path.Combine(directory, outputFileName + ".resx");
			try
			{
				if (_isWebProject)
				{
					var resourcesFolder = _projectManagement.EnsureGlobalResourcesFolder();
					if (resourcesFolder == null)
						return outputFileName;
					outputFileName = Path.Combine(resourcesFolder, Path.GetFileName(outputFileName));

				}
				// An existing file is truncated and overwritten rather than appended to.
				using (FileStream output = new FileStream(outputFileName, File.Exists(outputFileName) ? FileMode.Truncate : FileMode.Create, FileAccess.Write, FileShare.Read))
				using (BinaryWriter bw = new BinaryWriter(output, _encodingToWrite))
				{
					bw.Write(resourceData, 0, resourceData.Length);
				}
			}
			catch (Exception)
			{
				outputFileName = string.Empty;
			}
			return outputFileName;
		}

		/// <summary>
		/// Scans backward from the end of code, counting '}', and returns the index of the third
		/// closing brace from the end, or 0 when fewer than three are found; for example,
		/// "a{b{c{}}}" returns the index of its first '}'.
		/// </summary>
		protected static int FindEndOfInitializeComponent(string code, int startIndex)
		{
			int endOfInitializeComponent = 0;
			int numClosingBraces = 0;
			for (int i = code.Length - 1; i > 0; i--)
			{
				if (code[i] == '}')
				{
					numClosingBraces++;
				}

				if (numClosingBraces == 3)
				{
					endOfInitializeComponent = i;
					break;
				}
			}

			return endOfInitializeComponent;
		}

		/// <summary>
		/// Calls are compiled out unless DEBUG is defined, and nothing is shown when no UI service
		/// was supplied.
		/// </summary>
		[Conditional("DEBUG")]
		private void ShowMessageBox(string text, string caption)
		{
			_uiService?.ShowMessage(text, caption);
		}
		#endregion

		/// <summary>
		/// With an explicit encoding, BOM detection is on only if that encoding has a preamble.
		/// Without one, a BOM selects UTF-8, valid UTF-8 content selects UTF-8 without a BOM, and
		/// anything else is read as code page 1251.
		/// </summary>
		internal static StreamReader CreateStreamReader(Stream file, Encoding encodingToRead = null)
		{
			if (encodingToRead != null)
			{
				var detectEncodingFromByteOrderMarks = (encodingToRead.GetPreamble().Length != 0);
				return new StreamReader(file, encodingToRead, detectEncodingFromByteOrderMarks);
			}

			if (GrapeCity.ActiveReports.VisualStudio.Tools.EncodingHelper.IsFileBOMExist(file))
				return new StreamReader(file, Encoding.UTF8, true);

			if (GrapeCity.ActiveReports.VisualStudio.Tools.EncodingHelper.IsUTF8Encoding(file))
				return new StreamReader(file, new UTF8Encoding(false), false);

			return new StreamReader(file, Encoding.GetEncoding(1251), false);
		}

		/// <summary>
		/// Makes the same three-way choice as CreateStreamReader, so text read with that reader can
		/// be written back in the file's own encoding.
		/// </summary>
		internal static Encoding GetEncodingForFile(string fileName)
		{
			using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				if (GrapeCity.ActiveReports.VisualStudio.Tools.EncodingHelper.IsFileBOMExist(file))
					return Encoding.UTF8;

				if (GrapeCity.ActiveReports.VisualStudio.Tools.EncodingHelper.IsUTF8Encoding(file))
					return new UTF8Encoding(false);

				return Encoding.GetEncoding(1251);
			}
		}

		internal static string ReadAllText(string fileName)
		{
			using (var file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var reader = CreateStreamReader(file))
				return reader.ReadToEnd();
		}

		/// <summary>
		/// Allows only MemoryStream's full type name during deserialization; any other type throws
		/// a SerializationException, which ReplacePictureImageDataInResx catches and turns into an
		/// empty image.
		/// </summary>
		sealed class MemoryStreamOnlyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				if (typeName == typeof(MemoryStream).FullName)
					return typeof(MemoryStream);

				throw new SerializationException("Unexpected type in image data: " + typeName);
			}
		}
	}
}
