using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.VisualStudio.Converter;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using static GrapeCity.ActiveReports.VisualStudio.Converter.CodeProcessor;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Converter
{
	/// <summary>
	/// Single-pass CSharpSyntaxRewriter that handles type replacement, namespace migration,
	/// and scoped script updates (ImplicitAssignment, Print) — all in one visit.
	/// </summary>
	internal class ActiveReportsRewriter : CSharpSyntaxRewriter
	{
		private readonly SemanticModel _semanticModel;
		private readonly ProcessingMode _mode;
		private readonly HashSet<string> _additionalUsings = new HashSet<string>();
		private bool _needsPrintNamespace;

		private const string GLOBAL_ALIAS_CS = "global::";

		/// <summary>
		/// Passing false means structured trivia is not visited, so directives and doc comments are
		/// left untouched.
		/// </summary>
		public ActiveReportsRewriter(SemanticModel semanticModel, ProcessingMode mode) : base(false)
		{
			_semanticModel = semanticModel;
			_mode = mode;
		}

		/// <summary>
		/// Rewrites C# source code: replaces CalroRenamics types with GrapeCity,
		/// migrates namespaces, and updates scoped scripts (ImplicitAssignment, Print).
		/// </summary>
		public static string Rewrite(string sourceCode, ProcessingMode mode)
		{
			// Only syntax is used; no compilation is built, so every replacement is decided by
			// text.
			var tree = CSharpSyntaxTree.ParseText(sourceCode);
			var root = tree.GetRoot();

			// Single-pass: type replacement + namespace migration + script updates
			var rewriter = new ActiveReportsRewriter(null, mode);
			var result = (CompilationUnitSyntax)rewriter.Visit(root);

			// Build complete set of required using directives:
			// 1. Visiting handles usings that reference CalroRenamics types
			// 2. VisitNamespaceDeclaration handles CalroRenamics.ActiveReports.Samples.* namespaces
			// 3. Print calls found in method bodies require GrapeCity.ActiveReports
			var usingsToAdd = new HashSet<string>(rewriter._additionalUsings);
			// The GrapeCity.ActiveReports namespace is added only when a method body contains the
			// word Print.
			if (rewriter._needsPrintNamespace)
				usingsToAdd.Add("GrapeCity.ActiveReports");

			// Filter against ALL existing usings (original + visitor-updated) to avoid duplicates
			var allExistingUsings = new HashSet<string>(
				result.Usings.Select(u => u.Name?.ToString() ?? string.Empty));

			// HashSet order is not defined, so the order of added usings can vary between runs.
			var newUsings = usingsToAdd
				.Where(ns => !allExistingUsings.Contains(ns))
				.Select(ns => SyntaxFactory.UsingDirective(
						SyntaxFactory.ParseName(ns).WithLeadingTrivia(SyntaxFactory.Space))
					.WithTrailingTrivia(SyntaxFactory.EndOfLine("\r\n")))
				.ToArray();

			if (newUsings.Length > 0)
				result = result.AddUsings(newUsings);

			return result.ToFullString();
		}

		public override SyntaxNode VisitUsingDirective(UsingDirectiveSyntax node)
		{
			if (node == null)
				return null;

			var namespaceName = node.Name?.ToString();
			// Usings without a name, such as some global or static forms, are passed through
			// unchanged.
			if (string.IsNullOrEmpty(namespaceName))
				return base.VisitUsingDirective(node);

			var cleanNamespace = namespaceName;
			// The global:: prefix is stripped before map lookups, and the prefix is not restored
			// in the replacement name.
			if (cleanNamespace.StartsWith(GLOBAL_ALIAS_CS, StringComparison.Ordinal))
				cleanNamespace = cleanNamespace.Substring(GLOBAL_ALIAS_CS.Length);

			// CalroRenamics.ActiveReports.Samples.* — special case, migrate to GrapeCity
			if (cleanNamespace.Contains("CalroRenamics.ActiveReports.Samples"))
			{
				// The Samples rename is a substring replace, so it also rewrites nested namespaces
				// such as CalroRenamics.ActiveReports.Samples.X.
				var samplesNew = cleanNamespace.Replace("CalroRenamics.ActiveReports.Samples",
					"GrapeCity.ActiveReports.Samples");
				return node.WithName(SyntaxFactory.ParseName(samplesNew));
			}

			var hasAlias = node.Alias != null;

			// The first mapped namespace replaces the using. Any further entries become extra
			// usings added after the visit.
			if (NamespacesMap.TryGetValue(cleanNamespace, out var newNamespaces) && newNamespaces.Count > 0)
			{
				if (_mode == ProcessingMode.FullUpdate && !hasAlias)
				{
					// FullUpdate: replace without alias, add new items
					for (var i = 1; i < newNamespaces.Count; i++)
						_additionalUsings.Add(newNamespaces[i]);

					return node.WithName(SyntaxFactory.ParseName(newNamespaces[0]));
				}
				
				// In FullUpdate mode, unaliased usings have already returned, so this branch
				// handles aliased usings in every mode.
				if (hasAlias)
				{
					// Aliased usings don't expose missing namespaces. Add follow-up using
					// directives through the same namespace-addition phase used above.
					for (var i = 1; i < newNamespaces.Count; i++)
						_additionalUsings.Add(newNamespaces[i]);

					return node.WithName(SyntaxFactory.ParseName(newNamespaces[0]));
				}

				// Other modes: replace without adding extras
				return node.WithName(SyntaxFactory.ParseName(newNamespaces[0]));
			}

			// Aliased usings: convert the name as a type
			if (hasAlias)
			{
				// An alias target may name a type rather than a namespace, so it goes through type
				// conversion.
				var replacedNamespace = ConvertType(cleanNamespace);
				if (replacedNamespace != cleanNamespace)
				{
					return node.WithName(SyntaxFactory.ParseName(replacedNamespace));
				}
			}

			return base.VisitUsingDirective(node);
		}

		public override SyntaxNode VisitNamespaceDeclaration(NamespaceDeclarationSyntax node)
		{
			var nsName = node.Name.ToString();

			// CalroRenamics.ActiveReports.Samples.* — special case, migrate to GrapeCity and add usings
			if (nsName.Contains("CalroRenamics.ActiveReports.Samples"))
			{
				var samplesNew = nsName.Replace("CalroRenamics.ActiveReports.Samples",
					"GrapeCity.ActiveReports.Samples");
				// The name's trivia is copied so the spacing and line breaks around the namespace
				// name are kept.
				node = node.WithName(SyntaxFactory.ParseName(samplesNew)
					.WithLeadingTrivia(node.Name.GetLeadingTrivia())
					.WithTrailingTrivia(node.Name.GetTrailingTrivia()));

				// Add the namespaces mapped from CalroRenamics.ActiveReports
				if (NamespacesMap.TryGetValue("CalroRenamics.ActiveReports", out var arNamespaces))
				{
					foreach (var ns in arNamespaces)
						_additionalUsings.Add(ns);
				}
			}

			return base.VisitNamespaceDeclaration(node);
		}

		public override SyntaxNode VisitSimpleBaseType(SimpleBaseTypeSyntax node)
		{
			var baseType = node.Type.ToString();
			// Known report and document base classes are replaced with fully qualified names in
			// every mode, independent of ConvertType's mode check.
			if (ArClassNamesNeedConvert.Contains(baseType))
			{
				return node.WithType(SyntaxFactory.ParseTypeName("GrapeCity.ActiveReports.SectionReport")
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}

			if (DocumentClassNamesNeedConvert.Contains(baseType))
			{
				return node.WithType(SyntaxFactory.ParseTypeName("GrapeCity.ActiveReports.Document.SectionDocument")
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}

			// Use basic method of type conversion, including checking in the map of namespaces
			var replacedType = ConvertType(baseType);
			if (baseType != replacedType)
			{
				return node.WithType(SyntaxFactory.ParseTypeName(replacedType)
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}

			return base.VisitSimpleBaseType(node);
		}

		public override SyntaxNode VisitMethodDeclaration(MethodDeclarationSyntax node)
		{
			// Apply ImplicitAssignment fix to method body
			if (node.Body == null)
				return base.VisitMethodDeclaration(node);

			// The script fix works on the body text and reparses it. This discards the original
			// nodes, and children are visited on the reparsed body.
			var bodyText = node.Body.ToFullString();
			var fixedBody = General.ScriptUpdater.UpdateImplicitAssignments(bodyText);
			// Print detection runs on the fixed text even when the body is not replaced. Any whole
			// word Print counts, including one inside a string or comment.
			var isMatchPrint = _printRegex.IsMatch(fixedBody);
			if (isMatchPrint)
			{
				_needsPrintNamespace = true;
			}

			if (bodyText != fixedBody)
			{
				var newBody = SyntaxFactory.ParseStatement(fixedBody) as BlockSyntax;
				// If the reparsed text is not a single block, the original body is kept.
				if (newBody != null)
				{
					node = node.WithBody(newBody);
				}
			}

			return base.VisitMethodDeclaration(node);
		}

		public override SyntaxNode VisitVariableDeclaration(VariableDeclarationSyntax node)
		{
			var typeName = node.Type.ToString();
			var replacedType = ConvertType(typeName);

			if (typeName != replacedType)
			{
				node = node.WithType(SyntaxFactory.ParseTypeName(replacedType)
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}

			return base.VisitVariableDeclaration(node);
		}

		public override SyntaxNode VisitParameter(ParameterSyntax node)
		{
			if (node.Type == null)
				return base.VisitParameter(node);

			var typeName = node.Type.ToString();
			var replacedType = ConvertType(typeName);
			if (typeName != replacedType)
			{
				node = node.WithType(SyntaxFactory.ParseTypeName(replacedType)
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}
			return base.VisitParameter(node);
		}

		public override SyntaxNode VisitObjectCreationExpression(ObjectCreationExpressionSyntax node)
		{
			var typeName = node.Type.ToString();
			var replacedType = ConvertType(typeName);

			if (typeName != replacedType)
			{
				node = node.WithType(SyntaxFactory.ParseTypeName(replacedType)
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}

			return base.VisitObjectCreationExpression(node);
		}

		public override SyntaxNode VisitCastExpression(CastExpressionSyntax node)
		{
			var typeName = node.Type.ToString();
			var replacedType = ConvertType(typeName);
			if (typeName != replacedType)
			{
				node = node.WithType(SyntaxFactory.ParseTypeName(replacedType)
					.WithLeadingTrivia(node.Type.GetLeadingTrivia())
					.WithTrailingTrivia(node.Type.GetTrailingTrivia()));
			}

			return base.VisitCastExpression(node);
		}

		public override SyntaxNode VisitMemberAccessExpression(MemberAccessExpressionSyntax node)
		{
			// Replace CalroRenamics member access with the GrapeCity names
			var nodeText = node.WithoutTrivia().ToFullString();
			if (!nodeText.StartsWith("CalroRenamics.", StringComparison.Ordinal))
				return base.VisitMemberAccessExpression(node);

			var replacedText = General.ScriptUpdater.ReplaceCalroRenamicsNames(nodeText);
			if (replacedText == nodeText)
				return base.VisitMemberAccessExpression(node);

			return SyntaxFactory.ParseExpression(replacedText)
				.WithLeadingTrivia(node.GetLeadingTrivia())
				.WithTrailingTrivia(node.GetTrailingTrivia());
		}
		
		/// <summary>
		/// Converts type name using hybrid string-based logic.
		/// For MinTextualUpdate mode, only the minimal textual update is applied.
		/// </summary>
		private string ConvertType(string type)
		{
			// The Samples rename and the minimal textual update apply in both modes.
			// MinAr6Update mode stops after them.
			type = type.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
			type = General.ScriptUpdater.MinTextualUpdate(type);

			if (_mode == ProcessingMode.MinAr6Update)
				return type;

			// For FullUpdate mode, apply all type replacements including string-based fallback
			if (CodeProcessor.ArClassNamesNeedConvert.Contains(type))
				return "GrapeCity.ActiveReports.SectionReport";

			if (CodeProcessor.DocumentClassNamesNeedConvert.Contains(type))
				return "GrapeCity.ActiveReports.Document.SectionDocument";

			// Splits at the last dot into namespace and type. For example, "A.B.C" gives the
			// namespace "A.B" and the type "C". A name with no dot goes straight to the name
			// replacement.
			var lastDotIndex2 = type.LastIndexOf('.');
			if (lastDotIndex2 > 0)
			{
				var namespacePart = type.Substring(0, lastDotIndex2);

				if (NamespacesMap.TryGetValue(namespacePart, out var newNamespaces))
				{
					var typeName = type.Substring(lastDotIndex2 + 1);

					// Namespaces mapped to several namespaces: prefer the full name replacement.
					if (newNamespaces.Count > 1)
					{
						var replacedType = General.ScriptUpdater.ReplaceCalroRenamicsNames(type);
						if (replacedType != type)
							return replacedType;
					}

					return newNamespaces[0] + "." + typeName;
				}
			}

			return General.ScriptUpdater.ReplaceCalroRenamicsNames(type);
		}

		/// <summary>
		/// Regular expression used to detect Print method calls in the code.
		/// </summary>
		private static readonly Regex _printRegex = new Regex(@"\b(Print)\b");
	}
}
