namespace GrapeCity.ActiveReports.Design.Toolbox
{
	using System;

	/// <summary>
	/// Provides data for the <see cref="ToolClick"/> event. 
	/// </summary>
	/// <seealso cref="ToolClick"/>
	public sealed class ToolClickEventArgs : EventArgs
	{
		private readonly Tool _tool;
		private readonly int _clicks;

		internal ToolClickEventArgs( Tool tool, int clicks )
		{
			_tool = tool;
			_clicks = clicks;
		}

		/// <summary>
		/// Gets the number of clicks on a tool. 
		/// </summary>
		public int Clicks
		{
			get { return _clicks; }
		}

		/// <summary>
		/// Gets the text of the tool the user has clicked.
		/// </summary>
		public string ToolText
		{
			get
			{
				// With no tool set, an empty string is returned rather than null.
				if ( _tool != null )
				{
					return _tool.Text;
				}
				return string.Empty;
			}
		}

		internal Tool Tool
		{
			get { return _tool; }
		}
	}

	/// <summary>
	/// Provides data for the <see cref="GroupChanged"/> event.
	/// </summary>
	/// <seealso cref="Toolbox.GroupChanged"/>
	public sealed class GroupChangedEventArgs : EventArgs
	{
		private readonly Group _group;

		internal GroupChangedEventArgs( Group group )
		{
			_group = group;
		}

		/// <summary>
		/// Gets the text of the group the user has clicked.
		/// </summary>
		public string Group
		{
			get
			{
				// With no group set, an empty string is returned rather than null.
				if ( _group != null )
				{
					return _group.Text;
				}
				return string.Empty;
			}
		}
	}
}
