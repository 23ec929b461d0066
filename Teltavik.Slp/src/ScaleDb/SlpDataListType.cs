// Written for the build: the offset from the received table id to the production table id of an
// error log entry (SlpScale.CompareAndStatus.cs). Transactions received to production use table 200, which is
// SlpProdTableId.IzTransaction itself, so the offset is 0.
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpDataListType
	{
		Normal = 0,
	}
}
