/*
 * Combinable options for a free-text terminal: whether its terminator is consumed or kept in the
 * text, and whether end of input or empty text is accepted.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals
{
    [Flags]
    internal enum FreeTextOptions
    {
        None = 0x00,
        ConsumeTerminator = 0x01,
        IncludeTerminator = 0x02,
        AllowEof = 0x04,
        AllowEmpty = 0x08
    }
}
