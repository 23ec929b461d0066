// Written for the build: table 132, records of a number and a string (SlpScale.6.cs, SlpScale.7.cs).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpShareListType
	{
		HeaderFooter = 132,
	}
}
