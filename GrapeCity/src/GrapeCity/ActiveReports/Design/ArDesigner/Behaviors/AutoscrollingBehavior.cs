/*
 * Scrolls the section's host control while the left button is held and the pointer is outside the
 * host's display rectangle, either during a drag that entered this section or while a behavior is
 * pinned. Mouse moves and drag events start a WinForms timer, and each tick shifts the scroll
 * position toward the pointer. The timer field is the only running state: Active is true while the
 * timer exists, and a tick on a live host stops it when the button, pointer or target condition no
 * longer holds.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class AutoscrollingBehavior: SectionBehaviorBase
	{
		private bool _active;
		/// <summary>
		/// Supplies a screen position, which MouseLocation converts to host client coordinates.
		/// </summary>
		private readonly Func<Point> _getMouseLocation;
		private Timer _scrollTimer;
		private bool _captured;

		internal const int Interval = 200;
		private const int Divisor = 5;

		public AutoscrollingBehavior(SectionSurface item)
			: base(item)
		{
			_getMouseLocation = () => Cursor.Position;
		}

		internal AutoscrollingBehavior(SectionSurface item, Func<Point> getMouseLocation) : this(item)
		{
			// A null source keeps the Cursor.Position source set by the chained constructor.
			if (getMouseLocation != null)
			{
				_getMouseLocation = getMouseLocation;
			}
		}

		public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left && IsActiveTargetBihavior() && !HostBounds.Contains(MouseLocation))
			{
				if (!Active)
					StartTimer();
			}
			else
				StopTimer();
		}

		public override void OnDragEnter(BehaviorDragEventArgs e)
		{
			_captured = true;
		}

		public override void OnDragDrop(BehaviorDragEventArgs e)
		{
			_captured = false;
		}

		public override void OnDragLeave(BehaviorEventArgs e)
		{
			if (!Active && _captured)
			{
				StartTimer();
			}
		}

		private Rectangle HostBounds
		{
			get { return HostControl.DisplayRectangle; }
		}

		private Point MouseLocation
		{
			get { return HostControl.PointToClient(_getMouseLocation()); }
		}

		private bool IsActiveTargetBihavior()
		{
			return _captured || SurfaceItem.BehaviorsList.PinnedBehavior != null;
		}

		internal bool Active
		{
			get { return _scrollTimer != null; }
		}

		private void StartTimer()
		{
			// Stopping first keeps at most one timer and one Tick subscription alive.
			StopTimer();

			_scrollTimer = new Timer();
			_scrollTimer.Interval = Interval;
			_scrollTimer.Tick += ScrollTimerTick;
			_scrollTimer.Start();
		}

		private void StopTimer()
		{
			if (_scrollTimer != null)
			{
				_scrollTimer.Stop();
				_scrollTimer.Tick -= ScrollTimerTick;
				_scrollTimer.Dispose();
				_scrollTimer = null;
			}
		}

		private void ScrollTimerTick(object timer, EventArgs e)
		{
			if (!HostControl.IsDisposed)
			{
				if (IsActiveTargetBihavior() && !HostBounds.Contains(MouseLocation) && (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left)
				{
					Point newPosition = HostControl.ScrollPosition;

					if (HostBounds.Right < MouseLocation.X)
					{
						// The step is a fifth of the distance past the edge, using integer
						// division: 50 px beyond Right changes X by 10, and under 5 px changes it
						// by nothing.
						newPosition.X -= (MouseLocation.X - HostBounds.Right) / Divisor;
					}
					else if (HostBounds.Left > MouseLocation.X)
					{
						newPosition.X += (HostBounds.Left - MouseLocation.X) / Divisor;
					}

					if (HostBounds.Bottom < MouseLocation.Y)
					{
						newPosition.Y -= (MouseLocation.Y - HostBounds.Bottom) / Divisor;
					}
					else if (HostBounds.Top > MouseLocation.Y)
					{
						newPosition.Y += (HostBounds.Top - MouseLocation.Y) / Divisor;
					}

					HostControl.ScrollPosition = newPosition;

					// After the first scroll the interval drops from 200 to 40 ms, so continued
					// scrolling speeds up; each new timer starts again at 200.
					if (_scrollTimer.Interval == Interval)
					{
						_scrollTimer.Interval = Interval / 5;
					}
				}
				else
				{
					StopTimer();
				}
			}
		}
	}
}
