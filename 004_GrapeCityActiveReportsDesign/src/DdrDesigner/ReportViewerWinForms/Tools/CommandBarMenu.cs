/*
 * A command bar item whose constructor starts it with an empty Items list of child items, which
 * outside code cannot replace.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
	internal sealed class CommandBarMenu : CommandBarItem
	{
		public event EventHandler DropDown;

		public CommandBarMenu(string text)
			: base(text)
		{
			Items = new List<CommandBarItem>();
		}

		public List<CommandBarItem> Items { get; private set; }
	}
}
