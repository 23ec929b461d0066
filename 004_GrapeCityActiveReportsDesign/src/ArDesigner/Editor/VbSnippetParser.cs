/*
 * Parses a VB report script as if its whole text were the body of one partial type nested in a
 * namespace node, so member-level code needs no enclosing declarations. ParseUnit sets up the root
 * node, and ParseEmptyClass builds the wrapper nodes, parses the class body inside them, then
 * closes their ranges. Report object names are delegated to a helper built with this parser.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Parsers;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Editor
{
	internal sealed class VbSnippetParser : VbParser, IReportScriptParser
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="VbSnippetParser"/> class.
		/// </summary>
		public VbSnippetParser()
		{
			// Both report-object members forward to this helper.
			_scriptStuff = new(this);
		}
		
		#endregion
		
		#region Properties

		public override ICodeSnippetsProvider CodeSnippets => null;

		#endregion

		#region IReportScriptParser Members

		/// <summary>
		/// Update report object information form SectionReport object
		/// </summary>
		/// <param name="report"></param>
		public void RefreshReportObjects( SectionReport report )
		{
			_scriptStuff.RefreshReportObjects( report );
		}

		/// <summary>
		/// Gets objects names contained in SectionReport (used by CodeCompeletion
		/// </summary>
		public IEnumerable<string> ObjectNames
		{
			get
			{
				return _scriptStuff.ObjectNames;
			}
		}

		#endregion

		#region Parse-methods

		/// <summary>
		/// Parses the CompilationUnit
		/// </summary>
		/// <returns>true if parse was successfull</returns>
		protected override bool ParseUnit()
		{
			ISyntaxNode compilationUnitNode = SyntaxTree.Root;
			compilationUnitNode.NodeType = NetNodeType.CompilationUnit;
			compilationUnitNode.Position = Point.Empty;
			// Each failing step only sets the result to false, so the root range, stack clearing
			// and region fixup still run after a parse error.
			var noError = ParseEmptyClass();
			SyntaxTree.Root.Range.EndPoint = prevPosition;
			if (!ClearStack())
				noError = false;
			if (!FixupRegions(SyntaxTree.Current))
				noError = false;
			return noError;
		}

		/// <summary>
		/// Parses the EmptyClass.
		/// </summary>
		/// <returns>true if parse was successfull</returns>
		private bool ParseEmptyClass()
		{
			var noError = true;
			ISyntaxNode classnode = new SyntaxNode(TokenPosition, TokenString, NetNodeType.Namespace, SyntaxNodeOptions.Strict);
			classnode.Name = "CalroRenamics.ActiveReports";
			classnode.Options |= SyntaxNodeOptions.Collapsed;
			// The type node is marked partial and collapsed, like the namespace node around it.
			ISyntaxNode innerClassNode = new SyntaxNode(TokenPosition, TokenString, NetNodeType.Type, SyntaxNodeOptions.Strict);
			innerClassNode.Name = "ReportScript";
			innerClassNode.Options |= SyntaxNodeOptions.Collapsed;
			innerClassNode.AddAttribute(new SyntaxAttribute(TokenPosition, NetNodeType.Modifier.ToString(), "partial"));
			AddNode(classnode);
			SyntaxTree.Push(classnode);
			try
			{
				AddNode(innerClassNode);
				// Pushing the wrapper nodes makes the class body parse as their children, and the
				// finally blocks pop them so the tree stack stays balanced if parsing throws.
				SyntaxTree.Push(innerClassNode);
				try
				{
					if (!ParseClassBody())
						noError = false;
				}
				finally
				{
					SyntaxTree.Pop();
				}
				// Ends the range one row below the current token; a token on row 5 gives an end
				// row of 6.
				innerClassNode.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
			}
			finally
			{
				SyntaxTree.Pop();
			}
			classnode.Range.EndPoint = new Point(TokenPosition.X, TokenPosition.Y + 1);
			return noError;
		}
		#endregion

		#region Members
		private const string EmptyClass = "EmptyClass";
		
		private readonly ScriptParserImpl _scriptStuff;

		#endregion
	}
}
