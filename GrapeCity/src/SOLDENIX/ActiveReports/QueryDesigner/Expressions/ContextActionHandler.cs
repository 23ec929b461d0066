/*
 * Declares a callback that receives both a parsing context and a parser action.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal delegate void ContextActionHandler(ParsingContext context, ParserAction action);
}
