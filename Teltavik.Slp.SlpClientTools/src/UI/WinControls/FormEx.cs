// Written for the build: the shared form of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// Base form of the suite's windows.
	/// </summary>
	public class FormEx : System.Windows.Forms.Form
	{
	}
}
