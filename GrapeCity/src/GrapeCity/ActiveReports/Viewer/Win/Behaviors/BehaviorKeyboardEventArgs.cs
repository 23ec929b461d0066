using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	#region BehaviorKeyboardEventArgs class
	/// <summary>
	/// Keyboard command data passed through the behaviors; any behavior may mark it handled.
	/// </summary>
	internal sealed class BehaviorKeyboardEventArgs : EventArgs
	{
		public BehaviorKeyboardEventArgs(Keys keys, Message msg)
		{
			Keys = keys;
			Message = msg;
			// Unlike the mouse arguments, Handled here can be reset to false by a later behavior.
			Handled = false;
		}
		/// <summary>
		/// Defines whether the event was handled.
		/// </summary>
		public bool Handled { get; set; }

		/// <summary>
		/// Pressed keys.
		/// </summary>
		public Keys Keys { get; private set; }

		/// <summary>
		/// Original message.
		/// </summary>
		public Message Message { get; private set; }
	}
	#endregion
}
