/*
 * Decides whether a C# or Visual Basic source file and its child files need converting and, if any
 * of them does, wraps the group so that a code processor can rewrite it later. CreateCodeFile
 * reads the main file and then each child file in turn. It parses each one with Roslyn to find
 * references to two namespaces, and it checks whether either ScriptUpdater transform would change
 * the text. The first file that needs work stops the scan and yields a CodeFile; if none does, the
 * result is null. Modify later passes every file, main file first, to the processor found for the
 * project.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security;
using GrapeCity.ActiveReports.General;
using System.Threading;
using GrapeCity.ActiveReports.VisualStudio.Tools;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public class CodeFile : IConvertableProjectItem, IDisposable
	{
		private readonly string _mainFilePath;
		private readonly string _projectName;
		private readonly string _projectFilePath;
		private readonly string _projectKind;
		private readonly ProcessingMode _processingMode;
		private readonly IList<string> _childFiles;
		private readonly IList<string> _allFiles;
		private readonly Encoding _encodingToWrite;

		public bool RequiredTextualReplacements { get; }

		public static CodeFile CreateCodeFile(ProcessingMode processingMode, bool isWebSite, string mainFilePath, IEnumerable<string> childFilePaths, string projectName, string projectFilePath, string projectKind, Encoding encodingToWrite)
		{
			var fileName = Path.GetFileName(mainFilePath);
			// The extension check ignores case, so "Form1.Vb" is accepted; any other extension
			// returns null before any file is read.
			if (!fileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase) && !fileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase))
			{
				return null;
			}

			// A null child list becomes an empty one, so the loop below and the constructor's
			// Count call both work.
			var childFiles = childFilePaths != null ? new List<string>(childFilePaths) : new List<string>();
			CheckNamespaces(mainFilePath, out var hasOldNamespaces, out var hasStrykerNamespace, out var requiredTextualReplacements);
			CheckImplicitAssignments(mainFilePath, out var requiredRegexReplacements);
			// A match on the second namespace counts only for web sites; in any other project it
			// is ignored.
			hasStrykerNamespace = hasStrykerNamespace && isWebSite;
			if (hasOldNamespaces || hasStrykerNamespace || requiredTextualReplacements || requiredRegexReplacements)
				return new CodeFile(processingMode, requiredTextualReplacements || hasOldNamespaces, mainFilePath, childFiles, projectName, projectFilePath, projectKind, encodingToWrite);
			
			foreach (var childFile in childFiles)
			{
				CheckNamespaces(childFile, out hasOldNamespaces, out hasStrykerNamespace, out requiredTextualReplacements);
				CheckImplicitAssignments(childFile, out requiredRegexReplacements);
				hasStrykerNamespace = hasStrykerNamespace && isWebSite;
				if (hasOldNamespaces || hasStrykerNamespace || requiredTextualReplacements || requiredRegexReplacements)
					return new CodeFile(processingMode, requiredTextualReplacements || hasOldNamespaces, mainFilePath, childFiles, projectName, projectFilePath, projectKind, encodingToWrite);
			}
			return null;
		}

		internal CodeFile(ProcessingMode processingMode, bool requiredTextualReplacements, string mainFilePath, IList<string> childFilePaths, string projectName, string projectFilePath, string projectKind, Encoding encodingToWrite)
		{
			this._processingMode = processingMode;
			RequiredTextualReplacements = requiredTextualReplacements;
			_mainFilePath = mainFilePath;
			_projectName = projectName;
			_projectFilePath = projectFilePath;
			_projectKind = projectKind;
			_encodingToWrite = encodingToWrite;

			// The list is stored as given, not copied, so ChildFiles hands out the same list the
			// factory built.
			_childFiles = childFilePaths;
			// The main file goes first, so Modify always processes it before its child files.
			_allFiles = new List<string>(childFilePaths.Count + 1) { mainFilePath };
			foreach (var childFile in childFilePaths)
			{
				_allFiles.Add(childFile);
			}
		}

		#region IDisposable Members
		public void Dispose()
		{
		}
		#endregion

		#region IConvertableProjectItem Members

		public string ProjectName => _projectName;

		public string ProjectFilePath => _projectFilePath;

		public string ProjectKind => _projectKind;

		public string MainFile => _mainFilePath;

		public IList<string> ChildFiles => _childFiles;

		/// <summary>
		/// Skipping is allowed only outside FullUpdate and only when no textual or old-namespace
		/// change was found. For example, a file that needs only regex replacements can be skipped
		/// in any other mode.
		/// </summary>
		public bool CanBeSkipped => _processingMode != ProcessingMode.FullUpdate && !RequiredTextualReplacements;

		public bool Modify(IConversionContext context, CancellationToken ct = default)
		{
			var codeProcessor = context.FindCodeProcessor(ProjectName);
			// If no processor is registered for the project, nothing is written and false tells
			// the caller the item was not converted.
			if (codeProcessor == null)
				return false;

			foreach (var file in _allFiles)
			{
				codeProcessor.ModifyFile(file, _encodingToWrite, _processingMode);
			}
			return true;
		}

		public string GetDisplayName() => _mainFilePath;

		#endregion

		public override string ToString() => _mainFilePath;

		private static void CheckNamespaces(string filePath, out bool hasOldNamespaces,
			out bool hasStrykerNamespace, out bool requiredTextualReplacements)
		{
			var fileContent = ReadAllText(filePath);
			// The extension test ignores case here as well; every other path, which in practice
			// means .vb, is parsed as Visual Basic.
			if (filePath.EndsWith(".cs", StringComparison.InvariantCultureIgnoreCase))
			{
				var root = Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(fileContent).GetRoot();
				hasOldNamespaces = CSharpContainsNamespace(root, "CalroRenamics.ActiveReports");
				hasStrykerNamespace = CSharpContainsNamespace(root, "CalroRenamics.Reports");
			}
			else
			{
				var root = Microsoft.CodeAnalysis.VisualBasic.VisualBasicSyntaxTree.ParseText(fileContent).GetRoot();
				hasOldNamespaces = VbContainsNamespace(root, "CalroRenamics.ActiveReports");
				hasStrykerNamespace = VbContainsNamespace(root, "CalroRenamics.Reports");
			}

			// The flag is true whenever the minimal textual update would produce different text,
			// using ordinal string equality.
			requiredTextualReplacements = fileContent != ScriptUpdater.MinTextualUpdate(fileContent);
		}

		private static void CheckImplicitAssignments(string filePath, out bool requiredRegexReplacements)
		{
			var fileContent = ReadAllText(filePath);
			// The file is read again here rather than sharing the text that CheckNamespaces
			// already read.
			requiredRegexReplacements = fileContent != ScriptUpdater.UpdateImplicitAssignments(fileContent);
		}

		private static bool CSharpContainsNamespace(Microsoft.CodeAnalysis.SyntaxNode root, string namespaceName)
		{
			foreach (var node in root.DescendantNodes())
			{
				if (node is Microsoft.CodeAnalysis.CSharp.Syntax.UsingDirectiveSyntax usingDirective)
				{
					// A using directive with no name yields null, which StartsWithNamespace treats
					// as no match.
					if (StartsWithNamespace(usingDirective.Name?.ToString(), namespaceName)) return true;
				}
				else if (node is Microsoft.CodeAnalysis.CSharp.Syntax.QualifiedNameSyntax qualifiedName)
				{
					// Nested qualified names are visited separately, so a reference such as
					// CalroRenamics.ActiveReports.Section is caught through its outer node and its
					// inner prefix alike.
					if (StartsWithNamespace(qualifiedName.ToString(), namespaceName)) return true;
				}
			}

			return false;
		}

		private static bool VbContainsNamespace(Microsoft.CodeAnalysis.SyntaxNode root, string namespaceName)
		{
			foreach (var node in root.DescendantNodes())
			{
				if (node is Microsoft.CodeAnalysis.VisualBasic.Syntax.ImportsStatementSyntax importsStatement)
				{
					foreach (var importsClause in importsStatement.ImportsClauses)
					{
						// The whole clause text is compared, so an aliased import like "X =
						// CalroRenamics.ActiveReports" does not start with the namespace and is not
						// matched here; it can still match through its qualified name node.
						if (StartsWithNamespace(importsClause.ToString(), namespaceName)) return true;
					}
				}
				else if (node is Microsoft.CodeAnalysis.VisualBasic.Syntax.QualifiedNameSyntax qualifiedName)
				{
					if (StartsWithNamespace(qualifiedName.ToString(), namespaceName)) return true;
				}
			}

			return false;
		}

		private static bool StartsWithNamespace(string candidate, string namespaceName)
		{
			// A null or empty candidate never matches.
			if (string.IsNullOrEmpty(candidate)) return false;
			// Requiring the trailing dot keeps a longer sibling name such as CalroRenamics.ReportsX
			// from matching CalroRenamics.Reports.
			return candidate == namespaceName || candidate.StartsWith(namespaceName + ".", StringComparison.Ordinal);
		}

		private static string ReadAllText(string filePath)
		{
			// FileMode.Open throws if the file is missing, and the exception reaches the caller of
			// CreateCodeFile; FileShare.Read still lets other readers open the file at the same
			// time.
			using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var streamReader = CreateStreamReader(stream))
			{
				return streamReader.ReadToEnd();
			}
		}

		private static StreamReader CreateStreamReader(FileStream stream)
		{
			// When a byte order mark is present, the reader is allowed to detect the encoding from
			// it; otherwise UTF-8 is used without detection.
			if (EncodingHelper.IsFileBOMExist(stream))
				return new StreamReader(stream, Encoding.UTF8, true);
			if (EncodingHelper.IsUTF8Encoding(stream))
				return new StreamReader(stream, new UTF8Encoding(false), false);
			return new StreamReader(stream, Encoding.UTF8, false);
		}
	}
}
