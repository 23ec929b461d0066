/*
 * Sets up a Visual Basic parser for report code snippets. Its repository drops the Windows Forms
 * assembly and registers the report model, the Visual Basic runtime assembly and the expression
 * globals namespace. Each parse wraps the whole snippet in a synthetic class node, so the text is
 * parsed as a class body.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors
{
	internal sealed class VbSnippetParser : SyntaxParserBase2
	{
		private const string EmptyClassName = "EmptyClass";

		public override ParseRepository CreateRepository()
		{
			ParseRepository repository = base.CreateRepository();
			if (repository is AssemblyRegistry externalsRepository)
			{
				externalsRepository.UnregisterAssembly("System.Windows.Forms", true);
				externalsRepository.RegisterAssembly(typeof(PageReport).Assembly);
				externalsRepository.RegisterAssembly(typeof(Microsoft.VisualBasic.VBCodeProvider).Assembly);
				externalsRepository.RegisterNamespace(typeof(GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Globals).Namespace);
			}
			return repository;
		}

		/// <summary>
		/// Popping in finally keeps SyntaxTree's stack balanced even if ParseClassBody throws.
		/// </summary>
		private bool ParseEmptyClass()
		{
			bool result = true;
			SyntaxNode vbClass = new(TokenPosition, EmptyClassName, 8, VelneNo.Syntax.SyntaxNodeOptions.BackIndentation)
			{
				Name = EmptyClassName
			};
			AddNode(vbClass);
			SyntaxTree.Push(vbClass);
			try
			{
                if (!ParseClassBody())
                {
                    result = false;
                }
            }
			finally
			{
				SyntaxTree.Pop();
			}
			vbClass.Range.EndPoint = prevPosition;
			return result;
		}

		/// <summary>
		/// Resets the root node before every parse, then stretches its range to wherever the class
		/// parse stopped.
		/// </summary>
		protected override bool ParseUnit()
		{
			SyntaxNode2 root = SyntaxTree.Root;
			root.NodeType = 1;
			root.Position = Point.Empty;
			bool result = ParseEmptyClass();
			SyntaxTree.Root.Range.EndPoint = prevPosition;
			return result;
		}
	}
}
