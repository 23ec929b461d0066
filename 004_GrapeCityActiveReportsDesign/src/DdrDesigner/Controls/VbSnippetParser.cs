/*
 * Parses Visual Basic code that has no surrounding declaration by wrapping it in a synthetic type
 * node named EmptyClass, so the base parser handles the snippet as a class body. It also reshapes
 * the code-completion repository: it removes System.Windows.Forms and adds the report, Visual
 * Basic runtime and expression-globals types, so completion offers those members.
 */
using System.Drawing;
using VelneNo.Syntax;
using VelneNo.Syntax.CodeCompletion;
using VelneNo.Syntax.Parsers;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    internal sealed class VbSnippetParser : VbParser
    {
        private const string EmptyClassName = "EmptyClass";

        public override ICodeCompletionRepository CreateRepository()
        {
            var repository = base.CreateRepository();

            // The extra registrations apply only when the base repository is reflection-based; any
            // other repository is returned unchanged.
            if (repository is IReflectionRepository reflectionRepository)
            {
                reflectionRepository.UnregisterAssembly("System.Windows.Forms", true);
                reflectionRepository.RegisterAssembly(typeof(PageReport).Assembly);
                reflectionRepository.RegisterAssembly(typeof(Microsoft.VisualBasic.VBCodeProvider).Assembly);
                reflectionRepository.RegisterNamespace(typeof(GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.Globals).Namespace);
            }

            return repository;
        }

        private bool ParseEmptyClass()
        {
            var result = true;
            var root = new SyntaxNode(TokenPosition, EmptyClassName, (int)GrapeCity.ActiveReports.Design.DdrDesigner.VB.NodeType.TypeDeclaration, SyntaxNodeOptions.Visibility)
            {
                Name = EmptyClassName
            };
            AddNode(root);
            // Pushing the node makes it the parent of nodes created while the body is parsed; the
            // finally block pops it even when parsing throws, keeping the tree stack balanced.
            SyntaxTree.Push(root);
            try
            {
                if (!ParseClassBody()) 
                    result = false;
            }
            finally
            {
                SyntaxTree.Pop();
            }

            // prevPosition after the body parse closes the synthetic class range at the end of the
            // last consumed token.
            root.Range.EndPoint = prevPosition;
            return result;
        }

        protected override bool ParseUnit()
        {
            var unit = SyntaxTree.Root;
            // The unit root gets the Null node type at the origin, so the synthetic class is its
            // only real top-level node.
            unit.NodeType = (int) GrapeCity.ActiveReports.Design.DdrDesigner.VB.NodeType.Null;
            unit.Position = Point.Empty;

            var result = ParseEmptyClass();
            SyntaxTree.Root.Range.EndPoint = prevPosition;
            return result;
        }
    }
}
