/*
 * Lists the parser's run states, from initialisation through parsing, previewing and recovery to
 * acceptance, partial acceptance or error, and declares combinable parse options.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Parser
{
    internal enum ParserStatus
    {
        Init,
        Parsing,
        Previewing,
        Recovering,
        Accepted,
        AcceptedPartial,
        Error
    }

    [Flags]
    internal enum ParseOptions
    {
        /// <summary>
        /// Reserved and AnalyzeCode occupy separate bits, so both can be set together.
        /// </summary>
        Reserved = 0x01,
        AnalyzeCode = 0x10
    }
}
