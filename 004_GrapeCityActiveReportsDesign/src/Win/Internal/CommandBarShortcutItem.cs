/*
 * A command bar entry for a keyboard shortcut, starting with the text "None" and no key assigned.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CommandBarShortcutItem : CommandBarItem
	{
		public CommandBarShortcutItem() : base("None")
		{
			Shortcut = Keys.None;
		}

		public Keys Shortcut { get; set; }
	}
}
