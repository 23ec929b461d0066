// The designer's names for the code editor's syntax types (the section script editor calls them
// so; the editor engine names them as the aliases give).
global using SyntaxNode2 = VelneNo.Syntax.ISyntaxNode;
global using SyntaxParserBase = VelneNo.Syntax.SyntaxParser;
global using SyntaxLexer = VelneNo.Syntax.ISyntaxParser;
global using CodeCompletionRequest = VelneNo.Syntax.CodeCompletionArgs;
