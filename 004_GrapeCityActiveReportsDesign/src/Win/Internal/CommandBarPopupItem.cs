/*
 * A command bar entry that holds child entries in a list created with it. Outside code cannot
 * replace the list reference but can change its contents.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class CommandBarPopupItem : CommandBarItem
	{
		public event System.EventHandler DropDown;

		public CommandBarPopupItem(string text) : base(text)
		{
			Items = new List<CommandBarItem>();
		}

		public List<CommandBarItem> Items { get; private set; }
	}
}
