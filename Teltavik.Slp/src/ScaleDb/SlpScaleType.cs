// Written for the build: the scale type codes compared with SlpScale.m_nScaleType (SlpScale.Commands.cs).
// m_nScaleType also holds the link kind (0 stand-alone, 1 satellite, 2 master), so the Uni-7j code
// is set apart from those; its stored value is not shown anywhere in the code.
namespace Teltavik.Slp.ScaleDb
{
	public static class SlpScaleType
	{
		public const int Uni7j = 3;
	}
}
