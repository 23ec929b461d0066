/*
 * Combinable string-literal options, stored in a short: character-literal mode, doubled quotes,
 * line breaks, templates, and which escape forms are accepted.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals
{
    [Flags]
    internal enum StringOptions : short
    {
        None = 0,

        IsChar = 0x01,

        AllowsDoubledQuote = 0x02,
        AllowsLineBreak = 0x04,
        IsTemplate = 0x08,

        NoEscapes = 0x0010,
        AllowsUEscapes = 0x0020,
        AllowsXEscapes = 0x0040,
        AllowsOctalEscapes = 0x0080,

        /// <summary>
        /// 0xE0 is the OR of AllowsUEscapes (0x20), AllowsXEscapes (0x40) and AllowsOctalEscapes
        /// (0x80); NoEscapes at 0x10 is not part of it.
        /// </summary>
        AllowsAllEscapes = 0xE0
    }
}
