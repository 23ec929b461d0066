// Written for the build: the shared tab control of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's tab control: a plain System.Windows.Forms.TabControl.
	/// </summary>
	public class TabEx : System.Windows.Forms.TabControl
	{
	}
}
