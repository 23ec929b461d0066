// Written for the build: the shared group box of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's group box: a plain System.Windows.Forms.GroupBox.
	/// </summary>
	public class GroupBoxEx : System.Windows.Forms.GroupBox
	{
	}
}
