// Written for the build: part of the window calls of Teltavik.Slp.UI.Win32, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.Win32
{
	/// <summary>
	/// How ShowWindow shows a window (the Win32 SW_ values).
	/// </summary>
	public enum ShowWindowStyles
	{
		SW_SHOWMAXIMIZED = 3,
	}
}
