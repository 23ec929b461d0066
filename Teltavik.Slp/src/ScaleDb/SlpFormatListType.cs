// Written for the build: SlpScale.CompareAndStatus.cs names these numbers. Format is table 131 (records of a string
// and three numbers, SlpScale.ReceivedRecords.cs); UsageFee is the 200 added to the table id of an error log entry
// for an operation other than send, receive and delete (read back by ScaleErrLog in part 010).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpFormatListType
	{
		Format = 131,
		UsageFee = 200,
	}
}
