/*
 * Declares a delegate that builds a token from a terminal, a parsing context and a source stream.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal delegate Token TokenFactory(Terminal terminal, ParsingContext context, SourceStream source);
}
