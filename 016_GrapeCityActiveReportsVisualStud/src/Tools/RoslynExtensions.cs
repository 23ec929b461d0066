using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using Microsoft.VisualStudio.ComponentModelHost;
using Microsoft.VisualStudio.LanguageServices;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

internal static class RoslynExtensions
{
	internal static SemanticModel? TryGetSemanticModel(this string filePath)
	{
		try
		{
			// Get the VisualStudioWorkspace from ComponentModel service
			var componentModel = ServiceProvider.GlobalProvider.GetService(typeof(SComponentModel)) as IComponentModel;
			var workspace = componentModel?.GetService<VisualStudioWorkspace>();
			if (workspace == null) return null;

			// Find the document by file path
			var document = workspace.CurrentSolution.GetDocumentIdsWithFilePath(filePath)
				.Select(id => workspace.CurrentSolution.GetDocument(id))
				.FirstOrDefault();
			if (document == null) return null;

			// Use JoinableTaskFactory to safely execute async code
			return ThreadHelper.JoinableTaskFactory.Run(async () =>
			{
				// Bounds the wait so a slow or stalled semantic build cannot hang the UI thread; a
				// timeout surfaces as a cancellation, which the outer catch turns into null.
				var cts = new CancellationTokenSource(5000); // 5 second timeout
				try
				{
					return await document.GetSemanticModelAsync(cts.Token);
				}
				finally
				{
					cts.Dispose();
				}
			});
		}
		catch
		{
			// Any failure, including cancellation, means "no model available" to callers rather
			// than an error.
			return null;
		}
	}

	/// <summary>
	/// Yields classes in document order, nested ones included, for both C# and VB trees, since a
	/// project may hold either language.
	/// </summary>
	internal static IEnumerable<INamedTypeSymbol> GetClassSymbols(this SemanticModel semanticModel)
	{
		var root = semanticModel.SyntaxTree.GetRoot();

		foreach (var node in root.DescendantNodes())
		{
			INamedTypeSymbol? symbol = node switch
			{
				ClassDeclarationSyntax csClass => semanticModel.GetDeclaredSymbol(csClass),
				ClassBlockSyntax vbClass => semanticModel.GetDeclaredSymbol(vbClass),
				_ => null
			};

			if (symbol != null)
				yield return symbol;
		}
	}

	/// <summary>
	/// Uses only the namespace and the simple name, so a nested class "N.Outer.Inner" yields
	/// "N.Inner" and generic arguments are dropped.
	/// </summary>
	internal static string? GetTypeFullName(this ITypeSymbol? typeSymbol)
	{
		if (typeSymbol == null) return null;

		var namespaceSymbol = typeSymbol.ContainingNamespace;
		if (namespaceSymbol == null || namespaceSymbol.IsGlobalNamespace)
			return typeSymbol.Name;

		return namespaceSymbol.ToDisplayString() + '.' + typeSymbol.Name;
	}

	/// <summary>
	/// Determines the inheritance relationship between a symbol's base type and a target class name.
	/// </summary>
	/// <param name="typeSymbol">The symbol whose base type to inspect.</param>
	/// <param name="fullClassName">The fully-qualified name to compare against.</param>
	/// <returns><see cref="ImplementationType.Direct"/> if the base type matches, <see cref="ImplementationType.Indirect"/> if a grandparent matches, or <see cref="ImplementationType.No"/> otherwise.</returns>
	internal static ImplementationType GetInheritanceTypeForSymbol(this INamedTypeSymbol typeSymbol, string fullClassName)
	{
		if (typeSymbol?.BaseType == null)
			return ImplementationType.No;

		// Only two levels are checked: the base type is Direct, its base is Indirect, and anything
		// deeper counts as No.
		if (GetTypeFullName(typeSymbol.BaseType) == fullClassName)
			return ImplementationType.Direct;

		if (typeSymbol.BaseType.BaseType != null && GetTypeFullName(typeSymbol.BaseType.BaseType) == fullClassName)
			return ImplementationType.Indirect;

		return ImplementationType.No;
	}

	/// <summary>
	/// Extracts the simple (unqualified) name from a fully-qualified type name.
	/// </summary>
	internal static string GetSimpleName(string fullName)
	{
		if (string.IsNullOrEmpty(fullName))
			return fullName;
		int lastDot = fullName.LastIndexOf('.');
		// For example "A.B.Report" gives "Report"; a name without a dot comes back unchanged.
		return lastDot >= 0 ? fullName.Substring(lastDot + 1) : fullName;
	}

	/// <summary>
	/// Parses class information from a source file using Roslyn's SyntaxTree, without requiring project context.
	/// </summary>
	internal static ParsedClassInfo[] ParseClassInfos(this string filePath)
	{
		string source;
		try
		{
			source = File.ReadAllText(filePath);
		}
		catch
		{
			return [];
		}

		if (filePath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
			return ParseCSharpClassInfos(source);
		else if (filePath.EndsWith(".vb", StringComparison.OrdinalIgnoreCase))
			return ParseVBClassInfos(source);
		return [];
	}

	private static ParsedClassInfo[] ParseCSharpClassInfos(string source)
	{
		var tree = CSharpSyntaxTree.ParseText(source);
		var root = tree.GetRoot();
		var classes = new List<ParsedClassInfo>();

		foreach (var classDecl in root.DescendantNodes().OfType<ClassDeclarationSyntax>())
		{
			string ns = GetEnclosingCSharpNamespace(classDecl);
			string className = classDecl.Identifier.Text;
			string fullName = string.IsNullOrEmpty(ns) ? className : $"{ns}.{className}";

			// Base names are kept as written in source, unresolved, so they may be simple,
			// qualified or aliased; interfaces in the base list are included too.
			string[] baseTypeNames = classDecl.BaseList is { } baseList
				? baseList.Types.Select(t => t.Type.ToString()).ToArray()
				: [];

			classes.Add(new ParsedClassInfo(fullName, baseTypeNames));
		}
		return [.. classes];
	}

	private static ParsedClassInfo[] ParseVBClassInfos(string source)
	{
		var tree = VisualBasicSyntaxTree.ParseText(source);
		var root = tree.GetRoot();
		var classes = new List<ParsedClassInfo>();

		foreach (var classBlock in root.DescendantNodes().OfType<ClassBlockSyntax>())
		{
			string ns = GetEnclosingVBNamespace(classBlock);
			string className = classBlock.ClassStatement.Identifier.Text;
			string fullName = string.IsNullOrEmpty(ns) ? className : $"{ns}.{className}";

			string[] baseTypeNames = [.. classBlock.Inherits
				.SelectMany(s => s.Types.Select(t => t.ToString()))];

			classes.Add(new ParsedClassInfo(fullName, baseTypeNames));
		}
		return [.. classes];
	}

	private static string GetEnclosingCSharpNamespace(SyntaxNode node)
	{
		var parts = new List<string>();
		var current = node.Parent;
		while (current != null)
		{
			// Block namespaces are prepended while walking outward, so nested blocks "A" then "B"
			// give "A.B".
			if (current is NamespaceDeclarationSyntax nsDecl)
				parts.Insert(0, nsDecl.Name.ToString());
			else if (current is FileScopedNamespaceDeclarationSyntax fsNsDecl)
			{
				parts.Insert(0, fsNsDecl.Name.ToString());
				// A file-scoped namespace is outermost in its file, so nothing above it can add a
				// part.
				break;
			}
			current = current.Parent;
		}
		return string.Join(".", parts);
	}

	private static string GetEnclosingVBNamespace(SyntaxNode node)
	{
		var parts = new List<string>();
		var current = node.Parent;
		while (current != null)
		{
			// Only namespace blocks are counted; a project root namespace set outside the file is
			// not included.
			if (current is NamespaceBlockSyntax nsDecl)
				parts.Insert(0, nsDecl.NamespaceStatement.Name.ToString());
			current = current.Parent;
		}
		return string.Join(".", parts);
	}

	/// <summary>
	/// Checks whether any parsed class matches the specified fully-qualified name.
	/// </summary>
	internal static bool ContainsClassInInfos(this ParsedClassInfo[] classes, string fullClassName)
	{
		return classes.Any(c => c.FullName == fullClassName);
	}

	/// <summary>
	/// Determines the inheritance relationship from parsed class information.
	/// </summary>
	/// <param name="classes">The parsed class declarations from source code.</param>
	/// <param name="fullClassName">The fully-qualified base class name to check for.</param>
	internal static ImplementationType GetInheritanceTypeFromClasses(this ParsedClassInfo[] classes, string fullClassName)
	{
		if (classes.Length == 0) 
			return ImplementationType.No;
		
		// Matching is by simple name only, because parsed base names are unresolved text; a
		// same-named class from another namespace also counts as Direct.
		string targetSimpleName = GetSimpleName(fullClassName);
		foreach (var c in classes)
		{
			// Any class in the file is enough, and Indirect is never returned from parsed text.
			if (c.BaseTypeNames.Any(b => GetSimpleName(b) == targetSimpleName))
				return ImplementationType.Direct;
		}
		return ImplementationType.No;
	}

	/// <summary>
	/// Searches for the first code document in the project that has a non-empty syntax root.
	/// </summary>
	internal static async Task<Microsoft.CodeAnalysis.Document?> FindFirstNonEmptyCodeDocumentAsync(Project project)
	{
		foreach (var doc in project.Documents)
		{
			if (!doc.SupportsSyntaxTree) continue;
			var root = await doc.GetSyntaxRootAsync();
			// Skips documents whose root has no child nodes, such as empty or blank files.
			if (root != null && root.ChildNodes().Any())
				return doc;
		}
		return null;
	}

	internal enum ImplementationType
	{
		No, 
		Direct, 
		Indirect
	}

	/// <summary>
	/// Plain data produced by text parsing, with no semantic information.
	/// </summary>
	internal readonly struct ParsedClassInfo(string fullName, string[] baseTypeNames)
	{
		public readonly string FullName = fullName;
		public readonly string[] BaseTypeNames = baseTypeNames;
	}
}
