/*
 * Limits the letter case a terminal accepts: no limit, first letter upper or lower case, or every
 * letter upper or lower case. None is pinned to zero, so a default-initialised field means no
 * limit.
 */
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Parser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals
{
    internal enum CaseRestriction
    {
        None = 0,
        FirstUpper,
        FirstLower,
        AllUpper,
        AllLower,
    }
}
