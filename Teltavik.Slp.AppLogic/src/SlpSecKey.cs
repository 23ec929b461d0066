// Written for the build: the key sent as the end record of TextImportCassetteSetting's
// SCALE_COMMAND request: the link data of the scale's current price zone. No file shows its
// number; 0 is an assumption.
namespace Teltavik.Slp.AppLogic
{
    public enum SlpSecKey : long
    {
        CurrentPriceZone = 0,
    }
}
