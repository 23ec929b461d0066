// Written for the build: the shared check box of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's check box: a plain System.Windows.Forms.CheckBox.
	/// </summary>
	public class CheckBoxEx : System.Windows.Forms.CheckBox
	{
	}
}
