/*
 * Base class for command bar entries, holding text, image, command ID and two priorities;
 * CompareTo sorts items by GroupPriority first, then by Priority.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.Tools
{
	[DebuggerDisplay("CommandBar {CommandId}: {Text}")]
	internal abstract class CommandBarItem : IComparable, IDisposable
	{
		private bool _isDisposed;

		protected CommandBarItem(string text)
		{
			Text = text;
		}

		public void Dispose()
		{
			// A repeated Dispose call does nothing; disposing only clears the Image reference.
			if (_isDisposed)
				return;
			Image = null;
			_isDisposed = true;
		}

		public Image Image { get; set; }

		internal string ImageId { get; set; }

		public string Text { get; set; }

		internal CommandID CommandId { get; set; }

		internal int Priority { private get; set; }

		internal int GroupPriority { get; set; }

		public int CompareTo(object obj)
		{
			// Null or any non-CommandBarItem argument gives -1, so this item sorts before it.
			if (!(obj is CommandBarItem)) return -1;
			var other = obj as CommandBarItem;
			// Example: groups 1 and 1 with priorities 5 and 2 give 1; groups 0 and 1 give -1
			// whatever the priorities.
			if (GroupPriority == other.GroupPriority)
			{
				if (Priority != other.Priority)
					return Priority < other.Priority ? -1 : (Priority > other.Priority ? 1 : 0);
				return 0;
			}
			return GroupPriority < other.GroupPriority ? -1 : (GroupPriority > other.GroupPriority ? 1 : 0);
		}
	}
}
