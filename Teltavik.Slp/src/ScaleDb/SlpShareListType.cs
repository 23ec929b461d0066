// Written for the build: table 132, records of a number and a string (SlpScale.ReceivedRecords.cs, SlpScale.CompareAndStatus.cs).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpShareListType
	{
		HeaderFooter = 132,
	}
}
