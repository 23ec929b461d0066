/*
 * Flags for tablix areas, each with its own bit so that values combine; for example, Corner | Body
 * = 3.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix
{
    [Flags]
    internal enum Areas
    {
        Corner = 1,
        Body = 2,
        RowHierarchy = 4,
        ColumnHierarchy = 8
    }
}
