// Written for the build: the shared checked list box of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's checked list box: a plain System.Windows.Forms.CheckedListBox.
	/// </summary>
	public class CheckedListBoxEx : System.Windows.Forms.CheckedListBox
	{
	}
}
