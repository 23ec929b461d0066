/*
 * Base for command bar entries. It holds the text, image, image id and command id, plus two
 * priorities that decide sort order.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[DebuggerDisplay("CommandBar {CommandId}: {Text}")]
	internal abstract class CommandBarItem : IComparable, System.IDisposable
	{
		private bool _isDisposed;

		protected CommandBarItem(string text)
		{
			Text = text;
		}

		public void Dispose()
		{
			// Repeated calls return early. Disposal only clears the Image reference and sets the
			// flag.
			if (_isDisposed)
			{
				return;
			}
			Image = null;
			_isDisposed = true;
		}

		public System.Drawing.Image Image { get; set; }

		internal string ImageId { get; set; }

		public string Text { get; set; }

		internal CommandID CommandId { get; set; }

		/// <summary>
		/// The getter is private, so outside code can set this value but not read it. CompareTo can
		/// still read it on both items because private access applies per class.
		/// </summary>
		internal int Priority { private get; set; }

		internal int GroupPriority { get; set; }

		/// <summary>
		/// Orders by GroupPriority, then by Priority, and any object that is not a CommandBarItem,
		/// null included, gives -1. Example: groups 1 and 2 give -1; the same group with Priority 5
		/// against 3 gives 1; equal pairs give 0.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is CommandBarItem))
			{
				return -1;
			}
			var other = obj as CommandBarItem;
			if (GroupPriority == other.GroupPriority)
			{
				if (Priority == other.Priority)
				{
					return 0;
				}
				return (Priority >= other.Priority) ? 1 : -1;
			}
			return (GroupPriority >= other.GroupPriority) ? 1 : -1;
		}
	}
}
