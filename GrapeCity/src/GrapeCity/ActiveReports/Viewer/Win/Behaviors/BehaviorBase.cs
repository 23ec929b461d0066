/*
 * Gives every IBehavior event an empty default, so a subclass overrides only what it handles, and
 * adds a helper that turns view pixels into page units.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal abstract class BehaviorBase : IBehavior
	{
		public virtual void OnMouseMove(BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnMouseUp(BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnMouseDown(BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnMouseWheel(BehaviorMouseEventArgs e)
		{
		}

		public virtual void OnDoubleClick(BehaviorMouseEventArgs e)
		{
		}

		public virtual void ProcessCmdKey(BehaviorKeyboardEventArgs e)
		{
		}

		public virtual void OnGesture(GestureEventArgs e)
		{
		}

		public virtual void OnGestureNotify(EventArgs e)
		{
		}

		/// <summary>
		/// Divides pixel coordinates by the screen resolution on each axis; at 96 dpi, pixel (192,
		/// 96) becomes (2, 1).
		/// </summary>
		protected static PointF PagePointFromView(Point p)
		{
			var dpi = GraphicsPageView.ScreenResolution;
			return new PointF((float)(p.X / dpi.X), (float)(p.Y / dpi.Y));
		}
	}
}
