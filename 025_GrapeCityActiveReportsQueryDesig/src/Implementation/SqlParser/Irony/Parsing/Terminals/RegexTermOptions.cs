/*
 * Combinable options for a regular-expression terminal; Default sets CreateRegExObject and
 * UniqueSwitches, which gives 0x06 and leaves AllowLetterAfter off.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals
{
    [Flags]
    internal enum RegexTermOptions
    {
        None = 0x00,
        AllowLetterAfter = 0x01,
        CreateRegExObject = 0x02,
        UniqueSwitches = 0x04,
        Default = CreateRegExObject | UniqueSwitches
    }
}
