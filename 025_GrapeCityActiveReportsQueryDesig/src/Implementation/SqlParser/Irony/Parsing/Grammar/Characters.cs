/*
 * Declares operator associativity and the bit flags that turn on language-level behaviours of a
 * grammar.
 */
using System;
using GrapeCity.ActiveReports.QueryDesigner.Joins;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data;
using GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Utilities;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Grammar
{
    internal enum Associativity
    {
        Left,
        Right,
        Neutral
    }

    [Flags]
    internal enum LanguageFlags
    {
        None = 0,
        NewLineBeforeEOF = 0x01,
        EmitLineStartToken = 0x02,
        DisableScannerParserLink = 0x04,        
        CreateAst = 0x08,
        /// <summary>
        /// Values jump from 0x08 to 0x200, so the bits in between are unassigned.
        /// </summary>
        SupportsCommandLine = 0x200,
        TailRecursive = 0x400,

        SupportsBigInt = 0x1000,
        SupportsComplex = 0x2000,
        SupportsRational = 0x4000,
        /// <summary>
        /// Default equals None, so a grammar that uses the default turns none of these behaviours
        /// on.
        /// </summary>
        Default = None
    }
}
