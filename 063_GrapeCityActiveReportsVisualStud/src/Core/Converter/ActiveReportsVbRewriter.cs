/*
 * Rewrite parses VB source into a Roslyn tree, runs this rewriter over it, appends any queued
 * Imports statements and returns the full text. Overrides for Inherits lists, As clauses, New,
 * array creation and the three cast forms send type text through ConvertType. ConvertType always
 * applies textual updates and, only in FullUpdate, class-list and namespace-map lookups. Imports
 * clauses and member-access chains are renamed directly. The only mutable state is the import set,
 * which is filled during the visit and read by Rewrite afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using GrapeCity.ActiveReports.General;
using GrapeCity.ActiveReports.VisualStudio.Converter;

namespace GrapeCity.ActiveReports.VisualStudio.Core.Converter
{
    /// <summary>
    /// Rewrites VB.NET source code to replace old AR API with GrapeCity AR API.
    /// </summary>
    internal class ActiveReportsVbRewriter : VisualBasicSyntaxRewriter
    {
        /// <summary>
        /// Extra namespaces that a mapped Imports clause needs beyond its first replacement; it is
        /// filled only in FullUpdate, and as a set it keeps each name once even when several
        /// clauses map to the same namespaces.
        /// </summary>
        private readonly HashSet<string> _additionalImports = [];
        private readonly ProcessingMode _mode;

        /// <summary>
        /// Structured trivia such as documentation comments and preprocessor directives is not
        /// visited, so names inside them stay as written.
        /// </summary>
        public ActiveReportsVbRewriter(ProcessingMode mode) : base(visitIntoStructuredTrivia: false) => _mode = mode;

        public static string Rewrite(string sourceCode, ProcessingMode mode)
        {
            var tree = VisualBasicSyntaxTree.ParseText(sourceCode).GetRoot();
            // Each call uses a new rewriter, so queued imports never carry over from one file to
            // the next.
            var rewriter = new ActiveReportsVbRewriter(mode);
            var result = (CompilationUnitSyntax)rewriter.Visit(tree);
            // Read from the already rewritten tree, so a clause that was renamed to a namespace
            // counts as present and is not added twice; only simple clauses count, not XML
            // namespace imports.
            var existingImports = new HashSet<string>(
                result.Imports
                    .SelectMany(imp => imp.ImportsClauses)
                    .OfType<SimpleImportsClauseSyntax>()
                    .Select(c => c.Name?.ToString() ?? string.Empty));
            // Each missing namespace is parsed from a one-line Imports statement whose trailing
            // line break puts it on its own line. Example: clause X mapped to A, B, C in
            // FullUpdate becomes Imports A; Imports B and Imports C are appended, except for any
            // that is already imported.
            var importStatements = rewriter._additionalImports
                .Where(ns => !existingImports.Contains(ns))
                .Select(ns => VisualBasicSyntaxTree.ParseText($"Imports {ns}\r\n").GetRoot().DescendantNodes().OfType<ImportsStatementSyntax>().First())
                .ToArray();
            if (importStatements.Length > 0)
            {
                result = result.WithImports(result.Imports.AddRange(importStatements));
            }

            // ToFullString keeps the original whitespace and comments.
            return result.ToFullString();
        }

        public override SyntaxNode? VisitSimpleImportsClause(SimpleImportsClauseSyntax node)
        {
            var name = node.Name?.ToString();
            if (string.IsNullOrEmpty(name))
            {
                return base.VisitSimpleImportsClause(node);
            }

            // The samples rename is a substring replacement and takes precedence over the
            // namespace map: such a clause is returned without a map lookup.
            if (name.Contains("CalroRenamics.ActiveReports.Samples"))
            {
                var newName = name.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
                return node.WithName(
                    SyntaxFactory.ParseName(newName)
                        .WithLeadingTrivia(node.Name!.GetLeadingTrivia())
                        .WithTrailingTrivia(node.Name!.GetTrailingTrivia()));
            }

            // The lookup uses the exact clause text. Both modes rename the clause to the first
            // mapped namespace; only FullUpdate queues the others for Rewrite to append.
            if (CodeProcessor.NamespacesMap.TryGetValue(name, out var mappedNamespaces) && mappedNamespaces.Count > 0)
            {
                if (_mode == ProcessingMode.FullUpdate)
                {
                    // Index 0 already replaces the clause itself, so only the later entries are
                    // queued.
                    for (int i = 1; i < mappedNamespaces.Count; i++)
                    {
                        _additionalImports.Add(mappedNamespaces[i]);
                    }
                }

                return node.WithName(
                    SyntaxFactory.ParseName(mappedNamespaces[0])
                        .WithLeadingTrivia(node.Name!.GetLeadingTrivia())
                        .WithTrailingTrivia(node.Name!.GetTrailingTrivia()));
            }

            return base.VisitSimpleImportsClause(node);
        }

        public override SyntaxNode? VisitInheritsStatement(InheritsStatementSyntax node)
        {
            var types = node.Types;
            bool changed = false;
            // Each inherited type's exact text is checked against the report and document class
            // lists first, so those base classes are replaced in both modes; any other name goes
            // through ConvertType and is replaced only if that changes it.
            for (int i = 0; i < types.Count; i++)
            {
                var type = types[i];
                var typeName = type.ToString();
                string? replacement = null;
                if (CodeProcessor.ArClassNamesNeedConvert.Contains(typeName))
                {
                    replacement = "GrapeCity.ActiveReports.SectionReport";
                }
                else if (CodeProcessor.DocumentClassNamesNeedConvert.Contains(typeName))
                {
                    replacement = "GrapeCity.ActiveReports.Document.SectionDocument";
                }
                else
                {
                    var converted = ConvertType(typeName);
                    if (converted != typeName)
                    {
                        replacement = converted;
                    }
                }

                if (replacement != null)
                {
                    // Leading and trailing trivia are copied so spacing and comments around the
                    // type survive the swap.
                    var newType = SyntaxFactory.ParseTypeName(replacement)
                        .WithLeadingTrivia(type.GetLeadingTrivia())
                        .WithTrailingTrivia(type.GetTrailingTrivia());
                    // types[i] is read from the already updated list, so Replace finds the node
                    // even after earlier replacements.
                    types = types.Replace(type, newType);
                    changed = true;
                }
            }

            if (changed)
            {
                node = node.WithTypes(types);
            }

            return base.VisitInheritsStatement(node);
        }

        /// <summary>
        /// Covers As clauses on declarations, parameters and return types; As New holds a New
        /// expression and is handled by VisitObjectCreationExpression.
        /// </summary>
        public override SyntaxNode? VisitSimpleAsClause(SimpleAsClauseSyntax node)
        {
            var type = node.Type;
            var typeName = type.ToString();
            var converted = ConvertType(typeName);
            if (typeName != converted)
            {
                node = node.WithType(SyntaxFactory.ParseTypeName(converted)
                    .WithLeadingTrivia(node.Type.GetLeadingTrivia())
                    .WithTrailingTrivia(node.Type.GetTrailingTrivia()));
            }

            return base.VisitSimpleAsClause(node);
        }

        /// <summary>
        /// Same order as Inherits: exact class-list matches are replaced even in MinAr6Update, and
        /// any other name is left to ConvertType.
        /// </summary>
        public override SyntaxNode? VisitObjectCreationExpression(ObjectCreationExpressionSyntax node)
        {
            var type = node.Type;
            var typeName = type.ToString();
            string converted;
            if (CodeProcessor.ArClassNamesNeedConvert.Contains(typeName))
            {
                converted = "GrapeCity.ActiveReports.SectionReport";
            }
            else if (CodeProcessor.DocumentClassNamesNeedConvert.Contains(typeName))
            {
                converted = "GrapeCity.ActiveReports.Document.SectionDocument";
            }
            else
            {
                converted = ConvertType(typeName);
            }

            if (typeName != converted)
            {
                node = node.WithType(SyntaxFactory.ParseTypeName(converted)
                    .WithLeadingTrivia(node.Type.GetLeadingTrivia())
                    .WithTrailingTrivia(node.Type.GetTrailingTrivia()));
            }

            return base.VisitObjectCreationExpression(node);
        }

        /// <summary>
        /// Here Type is the element type, so in New T(2) {} only T is converted; the bounds and
        /// initializer are handled by the base visit.
        /// </summary>
        public override SyntaxNode? VisitArrayCreationExpression(ArrayCreationExpressionSyntax node)
        {
            var type = node.Type;
            var typeName = type.ToString();
            var converted = ConvertType(typeName);

            if (typeName != converted)
            {
                node = node.WithType(SyntaxFactory.ParseTypeName(converted)
                    .WithLeadingTrivia(node.Type.GetLeadingTrivia())
                    .WithTrailingTrivia(node.Type.GetTrailingTrivia()));
            }

            return base.VisitArrayCreationExpression(node);
        }

        /// <summary>
        /// CType, DirectCast and TryCast are handled identically: only the target type text
        /// changes, and the operand is visited by the base call.
        /// </summary>
        public override SyntaxNode? VisitCTypeExpression(CTypeExpressionSyntax node)
        {
            var type = node.Type;
            var typeName = type.ToString();
            var converted = ConvertType(typeName);

            if (typeName != converted)
            {
                node = node.WithType(SyntaxFactory.ParseTypeName(converted)
                    .WithLeadingTrivia(node.Type.GetLeadingTrivia())
                    .WithTrailingTrivia(node.Type.GetTrailingTrivia()));
            }

            return base.VisitCTypeExpression(node);
        }

        public override SyntaxNode? VisitDirectCastExpression(DirectCastExpressionSyntax node)
        {
            var type = node.Type;
            var typeName = type.ToString();
            var converted = ConvertType(typeName);

            if (typeName != converted)
            {
                node = node.WithType(SyntaxFactory.ParseTypeName(converted)
                    .WithLeadingTrivia(node.Type.GetLeadingTrivia())
                    .WithTrailingTrivia(node.Type.GetTrailingTrivia()));
            }

            return base.VisitDirectCastExpression(node);
        }

        public override SyntaxNode? VisitTryCastExpression(TryCastExpressionSyntax node)
        {
            var type = node.Type;
            var typeName = type.ToString();
            var converted = ConvertType(typeName);

            if (typeName != converted)
            {
                node = node.WithType(SyntaxFactory.ParseTypeName(converted)
                    .WithLeadingTrivia(node.Type.GetLeadingTrivia())
                    .WithTrailingTrivia(node.Type.GetTrailingTrivia()));
            }

            return base.VisitTryCastExpression(node);
        }

        /// <summary>
        /// Only expressions whose text starts with the exact, case-sensitive "CalroRenamics." prefix
        /// are rewritten. When a rewrite happens, the expression is re-parsed and child nodes are
        /// not visited further.
        /// </summary>
        public override SyntaxNode? VisitMemberAccessExpression(MemberAccessExpressionSyntax node)
        {
            // Trivia is stripped so the prefix test and the replacement see only the expression
            // text; the original outer trivia is put back on the parsed result.
            string nodeString = node.WithoutTrivia().ToFullString();
            if (!nodeString.StartsWith("CalroRenamics.", StringComparison.Ordinal))
            {
                return base.VisitMemberAccessExpression(node);
            }

            var scriptResult = ScriptUpdater.ReplaceCalroRenamicsNames(nodeString);
            // Unchanged text falls back to the default visit, so inner nodes can still be
            // rewritten.
            if (scriptResult == nodeString)
            {
                return base.VisitMemberAccessExpression(node);
            }

            return SyntaxFactory.ParseExpression(scriptResult)
                .WithLeadingTrivia(node.GetLeadingTrivia())
                .WithTrailingTrivia(node.GetTrailingTrivia());
        }

        /// <summary>
        /// The samples rename and MinTextualUpdate always apply, and MinAr6Update stops there.
        /// FullUpdate then tries the class lists, then the namespace map, then a full name
        /// replacement.
        /// </summary>
        private string ConvertType(string type)
        {
            type = type.Replace("CalroRenamics.ActiveReports.Samples", "GrapeCity.ActiveReports.Samples");
            type = ScriptUpdater.MinTextualUpdate(type);
            if (_mode == ProcessingMode.MinAr6Update)
            {
                return type;
            }

            if (CodeProcessor.ArClassNamesNeedConvert.Contains(type))
            {
                return "GrapeCity.ActiveReports.SectionReport";
            }

            if (CodeProcessor.DocumentClassNamesNeedConvert.Contains(type))
            {
                return "GrapeCity.ActiveReports.Document.SectionDocument";
            }

            // Splits at the last dot into namespace and simple name; names with no dot or a
            // leading dot skip the map. Example: Foo.Bar.Baz gives namespace Foo.Bar and name Baz,
            // and a mapping from Foo.Bar to New.Ns yields New.Ns.Baz.
            var lastDotIndex = type.LastIndexOf('.');
            if (lastDotIndex > 0)
            {
                var ns = type.Substring(0, lastDotIndex);
                if (CodeProcessor.NamespacesMap.TryGetValue(ns, out var mappedNamespaces) && mappedNamespaces.Count > 0)
                {
                    var typeName = type.Substring(lastDotIndex + 1);
                    // When the namespace maps to several candidates, the full-replacement result
                    // is used if it changes the text; otherwise the first mapped namespace is
                    // used.
                    if (mappedNamespaces.Count > 1)
                    {
                        // For ambiguous cases, use full replacement
                        var fullReplaced = ScriptUpdater.ReplaceCalroRenamicsNames(type);
                        if (fullReplaced != type)
                        {
                            return fullReplaced;
                        }
                    }

                    return $"{mappedNamespaces[0]}.{typeName}";
                }
            }

            // Callers detect a change by comparing the result with their input, so an unchanged
            // return here means the node is left as it was.
            return ScriptUpdater.ReplaceCalroRenamicsNames(type);
        }
    }
}
