// Stand-in for the code-editor engine the designer's script and code editors are built on (the
// VelneNo lexer's style and state types that the tree's ILexStyles and ILexStates lists hold; not
// in the tree). No caller reads a member of them.
namespace VelneNo.Syntax.Lexer
{
	internal interface ILexStyle
	{
	}

	internal class SyntaxState
	{
	}
}
