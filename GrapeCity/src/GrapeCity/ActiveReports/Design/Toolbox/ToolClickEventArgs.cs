/*
 * Event data for toolbox clicks and group changes: the click count and the tool's text, or the
 * group's text, with an empty string in place of the text when the tool or group is null.
 */
using System;

namespace GrapeCity.ActiveReports.Design.Toolbox
{
	public sealed class ToolClickEventArgs : EventArgs
	{
		private readonly Tool _tool;
		private readonly int _clicks;

		internal ToolClickEventArgs(Tool tool, int clicks)
		{
			_tool = tool;
			_clicks = clicks;
		}

		public int Clicks
		{
			get { return _clicks; }
		}

		public string ToolText
		{
			get 
			{ 
				if (_tool != null)
					return _tool.Text;
				return string.Empty;
			}
		}

		/// <summary>
		/// Internal code can reach the Tool object itself, while public handlers see only its text.
		/// </summary>
		internal Tool Tool
		{
			get { return _tool; }
		}
	}

	public sealed class GroupChangedEventArgs : EventArgs
	{
		private readonly Group _group;

		internal GroupChangedEventArgs(Group group)
		{
			_group = group;
		}

		public string Group
		{
			get 
			{ 
				if (_group != null)
					return _group.Text;
				return string.Empty;
			}
		}
	}
}
