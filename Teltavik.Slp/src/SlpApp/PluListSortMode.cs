/*
 * Lists the PLU list sort keys, with none at 0, nine keys at 1 to 9, and PluListSortMode_End at
 * 10.
 */
namespace Teltavik.Slp.SlpApp
{
    public enum PluListSortMode : int
    {
        none=0,
        Plu,
        PosCode,
        Department,
        Group,
        Description,
        Price,
        SecondPrice,
        MkdPrice,
        Cost,
        PluListSortMode_End,
    }
}
