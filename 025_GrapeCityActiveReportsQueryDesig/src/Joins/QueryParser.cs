/*
 * Wraps an Irony grammar in a reusable parser. The constructor builds the language data and parser
 * once, and Parse runs them on a query, returning the tree or throwing with the first parser
 * message and its position.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Resources;
using Irony;
using Irony.Parsing;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

internal class QueryParser
{
	private Grammar _options;

	private LanguageData _context;

	private Parser _parser;

	public QueryParser(Grammar options)
	{
		_options = options;
		_context = new LanguageData(_options);
		_parser = new Parser(_context);
	}

	public ParseTree Parse(string query)
	{
		_parser.Parse(query, "<source>");
		ParseTree parseTree = _parser.Context.CurrentParseTree;
		if (parseTree.HasErrors())
		{
			throw new Exception(FindFirstError(parseTree));
		}

		return parseTree;
	}

	private string FindFirstError(ParseTree currentParseTree)
	{
		// Only the first message is reported; Parse calls this only after HasErrors is true.
		LogMessage parserMessage = currentParseTree.ParserMessages[0];

		return string.Format(ParserResources.ErrAtLineColumn, parserMessage.Location.Line, parserMessage.Location.Column, parserMessage);
	}
}
