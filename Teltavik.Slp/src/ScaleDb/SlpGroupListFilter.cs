// Written for the build: the filter type of a department range, -1 (SlpScale.cs ExcludedByFilter).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpGroupListFilter
	{
		GroupFlag = -1,
	}
}
