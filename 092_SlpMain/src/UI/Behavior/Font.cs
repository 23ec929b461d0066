// Written for the build: the fonts of the main window's menu tree (MainForm.SetTreeNodeProperty).
namespace Teltavik.Slp.UI.Behavior
{
	/// <summary>
	/// Fonts of the menu tree: a group node in bold, an item node in the plain tree font.
	/// </summary>
	public static class Font
	{
		public static readonly System.Drawing.Font ParentNodeFont = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
		public static readonly System.Drawing.Font ChileNodeFont = new System.Drawing.Font("Microsoft Sans Serif", 9F);
	}
}
