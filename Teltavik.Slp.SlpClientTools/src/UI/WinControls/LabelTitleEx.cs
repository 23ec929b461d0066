// Written for the build: the shared title label of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's title label: a plain System.Windows.Forms.Label.
	/// </summary>
	public class LabelTitleEx : System.Windows.Forms.Label
	{
	}
}
