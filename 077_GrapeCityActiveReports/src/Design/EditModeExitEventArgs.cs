using System;

namespace GrapeCity.ActiveReports.Design
{
	/// <summary>
	/// Defines move type, that is realize indicated control
	/// </summary>
	public sealed class EditModeExitEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are fixed at construction, so handlers cannot alter how edit mode ended.
		/// </summary>
		private readonly object control;
		private readonly ExitType type;

		/// <summary>
		/// Creates new instance
		/// </summary>
		/// <param name="control">Control in edit mode.</param>
		/// <param name="type">Type of exit.</param>
		public EditModeExitEventArgs(object control, ExitType type)
		{
			this.control = control;
			this.type = type;
		}

		/// <summary>
		/// The control in edit mode.
		/// </summary>
		public object Control => control;

		/// <summary>
		/// A type of move.
		/// </summary>
		public ExitType Type => type;
	}
}
