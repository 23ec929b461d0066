/*
 * Parses query text with a LanguageParser built once from the given grammar, and returns the parse
 * tree held in the parser's context. If the tree has errors, it throws an exception whose message
 * gives the line and column of the first one.
 */
using System;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal class QueryParser
	{
		private Grammar _grammar;
		private GrammarLanguage _language;
		private LanguageParser _parser;

		public QueryParser(Grammar grammar)
		{
			this._grammar = grammar;
			this._language = new GrammarLanguage(this._grammar);
			this._parser = new LanguageParser(this._language);
		}

		public ParseTree Parse(string data)
		{
			var tree = this._parser.Parse(data, "Parser");

			var ctx = this._parser.Context;

			// The tree is read from the context's current parse tree; the value Parse returned is
			// not used.
			var ast = ctx.CurrentParseTree;

			if (ast.HasErrors())
			{
				throw new Exception(ComposeErrorMessage(ast));
			}
			return ast;
		}

		private string ComposeErrorMessage(ParseTree ast)
		{
			var firstError = ast.ParserMessages[0];
			return string.Format(GrapeCity.ActiveReports.QueryDesigner.Resources.ParserResources.ErrAtLineColumn,
				firstError.Location.Line, firstError.Location.Column, firstError);
		}
	}
}
