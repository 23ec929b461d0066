/*
 * Names four row models numbered 1 to 4, the last marking an end row.
 */
namespace Teltavik.Slp.SlpClientTools
{
    public enum RowModel
    {
        RowOne = 1,
        RowTwo = 2,
        RowThree = 3,
        RowEnd = 4,
    }
}
