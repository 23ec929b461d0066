using System;
using GrapeCity.ActiveReports.QueryDesigner.Resources;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

/// <summary>
/// Wraps the language parser so that callers get a parse tree with no errors or an exception
/// carrying the first error's position.
/// </summary>
internal class QueryParser
{
	private ParserOptions _options;

	private ParseContext _context;

	private LanguageParser _parser;

	public QueryParser(ParserOptions options)
	{
		_options = options;
		_context = new ParseContext(_options);
		_parser = new LanguageParser(_context);
	}

	public ParsedStatement Parse(string query)
	{
		_parser.Parse(query, "<source>");
		ParsedStatement parseTree = _parser.Context.CurrentParseTree;
		if (parseTree.HasErrors())
		{
			// Only the first parser message is reported, formatted with its line and column.
			throw new Exception(FindFirstError(parseTree));
		}

		return parseTree;
	}

	private string FindFirstError(ParsedStatement currentParseTree)
	{
		ParserMessage parserMessage = currentParseTree.ParserMessages[0];

		return string.Format(ParserResources.ErrAtLineColumn, parserMessage.Location.Line, parserMessage.Location.Column, parserMessage);
	}
}
