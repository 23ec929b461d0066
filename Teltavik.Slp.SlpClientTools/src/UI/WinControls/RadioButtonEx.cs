// Written for the build: the shared radio button of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's radio button: a plain System.Windows.Forms.RadioButton.
	/// </summary>
	public class RadioButtonEx : System.Windows.Forms.RadioButton
	{
	}
}
