/*
 * Changes zoom through the getter and setter delegates. Ctrl+wheel steps it by 0.1, and pinch
 * gestures multiply it by the gesture's factor. Both paths keep the result between 0.1 and 8.0.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// An instance of this class is able to process zooming mouse and gesture events.
	/// </summary>
	internal sealed class ZoomBehavior : BehaviorBase
	{
		private readonly Func<float> _zoomgetter;
		private readonly Action<float, Point> _zoomsetter;
		private const float Step = 0.1f;

		public ZoomBehavior(Func<float> zoomgetter, Action<float, Point> zoomsetter)
		{
			_zoomgetter = zoomgetter;
			_zoomsetter = zoomsetter;
		}

		public override void OnMouseWheel(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;

			var zoom = _zoomgetter();
			// With Ctrl held the event is always marked handled, even when it is at a limit or has
			// zero delta. Example: 7.95 goes up to Min(8, 8.05) = 8, and 0.15 goes down to
			// Max(0.1, 0.05) = 0.1.
			if ((e.ModifierKeys & Keys.Control) == Keys.Control)
			{
				if (e.Delta > 0)
				{
					if (zoom < 8.0f)
						_zoomsetter(Math.Min(8.0f, zoom + Step), System.Drawing.Point.Empty);
				}
				else if (e.Delta < 0)
				{
					if (zoom > Step)
						_zoomsetter(Math.Max(Step, zoom - Step), System.Drawing.Point.Empty);
				}

				e.Handled = true;
			}
			base.OnMouseWheel(e);
		}

		public override void OnGesture(GestureEventArgs e)
		{
			if (e.Handled)
				return;

			if (e.GestureType == GestureType.Zoom)
			{
				// A factor of exactly 1 makes no setter call. Example: factor 2 at zoom 5 gives
				// 10, clamped to 8, applied around the gesture center.
				if (e.ZoomFactor != 1)
				{
					var zoom = (float)e.ZoomFactor * _zoomgetter();
					if (zoom > 8.0f)
						zoom = 8.0f;
					else if (zoom < Step)
						zoom = Step;

					_zoomsetter(zoom, e.Center);
				}
				e.Handled = true;
			}
			base.OnGesture(e);
		}
	}
}
