// Written for the build: the key code ScaleConfigDialog sends to a scale, named from its callers in 010; the value goes to the scale server with the command.
namespace Teltavik.Slp.SlpAdvanceTools
{
	public enum SlpClientKey
	{
		ON_KEY_DEF = 1,
	}
}
