// Written for the build: the filter types that the scripting filter string sets on a scale
// (SlpRecordRange.m_nFilterType). A scale matches a filter type against the id of the table it
// sends (SlpScale), and none of these tables is in this program's database, so their numbers are
// kept clear of every SlpDataTableId.
namespace Teltavik.Slp.Scripting
{
    public enum SlpFilterCode
    {
        UBATCH = 10001,
        IMPORTSEQ = 10002,
        SCANWEIGHTSEQ = 10003,
        PACKSEQ = 10004,
        PACKSEQ1515 = 10005,
        PLUCOUNTWORKSHOP = 10006,
    }
}
