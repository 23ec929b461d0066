// Written for the build: the shared colours of Teltavik.Slp.UI.Behavior, with the members their
// callers in the SLP programs use.
using System.Drawing;

namespace Teltavik.Slp.UI.Behavior
{
	/// <summary>
	/// Colours the suite's windows share. All are known colours, as callers hand
	/// DefaultBackColor.ToKnownColor() on.
	/// </summary>
	public static class SlpColor
	{
		/// <summary>Back colour of windows and of the nodes of a menu tree.</summary>
		public static readonly Color DefaultBackColor = Color.WhiteSmoke;

		/// <summary>Text colour of a group node of a menu tree.</summary>
		public static readonly Color ParentNodeForeColor = Color.Navy;

		/// <summary>Text colour of an item node of a menu tree.</summary>
		public static readonly Color ChileNodeForeColor = Color.Black;
	}
}
