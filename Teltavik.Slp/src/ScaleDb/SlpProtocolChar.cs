// Written for the build: the control characters the scale protocols write (SlpScale.SendData.cs).
namespace Teltavik.Slp.ScaleDb
{
	public static class SlpProtocolChar
	{
		public const int chLF = 0x0A;
		public const int chCR = 0x0D;
	}
}
