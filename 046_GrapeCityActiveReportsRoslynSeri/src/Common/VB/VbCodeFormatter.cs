/*
 * Post-processes a generated Visual Basic compilation unit into its final layout. FormatCode
 * normalizes whitespace with tab indents and inserts the given methods ahead of
 * InitializeComponent. It then runs CodeLinesWrapper to spread long string literals and array
 * initializers over several lines, and runs MemberCarriageReturnFormatter so that only the last
 * field declaration keeps a trailing line break. Each pass returns a new tree, so later steps look
 * nodes up again in the latest tree instead of reusing earlier ones. GlobalRegionStipper is a
 * separate rewriter that drops region directives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.RoslynSerializer.Common.VB
{
	using VB = Microsoft.CodeAnalysis.VisualBasic;

	/// <summary>
	/// Proforms final transformations on generated code
	/// </summary>
	class VbCodeFormatter
	{
		/// <summary>
		/// Returns the formatted CompilationUnitSyntax typed as object. The unit must contain a
		/// class block, since First throws otherwise.
		/// </summary>
		public static object FormatCode(VB.Syntax.CompilationUnitSyntax compilationUnit, VB.Syntax.MethodBlockSyntax[] stateMethodsBeforeInitializeComponent)
		{
			var roslynGeneratedCode = compilationUnit.NormalizeWhitespace("\t", Environment.NewLine);
			var codeClass = (SyntaxNode)roslynGeneratedCode.DescendantNodes().OfType<VB.Syntax.ClassBlockSyntax>().First();
			var lastMember = codeClass.DescendantNodes().OfType<VB.Syntax.FieldDeclarationSyntax>().LastOrDefault();

			var initComponentMethod = codeClass.DescendantNodes().OfType<VB.Syntax.MethodBlockSyntax>().FirstOrDefault(x => x.BlockStatement is VB.Syntax.MethodStatementSyntax m && m.Identifier.ValueText == "InitializeComponent");

			// Insertion happens only when InitializeComponent exists and at least one method is
			// given; a null or empty array skips this step.
			if (initComponentMethod is not null && stateMethodsBeforeInitializeComponent is not null && stateMethodsBeforeInitializeComponent.Length > 0)
			{
				roslynGeneratedCode = roslynGeneratedCode.InsertNodesBefore(initComponentMethod, stateMethodsBeforeInitializeComponent);
				// The method is searched again because the insert produced a new tree, and nodes
				// from the old tree do not belong to it.
				initComponentMethod = roslynGeneratedCode.DescendantNodes().OfType<VB.Syntax.MethodBlockSyntax>().FirstOrDefault(x => x.BlockStatement is VB.Syntax.MethodStatementSyntax m && m.Identifier.ValueText == "InitializeComponent");
				initComponentMethod
					.WithLeadingTrivia(initComponentMethod.GetLeadingTrivia().Insert(0, SyntaxFactory.CarriageReturnLineFeed)
						.Insert(0, SyntaxFactory.Tab)
						.Insert(0, SyntaxFactory.Tab)
						.Insert(0, SyntaxFactory.CarriageReturnLineFeed))
					.WithTrailingTrivia(SyntaxFactory.CarriageReturnLineFeed, SyntaxFactory.Tab, SyntaxFactory.Tab, SyntaxFactory.CarriageReturnLineFeed);
			}

			roslynGeneratedCode = new CodeLinesWrapper().Visit(roslynGeneratedCode).SyntaxTree.GetCompilationUnitRoot();
			// Taken again after wrapping, which can change the last field's text.
			lastMember = roslynGeneratedCode.DescendantNodes().OfType<VB.Syntax.ClassBlockSyntax>().First().DescendantNodes().OfType<VB.Syntax.FieldDeclarationSyntax>().LastOrDefault();

			// With no field declarations the trailing-break pass is skipped.
			if (lastMember is not null)
			{
				roslynGeneratedCode = new MemberCarriageReturnFormatter(lastMember).Visit(roslynGeneratedCode).SyntaxTree.GetCompilationUnitRoot();
			}

			return roslynGeneratedCode;
		}

		/// <summary>
		/// Sets the trailing trivia of each field to a single CRLF on the last field and to nothing
		/// on the rest. Passing false to the base keeps it from visiting inside structured trivia.
		/// </summary>
		internal class MemberCarriageReturnFormatter : VisualBasicSyntaxRewriter
		{
			private VB.Syntax.FieldDeclarationSyntax _lastMember;

			public MemberCarriageReturnFormatter(VB.Syntax.FieldDeclarationSyntax last) : base(false)
			{
				_lastMember = last;
			}

			public override SyntaxNode VisitFieldDeclaration(VB.Syntax.FieldDeclarationSyntax field)
			{
				// Fields are matched by full text rather than identity, so any field textually
				// identical to the last one also gets the line break.
				if (field.ToFullString() == _lastMember.ToFullString())
				{
					field = field.WithTrailingTrivia(VB.SyntaxFactory.TriviaList(VB.SyntaxFactory.CarriageReturnLineFeed));
				}
				else
				{
					field = field.WithTrailingTrivia();
				}
				return base.VisitFieldDeclaration(field);
			}

			/// <summary>
			/// Binary expressions longer than 250 characters including trivia are returned
			/// unvisited, so the rewriter does not walk into them.
			/// </summary>
			public override SyntaxNode VisitBinaryExpression(VB.Syntax.BinaryExpressionSyntax node)
			{
				//ReSharper disable once MagicNumber
				if (node.FullSpan.Length > 250)
				{
					return node;
				}
				return base.VisitBinaryExpression(node);
			}
		}

		internal class CodeLinesWrapper : VisualBasicSyntaxRewriter
		{
			/// <summary>
			/// Serves as both the fit threshold and the chunk size for string literal values,
			/// measured without the surrounding quotes.
			/// </summary>
			private const int MaxLineLength = 81;

			static SyntaxTriviaList indentTrivia = VB.SyntaxFactory.TriviaList(VB.SyntaxFactory.Tab, VB.SyntaxFactory.Tab, VB.SyntaxFactory.Tab);

			/// <summary>
			/// Puts each array initializer element on its own line indented by three tabs and
			/// clears each element's trailing trivia. It also replaces both braces with fresh
			/// tokens that carry no trivia. Arrays without an initializer are visited unchanged.
			/// </summary>
			public override SyntaxNode VisitArrayCreationExpression(VB.Syntax.ArrayCreationExpressionSyntax node)
			{
				var collection = node.Initializer;
				if (collection is null)
				{
					return base.VisitArrayCreationExpression(node);
				}
				var newInitializerSeparatedList = VB.SyntaxFactory.SeparatedList(collection.Initializers
					.Select(expr => expr.WithTrailingTrivia().WithLeadingTrivia(VB.SyntaxFactory.TriviaList(VB.SyntaxFactory.ElasticCarriageReturnLineFeed).AddRange(indentTrivia))));
				var newCollection = collection.WithInitializers(newInitializerSeparatedList)
					.WithOpenBraceToken(VB.SyntaxFactory.Token(VB.SyntaxKind.OpenBraceToken))
					.WithCloseBraceToken(VB.SyntaxFactory.Token(VB.SyntaxKind.CloseBraceToken));
				var newNode = node.WithInitializer(newCollection);

				return base.VisitArrayCreationExpression(newNode);
			}

			public override SyntaxNode VisitLiteralExpression(VB.Syntax.LiteralExpressionSyntax node)
			{
				if (node.IsKind(VB.SyntaxKind.StringLiteralExpression))
				{
					var value = (string)node.Token.Value;
					// Literals whose value plus leading indentation fit in 81 characters are kept
					// whole.
					if (value.Length + node.GetLeadingTrivia().ToFullString().Length <= MaxLineLength)
					{
						return node;
					}
					// Example: a 200-character value splits into pieces of 81, 81 and 38
					// characters joined by two & operators, with the second and third pieces on
					// new lines indented by three tabs.
					var pieces = SplitString(value, MaxLineLength); // 81 is maximum because of two double quotes.

					VB.Syntax.ExpressionSyntax expr = VB.SyntaxFactory.LiteralExpression(VB.SyntaxKind.StringLiteralExpression, VB.SyntaxFactory.Literal(pieces[0].ToString()))
						.WithTrailingTrivia(VB.SyntaxFactory.Space);
					for (var i = 1; i < pieces.Length; ++i)
					{
						VB.Syntax.LiteralExpressionSyntax syntax;
						// Only the final piece takes the original literal's trailing trivia, so
						// whatever followed the literal stays after the whole concatenation.
						if (i == pieces.Length - 1)
						{
							syntax = VB.SyntaxFactory.LiteralExpression(VB.SyntaxKind.StringLiteralExpression, VB.SyntaxFactory.Literal(pieces[i].ToString()))
								.WithLeadingTrivia(VB.SyntaxFactory.TriviaList(VB.SyntaxFactory.CarriageReturnLineFeed).AddRange(indentTrivia))
								.WithTrailingTrivia(node.GetTrailingTrivia());
						}
						else
						{
							syntax = VB.SyntaxFactory.LiteralExpression(VB.SyntaxKind.StringLiteralExpression, VB.SyntaxFactory.Literal(pieces[i].ToString()))
								.WithLeadingTrivia(VB.SyntaxFactory.TriviaList(VB.SyntaxFactory.CarriageReturnLineFeed).AddRange(indentTrivia));
						}
						// Each step makes the expression built so far the left operand, giving a
						// left-nested chain such as ((p0 & p1) & p2).
						expr = VB.SyntaxFactory.BinaryExpression(VB.SyntaxKind.ConcatenateExpression, expr,
							VB.SyntaxFactory.Token(VB.SyntaxKind.AmpersandToken), syntax);
					}
					return expr;
				}
				return base.VisitLiteralExpression(node);
			}

			private string[] SplitString(string text, int chunkSize)
			{
				// The range count is a ceiling division, e.g. (200 + 80) / 81 = 3, and the last
				// Substring length is capped at what remains.
				return Enumerable.Range(0, (text.Length + chunkSize - 1) / chunkSize)
					.Select(i => text.Substring(i * chunkSize, Math.Min(chunkSize, text.Length - i * chunkSize)))
					.ToArray();
			}
		}

		internal class GlobalRegionStipper : VisualBasicSyntaxRewriter
		{
			/// <summary>
			/// Removes #Region and #End Region directive trivia from both sides of every token,
			/// keeping all other trivia in its original order.
			/// </summary>
			public override SyntaxToken VisitToken(SyntaxToken token)
			{
				var newToken = base.VisitToken(token);

				Func<SyntaxTrivia, bool> isTrivia = (SyntaxTrivia trivia) => trivia.IsKind(VB.SyntaxKind.RegionDirectiveTrivia) || trivia.IsKind(VB.SyntaxKind.EndRegionDirectiveTrivia);
				Func<SyntaxTrivia, bool> isNotTrivia = (SyntaxTrivia trivia) => !trivia.IsKind(VB.SyntaxKind.RegionDirectiveTrivia) && !trivia.IsKind(VB.SyntaxKind.EndRegionDirectiveTrivia);

				if (newToken.HasLeadingTrivia && newToken.LeadingTrivia.Any(isTrivia))
				{
					var newTrivia = newToken.LeadingTrivia.Where(isNotTrivia);
					newToken = newToken.WithLeadingTrivia(newTrivia);
				}

				if (newToken.HasTrailingTrivia && newToken.TrailingTrivia.Any(isTrivia))
				{
					var newTrivia = newToken.TrailingTrivia.Where(isNotTrivia);
					newToken = newToken.WithTrailingTrivia(newTrivia);
				}
				return newToken;
			}
		}
	}
}
