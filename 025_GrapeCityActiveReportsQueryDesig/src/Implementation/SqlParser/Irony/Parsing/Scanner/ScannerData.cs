/*
 * Classifies scanned tokens with a colour class, editor trigger bits, a lexical token type, and a
 * category that separates content from outline, comments, directives and errors.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Terminals;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner
{
    internal enum TokenColor
    {
        Text,
        Keyword,
        Comment,
        Identifier,
        String,
        Number
    }

    [Flags]
    internal enum TokenTriggers
    {
        None = 0x00,
        MemberSelect = 0x01,
        MatchBraces = 0x02,
        ParameterStart = 0x10,
        ParameterNext = 0x20,
        ParameterEnd = 0x40,
        Parameter = 0x80,
        /// <summary>
        /// Combines the four parameter bits into 0xF0, so (triggers &amp; MethodTip) != 0 matches
        /// any parameter-related trigger.
        /// </summary>
        MethodTip = ParameterStart | ParameterNext | ParameterEnd | Parameter
    }

    internal enum TokenType
    {
        Unknown,

        Text,
        Keyword,
        Identifier,

        String,
        Literal,
        Operator,
        Delimiter,
        WhiteSpace,
        LineComment,
        Comment
    }

    internal enum TokenCategory
    {
        Content,
        Outline,
        Comment,
        Directive,
        Error
    }
}
