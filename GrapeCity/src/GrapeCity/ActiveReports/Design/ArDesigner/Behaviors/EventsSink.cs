using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	// Written for the build: declared nowhere in the tree; written from the design surface, which hands each of its
	// mouse, key and drag events to this sink, and from the behaviors, which capture and release it as their host.
	// Events go to the behavior that holds the capture, otherwise to Behavior (the surface's behaviors group).
	internal sealed class EventsSink : IBehaviorsHost
	{
		private readonly Control _owner;
		private readonly Glyph _glyph;
		private IBehavior _captured;

		public EventsSink(Control owner, Glyph glyph)
		{
			_owner = owner ?? throw new ArgumentNullException(nameof(owner));
			_glyph = glyph;
		}

		public IBehavior Behavior { get; set; }

		private IBehavior Target => _captured ?? Behavior;

		public void Capture(IBehavior behavior, bool lockToDesignSurface)
		{
			_captured = behavior;
			_owner.Capture = true;
			// A locked capture keeps the mouse pointer inside the surface until it is released.
			if (lockToDesignSurface)
				Cursor.Clip = _owner.RectangleToScreen(_owner.ClientRectangle);
		}

		public void Release(IBehavior behavior)
		{
			if (_captured != behavior)
				return;
			_captured = null;
			_owner.Capture = false;
			Cursor.Clip = Rectangle.Empty;
		}

		public bool IsCaptured(IBehavior behavior) => behavior != null && _captured == behavior;

		public void OnMouseDown(MouseEventArgs e) => Target?.OnMouseDown(_glyph, new BehaviorMouseEventArgs(e));

		public void OnMouseUp(MouseEventArgs e) => Target?.OnMouseUp(_glyph, new BehaviorMouseEventArgs(e));

		public void OnMouseMove(MouseEventArgs e) => Target?.OnMouseMove(_glyph, new BehaviorMouseEventArgs(e));

		public void OnDoubleClick(EventArgs e) => Target?.OnDoubleClick(_glyph, new BehaviorEventArgs());

		public void OnKeyDown(KeyEventArgs e) => Target?.OnKeyDown(e);

		public void OnKeyUp(KeyEventArgs e) => Target?.OnKeyUp(e);

		public void OnDragEnter(DragEventArgs e) => Target?.OnDragEnter(new BehaviorDragEventArgs(e));

		public void OnDragOver(DragEventArgs e) => Target?.OnDragOver(new BehaviorDragEventArgs(e));

		public void OnDragLeave(EventArgs e) => Target?.OnDragLeave(new BehaviorEventArgs());

		public void OnDragDrop(DragEventArgs e) => Target?.OnDragDrop(new BehaviorDragEventArgs(e));

		public void OnGiveFeedback(GiveFeedbackEventArgs e) => Target?.OnGiveFeedback(new BehaviorGiveFeedbackEventArgs(e));
	}
}
