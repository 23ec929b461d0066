/*
 * Post-processes a generated Visual Basic compilation unit. Whitespace is normalized with tabs,
 * and the given method blocks are inserted before InitializeComponent in the first class block.
 * CodeLinesWrapper then splits long string literals into concatenations and puts array initializer
 * elements on their own indented lines. After that, MemberCarriageReturnFormatter clears trailing
 * trivia on fields and gives only the last field a line break. First() throws if the unit has no
 * class block, and the insertion is skipped when there is no InitializeComponent or no methods to
 * insert.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System.Collections.Generic;
using System.Linq;
using System;
using VbSyntaxFactory = Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory;
using VbSyntaxKind = Microsoft.CodeAnalysis.VisualBasic.SyntaxKind;

namespace GrapeCity.ActiveReports.RoslynSerializer.Common.VB
{
	class VbCodeFormatter
	{
		public static object FormatCode(
			CompilationUnitSyntax compilationUnit, MethodBlockSyntax[] stateMethodsBeforeInitializeComponent)
		{
			compilationUnit = compilationUnit.NormalizeWhitespace("\t", Environment.NewLine);
			SyntaxNode parentNode =
				compilationUnit.DescendantNodes().OfType<ClassBlockSyntax>().First();
			// Taken again after strings are wrapped. It is later matched by text, not by node
			// identity.
			FieldDeclarationSyntax lastMember =
				parentNode.DescendantNodes().OfType<FieldDeclarationSyntax>().LastOrDefault();
			MethodBlockSyntax initializeMethod =
				parentNode.DescendantNodes().OfType<MethodBlockSyntax>().
					FirstOrDefault(x => x.BlockStatement is MethodStatementSyntax m &&
									m.Identifier.ValueText == "InitializeComponent");
			if (initializeMethod != null && stateMethodsBeforeInitializeComponent != null && stateMethodsBeforeInitializeComponent.Length > 0)
			{
				// initializeMethod was found in this same normalized tree, which InsertNodesBefore
				// requires; the inserted blocks keep their own whitespace because normalization
				// already ran.
				compilationUnit = compilationUnit.InsertNodesBefore(initializeMethod, stateMethodsBeforeInitializeComponent);
			}

			compilationUnit = (CompilationUnitSyntax)new CodeLinesWrapper().Visit(compilationUnit).SyntaxTree.GetCompilationUnitRoot();

			lastMember = compilationUnit.DescendantNodes().OfType<ClassBlockSyntax>().First()
				.DescendantNodes().OfType<FieldDeclarationSyntax>().LastOrDefault();
			if (lastMember != null)
			{
				// Runs only when the class has at least one field.
				compilationUnit = (CompilationUnitSyntax)new MemberCarriageReturnFormatter(lastMember).Visit(compilationUnit)
					.SyntaxTree.GetCompilationUnitRoot();
			}

			return compilationUnit;
		}

		internal class MemberCarriageReturnFormatter : VisualBasicSyntaxRewriter
		{
			private FieldDeclarationSyntax _lastMember;

			public MemberCarriageReturnFormatter(FieldDeclarationSyntax last): base(false)
			{
				_lastMember = last;
			}
			public override SyntaxNode VisitFieldDeclaration(FieldDeclarationSyntax field)
			{
				// Fields are matched by full text, trivia included, so any field identical in text
				// to the last one also gets the line break; every other field loses all trailing
				// trivia.
				if (field.ToFullString() == _lastMember.ToFullString())
				{
					field = field.WithTrailingTrivia(
				   VbSyntaxFactory.TriviaList(VbSyntaxFactory.CarriageReturnLineFeed));
				}
				else
				{
					field = field.WithTrailingTrivia(Array.Empty<SyntaxTrivia>());
				}
				return base.VisitFieldDeclaration(field);
			}

			public override SyntaxNode VisitBinaryExpression(BinaryExpressionSyntax node)
			{
				// Binary expressions longer than 250 characters, such as long concatenations built
				// by CodeLinesWrapper, are returned without visiting their children.
				if (node.FullSpan.Length > 250)
					return node;
				return base.VisitBinaryExpression(node);
			}

		}

		internal class CodeLinesWrapper : VisualBasicSyntaxRewriter
		{
			/// <summary>
			/// A string literal is split when its value length plus its leading trivia length
			/// exceeds this, and each chunk is at most this long.
			/// </summary>
			private const int MaxLineLength = 81;

			private static SyntaxTriviaList indentTrivia = VbSyntaxFactory.TriviaList(
				VbSyntaxFactory.Tab, VbSyntaxFactory.Tab, VbSyntaxFactory.Tab);

			public override SyntaxNode VisitArrayCreationExpression(ArrayCreationExpressionSyntax node)
			{
				CollectionInitializerSyntax initList = node.Initializer;
				if (initList == null)
				{
					return base.VisitArrayCreationExpression(node);
				}

				// Each element loses its trailing trivia and starts on a new line indented by
				// three tabs.
				SeparatedSyntaxList<ExpressionSyntax> elems = VbSyntaxFactory.SeparatedList(initList.Initializers.Select(expr => expr.WithTrailingTrivia()
					.WithLeadingTrivia(VbSyntaxFactory.TriviaList(VbSyntaxFactory.ElasticCarriageReturnLineFeed).AddRange(indentTrivia))));
				// The braces are replaced with fresh tokens, dropping the original brace trivia.
				CollectionInitializerSyntax init = initList.WithInitializers(elems).WithOpenBraceToken(VbSyntaxFactory.Token(VbSyntaxKind.OpenBraceToken))
					.WithCloseBraceToken(VbSyntaxFactory.Token(VbSyntaxKind.CloseBraceToken));

				var newNode = node.WithInitializer(init);

				return base.VisitArrayCreationExpression(newNode);
			}

			public override SyntaxNode VisitLiteralExpression(LiteralExpressionSyntax node)
			{
				if (node.IsKind(VbSyntaxKind.StringLiteralExpression))
				{
					string text = (string)node.Token.Value;
					// The check uses the unescaped value, and Literal re-escapes each chunk. For
					// example, a 100-character value with no leading trivia exceeds 81, so it
					// splits into 81 and 19 characters.
					if (text.Length + node.GetLeadingTrivia().ToFullString().Length <= MaxLineLength)
						return node;
					string[] lns = SplitString(text, MaxLineLength);

					ExpressionSyntax s = VbSyntaxFactory.LiteralExpression(VbSyntaxKind.StringLiteralExpression, VbSyntaxFactory.Literal(lns[0]))
						.WithTrailingTrivia(VbSyntaxFactory.Space);
					for (int i = 1; i < lns.Length; i++)
					{
						// Only the last piece gets the original trailing trivia, so whatever
						// followed the literal is kept. Pieces fold left, as ((a + b) + c).
						var right = (i == lns.Length - 1)
							? VbSyntaxFactory.LiteralExpression(VbSyntaxKind.StringLiteralExpression, VbSyntaxFactory.Literal(lns[i]))
								.WithLeadingTrivia(VbSyntaxFactory.TriviaList(VbSyntaxFactory.CarriageReturnLineFeed).AddRange(indentTrivia))
								.WithTrailingTrivia(node.GetTrailingTrivia())
							: VbSyntaxFactory.LiteralExpression(VbSyntaxKind.StringLiteralExpression, VbSyntaxFactory.Literal(lns[i]))
								.WithLeadingTrivia(VbSyntaxFactory.TriviaList(VbSyntaxFactory.CarriageReturnLineFeed).AddRange(indentTrivia));
						s = VbSyntaxFactory.BinaryExpression(VbSyntaxKind.AddExpression, s, VbSyntaxFactory.Token(VbSyntaxKind.PlusToken), right);
					}
					return s;
				}
				return base.VisitLiteralExpression(node);
			}

			private string[] SplitString(string text, int chunkSize)
			{
				// The chunk count is the length divided by chunkSize, rounded up: 170 characters
				// give (170 + 80) / 81 = 3 chunks of 81, 81 and 8.
				return Enumerable.Range(0, (text.Length + chunkSize - 1) / chunkSize)
					.Select(i => text.Substring(i * chunkSize, Math.Min(chunkSize, text.Length - (i * chunkSize))))
					.ToArray();
			}
		}
	}
}
