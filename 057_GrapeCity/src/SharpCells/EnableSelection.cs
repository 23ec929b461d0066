/*
 * Selection modes: NoSelection is 0, NoRestrictions 1 and UnlockedCells 2.
 */
namespace GrapeCity.SharpCells
{
    internal enum EnableSelection
    {
        NoSelection = 0,
        NoRestrictions = 1,
        UnlockedCells = 2
    }
}
