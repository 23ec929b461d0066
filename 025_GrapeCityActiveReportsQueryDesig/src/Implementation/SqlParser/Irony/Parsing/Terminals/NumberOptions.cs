using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals
{
    [Flags]
    internal enum NumberOptions
    {
        None = 0x00,
        /// <summary>
        /// Default is an alias of None, so no options are set by default.
        /// </summary>
        Default = None,
        AllowStartEndDot = 0x01,
        IntOnly = 0x02,
        NoDotAfterInt = 0x04, //- for generating error on integer followed by dot
        AllowSign = 0x08, //number can have +|- sign at the start
        DisableQuickParse = 0x010,
        AllowLetterAfter = 0x020,
        AllowUnderscore = 0x040,
        // formats
        Binary = 0x0100,
        /// <summary>
        /// The format bits 0x0100, 0x0200 and 0x0400 are distinct and sit above all option bits.
        /// </summary>
        Octal = 0x0200,
        Hex = 0x0400,
    }
}
