/*
 * Formula label kinds numbered 0 to 4, with None first.
 */
namespace GrapeCity.SharpCells
{
    internal enum FormulaLabel
    {
        None = 0,
        ColumnLabels = 1,
        MixedLabels = 2,
        NoLabels = 3,
        RowLabels = 4
    }
}
