/*
 * Bit flags that describe a grammar production; each member is its own bit so they can be
 * combined, and bit 0x01 is unassigned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.QueryDesigner.Joins;

namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.SqlParser.Irony.Parsing.Data
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    internal enum ProductionFlags
    {
        None = 0,
        HasTerminals = 0x02,
        IsError = 0x04,
        IsEmpty = 0x08
    }
}
