using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Provides data for the event raised before a control enters edit mode.
	/// </summary>
	public sealed class EditModeEnteringEventArgs : EventArgs
	{
		/// <summary>
		/// The edited control is fixed at construction; only the cancel flag changes.
		/// </summary>
		private readonly object control;
		private bool cancel;

		/// <summary>
		/// Default consructor of event arguments.
		/// </summary>
		public EditModeEnteringEventArgs(object control)
		{
			this.control = control;
		}

		/// <summary>
		/// The control is edited.
		/// </summary>
		public object Control => control;

		/// <summary>
		/// Indicates whether the cancelled entering to editing mode or not.
		/// </summary>
		public bool Cancel
		{
			get => cancel;
			// Cancel latches: once any handler sets true, a later false cannot clear it.
			set => cancel |= value;
		}
	}
}
