/*
 * Names the two actions a hint can prefer when the parser could either shift the next token or
 * reduce a production.
 */
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Parser.SpecialActionsHints
{
    internal enum PreferredActionType
    {
        Shift,
        Reduce
    }
}
