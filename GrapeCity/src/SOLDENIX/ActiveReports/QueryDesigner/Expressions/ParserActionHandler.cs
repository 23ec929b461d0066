/*
 * Declares a callback that takes only a parser action, without a parsing context.
 */
namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
    internal delegate void ParserActionHandler(ParserAction action);
}
