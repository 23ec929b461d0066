/*
 * Which error bar sides show: both, none, minus only or plus only.
 */
namespace GrapeCity.SharpCells
{
    internal enum ErrorBarInclude
    {
        Both = 0,
        None = 1,
        MinusValues = 2,
        PlusValues = 3,
    }
}
