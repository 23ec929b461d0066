// Written for the build: the department column (71) of a record, which the department filters
// test (SlpScale.cs ExcludedByFilter; SlpScale.CompareAndStatus.cs CompareNotOnScaleRecords).
namespace Teltavik.Slp.ScaleDb
{
	public enum SlpGroupListField
	{
		GroupFlag = 71,
	}
}
