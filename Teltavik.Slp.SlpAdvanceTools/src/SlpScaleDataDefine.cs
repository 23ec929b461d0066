// Written for the build: the machine type a scale config reports for a BC4000 (ScaleConfigDialog), named from its callers.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpScaleDataDefine
	{
		MACHINE_TYPE_BC4000 = 1,
	}
}
