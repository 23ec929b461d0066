/*
 * Combinable identifier options, stored in a short. CanStartWithEscape already contains the
 * AllowsEscapes bit, so setting it alone gives 0x03 and also allows escapes.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals
{
    [Flags]
    internal enum IdOptions : short
    {
        None = 0,
        AllowsEscapes = 0x01,
        CanStartWithEscape = 0x02 | AllowsEscapes,
        IsNotKeyword = 0x10,
        
        NameIncludesPrefix = 0x20
    }
}
