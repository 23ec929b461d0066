/*
 * Callout kinds; CalloutMixed takes 2, between CalloutTwo and CalloutThree.
 */
namespace GrapeCity.SharpCells
{
    internal enum CalloutType
    {
        CalloutOne = 0,
        CalloutTwo = 1,
        CalloutMixed = 2,
        CalloutThree = 3,
        CalloutFour = 4,
    }
}
