using System;
using System.Collections;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Behavior {
	/// <summary>A simple EventArgs descendant that carries the DragDropEvents and Components from dragging.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class BehaviorDragDropEventArgs : EventArgs {
		private readonly ICollection dragComponents;

		/// <summary>
		/// Initializes a new instance of the <see cref="BehaviorDragDropEventArgs"/> class.
		/// <param name="dragComponents">Components that were dragged.</param>
		/// </summary>
		public BehaviorDragDropEventArgs(ICollection dragComponents) {
			// The collection is stored as given, with no copy and no null check, so later changes
			// by the caller show through DragComponents.
			this.dragComponents = dragComponents;
		}

		/// <summary>Gets the Components that were dragged. May be null.</summary>
		public ICollection DragComponents {
			get { return dragComponents; }
		}
	}
}
