// Written for the build: the shared combo box of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's combo box: a plain System.Windows.Forms.ComboBox.
	/// </summary>
	public class ComboBoxEx : System.Windows.Forms.ComboBox
	{
	}
}
