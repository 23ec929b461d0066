// Written for the build: table 169, filtered by the table 105 ranges under EU comms and Finland
// (SlpScale.cs ExcludedByFilter, SlpScale.CompareAndStatus.cs CheckFilter).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpRecordListFilter
	{
		FilterProductionTable = 169,
	}
}
