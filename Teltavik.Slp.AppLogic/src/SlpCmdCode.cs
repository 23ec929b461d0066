// Written for the build: the scale command that TextImportCassetteSetting sends as the start
// record of a SCALE_COMMAND request once cassette settings changed: the scales are told that
// their link data changed. No file shows the scale's number for it; 1 is an assumption.
namespace Teltavik.Slp.AppLogic
{
    public enum SlpCmdCode : long
    {
        SetLinkDataChanged = 1,
    }
}
