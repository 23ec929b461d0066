/*
 * Combinable options for an outline token filter: producing indents, checking braces and checking
 * operators. None, at zero, turns all three off.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.TokenFilters
{
    [Flags]
    internal enum OutlineOptions
    {
        None = 0,
        ProduceIndents = 0x01,
        CheckBraces = 0x02,
        CheckOperator = 0x04
    }
}
