using System;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Parser;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Scanner;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar
{
    /// <summary>
    /// Declared in rising severity from NoError. Reordering the members changes their underlying
    /// values.
    /// </summary>
    internal enum GrammarErrorLevel
    {
        NoError,
        Info,         //just information
        Warning,      //Warnings - grammar can be used but there are issues
        Conflict,     //unresolved conflicts - grammar cannot be used
        Error,        //Fatal error - cannot continue processing grammar
        InternalError //Internal processing  error - grammar cannot be used
    }

    /// <summary>
    /// PlusList shares 0x04 with AddPreferShiftHint, so the two cannot be told apart in a value.
    /// StarList adds AllowEmpty to it: 0x04 | 0x01 = 0x05.
    /// </summary>
    [Flags]
    internal enum TermListOptions
    {
        None = 0x00,
        AllowEmpty = 0x01,
        AllowTrailingDelimiter = 0x02,
        AddPreferShiftHint = 0x04,
        
        PlusList = 0x04,
        StarList = 0x05,
    }//enum

    internal enum TermReportGroupType
    {
        Normal,
        DoNotReport,
        Operator
    }
}
