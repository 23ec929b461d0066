// Written for the build: the data blocks RemoteDiagnostics reads from and writes to a scale, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpScaleDataId
	{
		ID_INFO = 1,
		SCALE_INFO,
		HEAD_STATUS,
		MEMORY_INFO,
		PROGRAM_INFO,
		THERMAL_CONFIG,
		SCALES_STATUS,
	}
}
