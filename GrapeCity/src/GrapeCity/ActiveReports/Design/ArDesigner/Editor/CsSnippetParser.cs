/*
 * Builds a fixed syntax tree for report script code: a root node, an outer class node, and a
 * partial script class node inside it whose body is parsed by the inherited ParseClassBody. Each
 * Push onto SyntaxTree is paired with a Pop in a finally block, so the tree's current node is
 * restored even if body parsing throws. Report object names and refreshes are handed to a
 * ScriptParserImpl built around this parser.
 */
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;
using VelneNo.Syntax;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	internal sealed class CsSnippetParser : GrapeCity.ActiveReports.Design.Win.Internal.SourceDocument, IReportScriptParser
	{
		private const int CodeRootNodeType = 1;
		private const int CodeClassNodeType = 7;
		private const int CodePartialClassNodeType = 8;

		private readonly ScriptParserImpl _scriptStuff;

		public CsSnippetParser()
		{
			_scriptStuff = new ScriptParserImpl(this);
		}

		/// <summary>
		/// The result is false if body parsing, stack clearing or region fixup fails, but each
		/// later step still runs after an earlier one fails.
		/// </summary>
		protected override bool ParseUnit()
		{
			SyntaxNode2 root = SyntaxTree.Root;
			root.NodeType = CodeRootNodeType;
			root.Position = Point.Empty;

			var bOk = ParseEmptyClass();

			SyntaxTree.Root.Range.EndPoint = prevPosition;
			if (!ClearStack())
				bOk = false;

			// Perform post-parsing fixups:

			if (!FixupRegions(SyntaxTree.Current))
				bOk = false;

			return bOk;
		}

		/// <summary>
		/// Nests the script class inside the outer class so that body members end up as children of
		/// the script class.
		/// </summary>
		private bool ParseEmptyClass()
		{
			bool bOk = true;
			SyntaxNode2 mainClass;
			SyntaxNode2 scriptClass;

			mainClass = new SyntaxNode(TokenPosition, TokenString, CodeClassNodeType,
				SyntaxNodeOptions.BackIndentation);
			mainClass.Name = "CalroRenamics.ActiveReports";
			mainClass.Options |= SyntaxNodeOptions.CodeCompletion;

			scriptClass = new SyntaxNode(TokenPosition, TokenString, CodePartialClassNodeType, SyntaxNodeOptions.BackIndentation);
			scriptClass.Name = "ReportScript";
			scriptClass.Options |= SyntaxNodeOptions.CodeCompletion;
			// The partial modifier is attached as an attribute, so the script class node carries
			// it without any such token in the source.
			scriptClass.AddAttribute((NodeAttribute)new ModifierAttribute(TokenPosition, VelneNo.Syntax.CodeCompletion.NetNodeType.Modifier.ToString(), "partial"));

			// Create main class:
			AddNode(mainClass);
			SyntaxTree.Push(mainClass);
			try
			{
				// Create main report class:
				AddNode(scriptClass);
				SyntaxTree.Push(scriptClass);
				try
				{
					// Parse the class' body:
					if (!ParseClassBody())
						bOk = false;
				}
				finally
				{
					SyntaxTree.Pop();	// scriptClass
				}

				// The end point is set after the Pop, one row past the current token, so a token
				// at (4, 10) gives an end of (4, 11).
				scriptClass.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
			}
			finally
			{
				SyntaxTree.Pop();	// mainClass
			}

			mainClass.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
			return bOk;
		}

		public void RefreshReportObjects(SectionReport report)
		{
			_scriptStuff.RefreshReportObjects(report);
		}

		public IEnumerable<string> ObjectNames
		{
			get { return _scriptStuff.ObjectNames; }
		}

		/// <summary>
		/// No code snippets are offered for this script editor.
		/// </summary>
		public override CodeSnippetList CodeSnippets => null;
	}
}
