// Written for the build: the shared fonts of Teltavik.Slp.UI.Behavior, with the members their
// callers in the SLP programs use.
namespace Teltavik.Slp.UI.Behavior
{
	/// <summary>
	/// Fonts the suite's windows share.
	/// </summary>
	public static class Font
	{
		/// <summary>Font of a group node of a menu tree.</summary>
		public static readonly System.Drawing.Font ParentNodeFont = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);

		/// <summary>Font of an item node of a menu tree.</summary>
		public static readonly System.Drawing.Font ChileNodeFont = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular);
	}
}
