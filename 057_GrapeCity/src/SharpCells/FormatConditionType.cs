/*
 * Conditional format rule kinds, numbered from 1, so 0 names no member.
 */
namespace GrapeCity.SharpCells
{
    internal enum FormatConditionType
    {
        CellValue = 1,
        Expression = 2
    }
}
