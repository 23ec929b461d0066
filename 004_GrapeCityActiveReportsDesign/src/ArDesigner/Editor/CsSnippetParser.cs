/*
 * Parses a code snippet as if it were a class body, by wrapping it in a generated namespace node
 * and a generated partial class node and then parsing their contents. ParseUnit sets up the root
 * node, builds the wrapper nodes through ParseEmptyClass, closes the root range, then runs the
 * stack and region cleanup. Report object names are passed through to a ScriptParserImpl built
 * around this parser.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Parsers;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	/// <summary>
	/// Parses a bare snippet as the body of a generated partial class ReportScript inside namespace
	/// CalroRenamics.ActiveReports.
	/// </summary>
	internal sealed class CsSnippetParser : CsParser, IReportScriptParser
	{
		private const int UnitNodeType = 1;
		private const int NamespaceNodeType = 7;
		private const int ClassNodeType = 8;

		private readonly ScriptParserImpl _scriptStuff;

		public CsSnippetParser()
		{
			_scriptStuff = new ScriptParserImpl(this);
		}

		protected override bool ParseUnit()
		{
			ISyntaxNode rootNode = SyntaxTree.Root;
			rootNode.NodeType = UnitNodeType;
			rootNode.Position = System.Drawing.Point.Empty;
			bool result = ParseEmptyClass();
			// The root range is closed only after the class body has been consumed.
			SyntaxTree.Root.Range.EndPoint = prevPosition;
			// Cleanup runs even when parsing failed; a cleanup failure only turns the result
			// false.
			if (!ClearStack())
				result = false;
			if (!FixupRegions(SyntaxTree.Current))
				result = false;
			return result;
		}

		private bool ParseEmptyClass()
		{
			bool result = true;
			// Both wrapper nodes start at the current token, which is where the snippet begins.
			ISyntaxNode namespaceNode = new SyntaxNode(TokenPosition, TokenString, NamespaceNodeType, SyntaxNodeOptions.IsGenerated);
			namespaceNode.Name = "CalroRenamics.ActiveReports";
			namespaceNode.Options |= SyntaxNodeOptions.HasOnlyDeclaration;
			ISyntaxNode node = new SyntaxNode(TokenPosition, TokenString, ClassNodeType, SyntaxNodeOptions.IsGenerated);
			node.Name = "ReportScript";
			node.Options |= SyntaxNodeOptions.HasOnlyDeclaration;
			node.AddAttribute(
				new SyntaxAttribute(
					TokenPosition,
					NetNodeType.ClassDecl.ToString(),
					"partial")
				);
			AddNode(namespaceNode);
			// Each Push is paired with a Pop in a finally block, so the tree's current node
			// returns to the root even if ParseClassBody throws.
			SyntaxTree.Push(namespaceNode);
			try
			{
				AddNode(node);
				SyntaxTree.Push(node);
				try
				{
					if (!ParseClassBody())
						result = false;
				}
				finally
				{
					SyntaxTree.Pop();
				}
				// The end is placed one row below the current token, so a token at (X=4, Y=10)
				// gives an end of (4, 11).
				node.Range.EndPoint = new System.Drawing.Point(TokenPosition.X, TokenPosition.Y + 1);
			}
			finally
			{
				SyntaxTree.Pop();
			}
			namespaceNode.Range.EndPoint = new System.Drawing.Point(TokenPosition.X, TokenPosition.Y + 1);
			return result;
		}

		public void RefreshReportObjects(SectionReport report)
		{
			_scriptStuff.RefreshReportObjects(report);
		}

		public IEnumerable<string> ObjectNames => _scriptStuff.ObjectNames;

		public override ICodeSnippetsProvider CodeSnippets => null;
	}
}
