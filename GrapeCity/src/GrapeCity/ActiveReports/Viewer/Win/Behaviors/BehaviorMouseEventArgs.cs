using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	#region BehaviorMouseEventArgs class
	/// <summary>
	/// MouseEventArgs-derived class be dispatched by <see cref="BehaviorsGroup"/> to adorner window behaviors
	/// </summary>
	internal sealed class BehaviorMouseEventArgs : MouseEventArgs
	{
		private bool _isHandled;
		private bool _updatedCursor;

		/// <summary>
		/// Modifier keys default to none when not supplied.
		/// </summary>
		public BehaviorMouseEventArgs(MouseEventArgs e)
		: this(e, Keys.None)
		{
		}

		public BehaviorMouseEventArgs(MouseEventArgs e, Keys modifiers)
		: base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
		{
			ModifierKeys = modifiers;
		}

		/// <summary>
		/// Handled flag. Any behavior may set it <c>true</c>
		/// </summary>
		public bool Handled
		{
			get => _isHandled;
			// Sticky: once set true it cannot be cleared, so later behaviors cannot undo an
			// earlier claim.
			set => _isHandled |= value;
		}

		/// <summary>
		/// Cursor updated flag. Any behavior may set it <c>true</c>
		/// </summary>
		public bool CursorUpdated
		{
			get => _updatedCursor;
			set => _updatedCursor |= value;
		}

		public Keys ModifierKeys { get; private set; }
	}
	#endregion
}
