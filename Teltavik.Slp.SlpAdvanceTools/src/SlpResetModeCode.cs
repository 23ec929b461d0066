// Written for the build: the reset code ScaleUni7ConfigDialog sends to a scale, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpResetModeCode
	{
		SCALE_MODE_RESET = 1,
	}
}
