/*
 * Reformats a generated C# compilation unit and returns it as an object. First it normalizes the
 * whitespace with tabs. If there is an InitializeComponent method and extra methods are supplied,
 * it inserts those methods before it and wraps InitializeComponent in a region. It then runs
 * CodeLinesWrapper over the whole tree. That pass puts each array-initializer element on its own
 * line and splits long string literals into concatenated pieces. GlobalRegionStipper is a separate
 * rewriter that removes region directives again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.CSharp
{
    internal class CSharpCodeFormatter
    {
        public static object FormatCode(CompilationUnitSyntax compilationUnit, MethodDeclarationSyntax[] stateMethodsBeforeInitializeComponent)
        {
            // Normalizing first gives the tree uniform tab indentation and line breaks, so the
            // hand-built trivia added below lines up with the rest of the code.
            var result = compilationUnit.NormalizeWhitespace("\t", Environment.NewLine);
            // Only methods inside the first class declaration of the unit are searched, and the
            // first one with this name is used.
            var initializeComponentMethod = result.DescendantNodes().OfType<ClassDeclarationSyntax>().First().DescendantNodes().OfType<MethodDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == "InitializeComponent");
            if (initializeComponentMethod != null && stateMethodsBeforeInitializeComponent != null &&
                stateMethodsBeforeInitializeComponent.Length > 0)
            {
                // The tree is immutable, so result is rebuilt here, and the old
                // initializeComponentMethod node no longer belongs to it.
                result = result.InsertNodesBefore(initializeComponentMethod, stateMethodsBeforeInitializeComponent);
                // The end-of-directive token carries the region label as preprocessing-message
                // trivia, which gives the region its visible name.
                var regionDirectiveStart =
                    SyntaxFactory.Trivia(
                        SyntaxFactory
                            .RegionDirectiveTrivia(true)
                            .WithEndOfDirectiveToken(SyntaxFactory.Token(
                                SyntaxFactory.TriviaList(
                                    SyntaxFactory.PreprocessingMessage(" ActiveReport Designer generated code")),
                                SyntaxKind.EndOfDirectiveToken, SyntaxFactory.TriviaList())));

                var regionDirectiveEnd = SyntaxFactory.Trivia(SyntaxFactory.EndRegionDirectiveTrivia(true));

                // The method must be looked up again in the new tree, because ReplaceNode below
                // needs a node from that same tree.
                initializeComponentMethod = result.DescendantNodes().OfType<MethodDeclarationSyntax>().FirstOrDefault(x => x.Identifier.ValueText == "InitializeComponent");
                var iCMNew = initializeComponentMethod;

                // Each Insert(0, …) pushes onto the front, so the final order is newline, two
                // tabs, the region directive, a newline, then the method's original leading
                // trivia.
                var triva = initializeComponentMethod.GetLeadingTrivia();
                triva = triva.Insert(0, SyntaxFactory.CarriageReturnLineFeed);
                triva = triva.Insert(0, regionDirectiveStart);
                triva = triva.Insert(0, SyntaxFactory.Tab);
                triva = triva.Insert(0, SyntaxFactory.Tab);

                // The trailing trivia closes the region on its own line at the same two-tab
                // indent, with a newline after it.
                var newIcm = iCMNew
                    .WithLeadingTrivia(triva.Insert(0, SyntaxFactory.CarriageReturnLineFeed))
                    .WithTrailingTrivia(
                        SyntaxFactory.CarriageReturnLineFeed,
                        SyntaxFactory.Tab,
                        SyntaxFactory.Tab,
                        regionDirectiveEnd,
                        SyntaxFactory.CarriageReturnLineFeed);

                result = result.ReplaceNode(initializeComponentMethod, newIcm);
            }
            // The rewritten node is detached, so taking its SyntaxTree root gives a full
            // compilation unit back.
            result = new CodeLinesWrapper().Visit(result).SyntaxTree.GetCompilationUnitRoot();

            return result;
        }

        /// <summary>
        /// Rewriter that wraps long code. Passing false to the base constructor keeps it out of
        /// structured trivia such as directives.
        /// </summary>
        internal class CodeLinesWrapper : CSharpSyntaxRewriter
        {
            /// <summary>
            /// Continuation lines get three tabs of indent.
            /// </summary>
            private static SyntaxTriviaList indentTrivia = SyntaxFactory.TriviaList(SyntaxFactory.Tab, SyntaxFactory.Tab, SyntaxFactory.Tab);
            /// <summary>
            /// A string is split once its content plus leading trivia exceeds this many characters.
            /// </summary>
            private const int MaxLineLength = 81;

            public CodeLinesWrapper() : base(false)
            {
                
            }

            public override SyntaxNode VisitArrayCreationExpression(ArrayCreationExpressionSyntax node)
            {
                InitializerExpressionSyntax currentInitializeMap = node.Initializer;
                if (currentInitializeMap == null)
                {
                    return base.VisitArrayCreationExpression(node);
                }
                // Each element loses its trailing trivia and gets a new line plus the three-tab
                // indent, so every element sits on its own line.
                var newExpr = SyntaxFactory.SeparatedList<ExpressionSyntax>(
                    from expr in currentInitializeMap.Expressions
                    select expr.WithoutTrailingTrivia().WithLeadingTrivia(
                        SyntaxFactory.TriviaList(SyntaxFactory.ElasticCarriageReturnLineFeed).AddRange(indentTrivia))
                );
                // New brace tokens drop whatever trivia the original braces carried.
                var newInit = currentInitializeMap
                    .WithExpressions(newExpr)
                    .WithOpenBraceToken(SyntaxFactory.Token(SyntaxKind.OpenBraceToken))
                    .WithCloseBraceToken(SyntaxFactory.Token(SyntaxKind.CloseBraceToken));

                var arrayCreator = node.WithInitializer(newInit);

                // The base visit then descends into the elements, so long strings inside the array
                // are wrapped as well.
                return base.VisitArrayCreationExpression(arrayCreator);
            }

            public override SyntaxNode VisitLiteralExpression(LiteralExpressionSyntax node)
            {
                if (node.IsKind(SyntaxKind.StringLiteralExpression))
                {
                    // The length check uses the decoded value, not the quoted source text.
                    string text = (string)node.Token.Value;

                    // For example, a 200-character string with no leading trivia fails this check
                    // and is split into pieces of 81, 81 and 38 characters.
                    if (text.Length + node.GetLeadingTrivia().ToFullString().Length <= MaxLineLength)
                    {
                        return node;
                    }

                    string[] chunks = SplitString(text, MaxLineLength);

                    ExpressionSyntax result = SyntaxFactory
                                                .LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal(chunks[0]))
                                                .WithTrailingTrivia(SyntaxFactory.Space);

                    // Each loop pass nests the expression further on the left, giving ("p0" +
                    // "p1") + "p2". Every later piece starts on a new line with the three-tab
                    // indent.
                    for (int i = 1; i < chunks.Length; i++)
                    {
                        var ls = SyntaxFactory
                                    .LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal(chunks[i]))
                                    .WithLeadingTrivia(SyntaxFactory.TriviaList(SyntaxFactory.CarriageReturnLineFeed).AddRange(indentTrivia));
                        result = SyntaxFactory.BinaryExpression(SyntaxKind.AddExpression, result, ls);
                    }

                    return result;
                }

                return base.VisitLiteralExpression(node);
            }

            private string[] SplitString(string text, int chunkSize)
            {
                // The count is a ceiling division, for example (200 + 80) / 81 = 3. The last
                // substring takes whatever remains.
                return Enumerable
                    .Range(0, (text.Length + chunkSize - 1) / chunkSize)
                    .Select(i => text.Substring(i * chunkSize, Math.Min(chunkSize, text.Length - (i * chunkSize))))
                    .ToArray();
            }
        }

        /// <summary>
        /// Drops #region and #endregion directives from every token's trivia, keeping all other trivia
        /// (the C# counterpart of VbCodeFormatter.GlobalRegionStipper).
        /// </summary>
        internal class GlobalRegionStipper : CSharpSyntaxRewriter
        {
            public override SyntaxToken VisitToken(SyntaxToken token)
            {
                // The base visit runs first. The Any checks then avoid rebuilding tokens that
                // carry no region trivia.
                var newToken = base.VisitToken(token);
                Func<SyntaxTrivia, bool> isRegion = trivia => trivia.IsKind(SyntaxKind.RegionDirectiveTrivia) || trivia.IsKind(SyntaxKind.EndRegionDirectiveTrivia);
                if (newToken.LeadingTrivia.Any(isRegion))
                    newToken = newToken.WithLeadingTrivia(newToken.LeadingTrivia.Where(t => !isRegion(t)));
                if (newToken.TrailingTrivia.Any(isRegion))
                    newToken = newToken.WithTrailingTrivia(newToken.TrailingTrivia.Where(t => !isRegion(t)));
                return newToken;
            }
        }
    }
}
