/*
 * States a parse tree can be in: still being built, partly parsed, fully parsed, or failed. Member
 * order fixes their underlying values at 0 through 3.
 */
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Parser
{
    internal enum ParseTreeStatus
    {
        Parsing,
        Partial,
        Parsed,
        Error
    }
}
