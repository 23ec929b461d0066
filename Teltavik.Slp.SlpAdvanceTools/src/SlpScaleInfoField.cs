// Written for the build: the printer data RemoteDiagnostics asks a scale for, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpScaleInfoField
	{
		THERMAL_CONFIG = 1,
		PRINTER_INFO,
		THERMAL_REGISTERS,
		HEAD_LIST,
		BURNT_OUT,
		HEAD_DISABLED_COUNT,
	}
}
