// Written for the build: the shared list view of Teltavik.Slp.UI.WinControls, with the members its
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's list view: a plain System.Windows.Forms.ListView.
	/// </summary>
	public class ListViewEx : System.Windows.Forms.ListView
	{
	}
}
