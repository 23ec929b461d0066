/*
 * Keeps scrolling after a flick, with speed decaying over time. ProcessFlick stores the gesture's
 * end point and its scaled velocity, then starts a timer. Each tick moves the scroll position on
 * every axis whose scrollbar is visible, measured from the base class's StartPoint and
 * StartScrollPosition. After moving, each velocity component shrinks by one toward zero. Each axis
 * bounces once, when it overscrolls or its velocity reaches zero. The timer stops when both axes
 * have bounced or both velocities are zero. A new gesture during inertia stops the timer and sets
 * DisableActionOnInertiaStopping, which DocumentBehavior checks so the stopping tap doesn't fire
 * an action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal class InertiaTouchBehavior : PanFlickTouchBehaviorBase
	{
		#region Fields and Constants

		private Timer _inertiaTimer;
		private const int VelocityDecreaseStep = 1;
		/// <summary>
		/// Scales velocity to pixels per tick. A pan velocity of 4 becomes 120, then 119, 118 and
		/// so on, covering 120+119+…+1 = 7260 pixels if no bounce stops it sooner.
		/// </summary>
		private const int VelocityScaleFactor = 30;
		private int _velocityWidthDecreaseValue = 0;
		private int _velocityHeightDecreaseValue = 0;
		private Size _velocityScaled = Size.Empty;
		private bool _isVerticalBounced;
		private bool _isHorizontalBounced;
		private Point _endPoint = Point.Empty;
		#endregion

		#region Constructors

		public InertiaTouchBehavior(Func<bool> canFlickCallback, ScrollableView view, IBehaviorsHost host)
			: base(canFlickCallback, view, host)
		{
		}

		internal InertiaTouchBehavior(Func<bool> canFlickCallback, ScrollableView view)
			: this(canFlickCallback, view, new NullBehaviorsHost())
		{ }

		#endregion

		#region Internal Properties

		internal bool InertiaTimerEnabled
		{
			get
			{
				return InertiaTimer.Enabled;
			}
		}

		/// <summary>
		/// Creates InertiaTimer timer object on first time call
		/// </summary>
		/// <returns>Initialized System.Windows.Forms.Timer for inertia processing</returns>
		private Timer InertiaTimer
		{
			get
			{
				if (_inertiaTimer == null)
				{
					_inertiaTimer = new Timer();
					// A 1 ms interval asks for ticks as often as the timer can deliver them.
					_inertiaTimer.Interval = 1;
					_inertiaTimer.Tick += InertiaTimer_Tick;
				}

				return _inertiaTimer;
			}
		}
		#endregion

		#region Methods overriding
		public override void OnGestureNotify(EventArgs e)
		{
			base.OnGestureNotify(e);
			// The flag is cleared on every gesture and set only when this gesture interrupts
			// running inertia.
			View.DisableActionOnInertiaStopping = false; //There are Drill-Through and navigation (Hyperlinks, Jump to Page and others) actions which should not be processed on inertia stop
			if (InertiaTimer.Enabled)
			{
				View.DisableActionOnInertiaStopping = true;
				StopInertiaTimer();
			}
		}

		protected override bool ProcessFlick(GestureEventArgs e)
		{
			if (e.PanVelocity.Width != 0 || e.PanVelocity.Height != 0)
			{
				_endPoint = new Point(e.Location.X, e.Location.Y);
				_velocityScaled = new Size(e.PanVelocity.Width * VelocityScaleFactor, e.PanVelocity.Height * VelocityScaleFactor);
				// Each decrease step has the opposite sign of its velocity component, so the
				// component's magnitude shrinks.
				_velocityWidthDecreaseValue = _velocityScaled.Width < 0 ? VelocityDecreaseStep : -VelocityDecreaseStep;
				_velocityHeightDecreaseValue = _velocityScaled.Height < 0 ? VelocityDecreaseStep : -VelocityDecreaseStep;
				InertiaTimer.Start();
				return true;
			}

			return false;
		}

		#endregion

		#region Private methods
		/// <summary>
		/// Also clears overscroll and both bounce flags, so the next flick starts fresh.
		/// </summary>
		internal void StopInertiaTimer()
		{
			InertiaTimer.Stop();
			View.CanOverscroll = false;
			_isVerticalBounced = false;
			_isHorizontalBounced = false;
		}
		private void InertiaTimer_Tick(object sender, EventArgs e)
		{
			// The bounce runs once per axis, when it overscrolls or has no velocity left.
			if (!_isVerticalBounced)
			{
				if (View.IsVOverscrolled || _velocityScaled.Height == 0)
				{
					View.VerticalBouncing();
					_isVerticalBounced = true;
				}
			}
			if (!_isHorizontalBounced)
			{
				if (View.IsHOverscrolled || _velocityScaled.Width == 0)
				{
					View.HorizontalBouncing();
					_isHorizontalBounced = true;
				}
			}

			if (_velocityScaled.Height == 0 && _velocityScaled.Width == 0 || (_isVerticalBounced && _isHorizontalBounced))
			{
				StopInertiaTimer();
				return;
			}
			// Calc new scroll position
			var xScrollPos = View.ScrollPosition.X;
			var yScrollPos = View.ScrollPosition.Y;
			if (!_isHorizontalBounced && View.IsHorizontalScrollVisible)
			{
				// _endPoint accumulates velocity, and the position stays relative to the gesture's
				// start rather than the current scroll.
				_endPoint.X += _velocityScaled.Width;
				xScrollPos = StartScrollPosition.X + (_endPoint.X - StartPoint.X);
			}

			if (!_isVerticalBounced && View.IsVerticalScrollVisible)
			{
				_endPoint.Y += _velocityScaled.Height;
				yScrollPos = StartScrollPosition.Y + (_endPoint.Y - StartPoint.Y);
			}

			// Velocities are integers and the step is 1, so each component reaches exactly zero
			// without overshooting.
			View.ScrollPosition = new Point(xScrollPos, yScrollPos);
			// Decrease velocity to reduce the scrolling speed
			if (Math.Abs(_velocityScaled.Width) < VelocityDecreaseStep)
				_velocityScaled.Width = 0;
			else
				_velocityScaled.Width += _velocityWidthDecreaseValue;

			if (Math.Abs(_velocityScaled.Height) < VelocityDecreaseStep)
				_velocityScaled.Height = 0;
			else
				_velocityScaled.Height += _velocityHeightDecreaseValue;
		}
		#endregion Private methods
	}
}
