using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior
{
	/// <summary>
	/// EventArgs for dragging components
	/// </summary>
	public class BehaviorDragDropEventArgs : EventArgs
	{
		private readonly System.Collections.ICollection dragComponents;

		/// <summary>
		/// Initializes a new instance of the <see cref="BehaviorDragDropEventArgs"/> class for the given
		/// events
		/// </summary>
		/// <param name="dragComponents">Components being dragged</param>
		public BehaviorDragDropEventArgs(System.Collections.ICollection dragComponents)
		{
			// The collection is stored as given, not copied, so later changes by the caller show
			// through DragComponents; null is accepted.
			this.dragComponents = dragComponents;
		}

		/// <summary>
		/// Gets the components being dragged
		/// </summary>
		public System.Collections.ICollection DragComponents
		{
			get { return dragComponents; }
		}
	}
}
