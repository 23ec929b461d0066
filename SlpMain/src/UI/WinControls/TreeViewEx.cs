// Written for the build: the tree view of Teltavik.Slp.UI.WinControls that the main window's menu
// uses; its callers use only the members of System.Windows.Forms.TreeView.
namespace Teltavik.Slp.UI.WinControls
{
	/// <summary>
	/// The suite's tree view.
	/// </summary>
	public class TreeViewEx : System.Windows.Forms.TreeView
	{
	}
}
