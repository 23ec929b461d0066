/*
 * Comparison operators whose declaration order is not numeric order: NoComparison is 0, Between 1,
 * NotBetween 2, up to LessEqual 8.
 */
namespace GrapeCity.SharpCells
{
    internal enum FormatConditionOperator
    {

        Between = 1,
        Equal = 3,
        Greater = 5,
        GreaterEqual = 7,
        Less = 6,
        LessEqual = 8,
        NotBetween = 2,
        NotEqual = 4,
        NoComparison = 0

    }
}
