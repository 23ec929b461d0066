/*
 * Decides whether a C# or Visual Basic source file and its child files need converting, and if so
 * wraps them for later modification. Each check reads the file from disk. It parses the text with
 * Roslyn to look for CalroRenamics.ActiveReports or CalroRenamics.Reports in imports and qualified
 * names, and compares the text with the output of the ScriptUpdater text and implicit-assignment
 * updates; any difference marks the file. CreateCodeFile returns an instance as soon as the main
 * file or one child qualifies. Modify then passes the main file and then each child, in that
 * order, to the code processor found for the project.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GrapeCity.ActiveReports.General;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
  public class CodeFile : IConvertableProjectItem, IDisposable
  {
    #region Data
    readonly ProcessingMode _processingMode;

    readonly string _mainFilePath;
    readonly string _projectName;
    readonly string _projectFilePath;
    readonly string _projectKind;
    readonly IList<string> _childFiles;
    readonly IList<string> _allFiles;
    readonly System.Text.Encoding _encodingToWrite;

    /// <summary>
    /// True when the file that caused creation needed textual updates or contained old namespaces;
    /// while true, CanBeSkipped is false.
    /// </summary>
    public bool RequiredTextualReplacements { get; }
    #endregion
    #region Construction

    /// <summary>
    /// Returns null for names not ending in .cs or .vb (case ignored), and when neither the main
    /// file nor any child needs a change. The main file is checked first, and the first child that
    /// needs work stops the scan, so later children are not read. Whenever an instance is returned,
    /// it keeps all children.
    /// </summary>
    public static CodeFile CreateCodeFile(ProcessingMode processingMode, bool isWebSite, string mainFilePath, IEnumerable<string> childFilePaths, string projectName,
        string projectFilePath,
        string projectKind, System.Text.Encoding encodingToWrite)
    {
      var mainFileName = Path.GetFileName(mainFilePath);
      if (!(mainFileName.EndsWith(".CS", StringComparison.InvariantCultureIgnoreCase)
            || mainFileName.EndsWith(".VB", StringComparison.InvariantCultureIgnoreCase)))
        return null;

      // A null child list is treated as empty.
      var childFiles = childFilePaths != null ? new List<string>(childFilePaths) : new List<string>();
      CheckNamespaces(mainFilePath, out var hasOldNamespaces, out var hasStrykerNamespaces, out var requiredTextualReplacements);
      CheckImplicitAssignments(mainFilePath, out var requiredRegexReplacements);
      // CalroRenamics.Reports namespaces count only for web sites and are ignored in other
      // projects.
      hasStrykerNamespaces &= isWebSite;

      if (hasOldNamespaces ||
          hasStrykerNamespaces ||
          requiredTextualReplacements ||
          requiredRegexReplacements)
      {
        // The flag passed on is textual updates or old namespaces. A file that qualifies only
        // through CalroRenamics.Reports on a web site, or only through implicit-assignment
        // updates, gives false here.
        return new CodeFile(processingMode, requiredTextualReplacements || hasOldNamespaces, mainFilePath, childFiles, projectName, projectFilePath, projectKind,
            encodingToWrite);
      }

      foreach (var child in childFiles)
      {
        CheckNamespaces(child, out hasOldNamespaces, out hasStrykerNamespaces, out requiredTextualReplacements);
        CheckImplicitAssignments(child, out requiredRegexReplacements);
        hasStrykerNamespaces &= isWebSite;
        if (hasOldNamespaces ||
          hasStrykerNamespaces ||
          requiredTextualReplacements ||
          requiredRegexReplacements)
        {
          return new CodeFile(processingMode, requiredTextualReplacements || hasOldNamespaces, mainFilePath, childFiles, projectName, projectFilePath, projectKind,
              encodingToWrite);
        }
      }

      return null;
    }

    internal CodeFile(ProcessingMode processingMode, bool requiredTextualReplacements, string mainFilePath, IList<string> childFilePaths,
        string projectName,
        string projectFilePath,
        string projectKind, System.Text.Encoding encodingToWrite)
    {
      _processingMode = processingMode;
      RequiredTextualReplacements = requiredTextualReplacements;
      _mainFilePath = mainFilePath;
      _projectName = projectName;
      _projectFilePath = projectFilePath;
      _projectKind = projectKind;
      _encodingToWrite = encodingToWrite;
      _childFiles = childFilePaths;

      // The main file comes first, followed by the children in their given order; Modify processes
      // them in this order.
      _allFiles = new List<string>(childFilePaths.Count + 1) { mainFilePath };
      foreach (var childFilePath in childFilePaths)
        _allFiles.Add(childFilePath);
    }

    public void Dispose()
    {

    }
    #endregion

    #region Properties

    public string ProjectName => _projectName;
    public string ProjectFilePath => _projectFilePath;
    public string ProjectKind => _projectKind;
    public string MainFile => _mainFilePath;
    public IList<string> ChildFiles => _childFiles;

    /// <summary>
    /// Example: an instance created only for implicit-assignment updates, in any mode other than
    /// FullUpdate, can be skipped. FullUpdate or required textual replacements make this false.
    /// </summary>
    public bool CanBeSkipped => _processingMode != ProcessingMode.FullUpdate && !RequiredTextualReplacements;
    #endregion
    #region Methods

    /// <summary>
    /// Returns false without touching any file when the context has no code processor for the
    /// project name. Otherwise each file is passed on with the same encoding and mode, and true is
    /// returned once all have been passed.
    /// </summary>
    public bool Modify(IConversionContext context, CancellationToken ct = default)
    {
      var processor = context.FindCodeProcessor(ProjectName);
      if (processor == null)
        return false;
      foreach (string fileToCheck in _allFiles)
      {
        processor.ModifyFile(fileToCheck, _encodingToWrite, _processingMode);
      }

      return true;
    }

    public string GetDisplayName() => _mainFilePath;

    public override string ToString()
    {
      return _mainFilePath;
    }

    /// <summary>
    /// The extension picks the parser: .cs (case ignored) uses the C# parser and anything else the
    /// Visual Basic one. Roslyn parsing does not throw on bad syntax, so a tree with errors is
    /// still searched.
    /// </summary>
    static void CheckNamespaces(string filePath, out bool hasOldNamespaces, out bool hasStrykerNamespaces, out bool requiredTextualReplacements)
    {
      var text = ReadAllText(filePath);
      if (filePath.EndsWith(".cs", StringComparison.InvariantCultureIgnoreCase))
      {
        var root = CSharpSyntaxTree.ParseText(text).GetRoot();
        hasOldNamespaces = CSharpContainsNamespace(root, "CalroRenamics.ActiveReports");
        hasStrykerNamespaces = CSharpContainsNamespace(root, "CalroRenamics.Reports");
      }
      else
      {
        var root = VisualBasicSyntaxTree.ParseText(text).GetRoot();
        hasOldNamespaces = VbContainsNamespace(root, "CalroRenamics.ActiveReports");
        hasStrykerNamespaces = VbContainsNamespace(root, "CalroRenamics.Reports");
      }

      requiredTextualReplacements = text != ScriptUpdater.MinTextualUpdate(text);
    }

    static void CheckImplicitAssignments(string filePath, out bool requiredRegexReplacements)
    {
      var text = ReadAllText(filePath);
      requiredRegexReplacements = text != ScriptUpdater.UpdateImplicitAssignments(text);
    }

    /// <summary>
    /// Every node is visited, so a qualified name nested inside a using directive or inside a
    /// longer qualified name is also tested on its own. The first hit returns true.
    /// </summary>
    static bool CSharpContainsNamespace(SyntaxNode root, string namespaceName)
    {
      // Encompasses usings in the header and QualifiedNames in the code (GrapeCity.ActiveReports.Document.CalroRenamics.Section)
      foreach (var descendant in root.DescendantNodes())
      {
        if (descendant is UsingDirectiveSyntax usingDirective)
        {
          if (StartsWithNamespace(usingDirective.Name?.ToString(), namespaceName))
            return true;
        }
        else if (descendant is QualifiedNameSyntax qualifiedName)
        {
          if (StartsWithNamespace(qualifiedName.ToString(), namespaceName))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Each Imports clause is tested by its full text, which for an aliased clause starts with the
    /// alias. The qualified name inside such a clause is still visited separately by the walk.
    /// </summary>
    static bool VbContainsNamespace(SyntaxNode root, string namespaceName)
    {
      // Encompasses usings in the header and QualifiedNames in the code (GrapeCity.ActiveReports.Document.CalroRenamics.Section)
      foreach (var descendant in root.DescendantNodes())
      {
        if (descendant is ImportsStatementSyntax importsStatement)
        {
          foreach (var clause in importsStatement.ImportsClauses)
            if (StartsWithNamespace(clause.ToString(), namespaceName))
              return true;
        }
        else if (descendant is Microsoft.CodeAnalysis.VisualBasic.Syntax.QualifiedNameSyntax qualifiedName)
        {
          if (StartsWithNamespace(qualifiedName.ToString(), namespaceName))
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Matches whole segments only. "CalroRenamics.ActiveReports" matches itself and
    /// "CalroRenamics.ActiveReports.Document" but not "CalroRenamics.ActiveReportsX". A null or empty
    /// candidate never matches.
    /// </summary>
    static bool StartsWithNamespace(string candidate, string namespaceName)
    {
      if (string.IsNullOrEmpty(candidate))
        return false;

      return candidate == namespaceName || candidate.StartsWith(namespaceName + ".", StringComparison.Ordinal);
    }

    static string ReadAllText(string filePath)
    {
      // Other processes can still read the file while it is open here.
      using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
      using (var reader = CreateStreamReader(stream))
      {
        return reader.ReadToEnd();
      }
    }

    /// <summary>
    /// With a byte order mark, the reader detects the encoding from it. Text without one that
    /// passes the IsUTF8Encoding check is read with a UTF8Encoding created without a BOM, and all
    /// other text is read as UTF-8 as well.
    /// </summary>
    static StreamReader CreateStreamReader(FileStream stream)
    {
      if (EncodingHelper.IsFileBOMExist(stream))
        return new StreamReader(stream, System.Text.Encoding.UTF8, true);

      if (EncodingHelper.IsUTF8Encoding(stream))
        return new StreamReader(stream, new System.Text.UTF8Encoding(false), false);

      return new StreamReader(stream, System.Text.Encoding.UTF8, false);
    }
    #endregion
  }
}
