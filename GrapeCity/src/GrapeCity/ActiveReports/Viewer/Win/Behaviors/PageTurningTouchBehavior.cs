/*
 * Turns pages on a flick instead of scrolling. A gesture counts as a flick only if one velocity
 * component exceeds 2 in magnitude. The flick resets overscroll, then calls either the
 * previous-page or the next-page callback. CanFlick follows IsActive.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal class PageTurningTouchBehavior : PanFlickTouchBehaviorBase
	{
		#region Fields or Constants

		private Action _previousPage;
		private Action _nextPage;
		private const int VelocityThreshold = 2;

		#endregion Fields and Constants

		#region Constructors

		public PageTurningTouchBehavior(Action previousPage, Action nextPage, Func<bool> canFlickCallback, ScrollableView view, IBehaviorsHost host)
			: base(canFlickCallback, view, host)
		{
			_previousPage = previousPage;
			_nextPage = nextPage;
		}

		internal PageTurningTouchBehavior(Action previousPage, Action nextPage, Func<bool> canFlickCallback, ScrollableView view)
			: this(previousPage, nextPage, canFlickCallback, view, new NullBehaviorsHost())
		{ }

		#endregion

		#region Methods overriding

		protected override bool CanFlick
		{
			get { return IsActive; }
		}

		protected override bool ProcessFlick(GestureEventArgs e)
		{
			if (!IsFlick(e.PanVelocity))
			{
				return false;
			}

			View.ResetOverscrollCalc();
			View.CanOverscroll = false;

			// The vertical direction wins when its magnitude is at least the horizontal one. (3,5)
			// gives previous and (2,-5) gives next. (-6,2) falls through to the width sign and
			// gives next; a tie such as (4,4) gives previous.
			if (e.PanVelocity.Height > 0 &&
				e.PanVelocity.Height >= Math.Abs(e.PanVelocity.Width))
			{
				_previousPage();
			}
			else if (e.PanVelocity.Height < 0 &&
				-e.PanVelocity.Height >= Math.Abs(e.PanVelocity.Width))
			{
				_nextPage();
			}
			else if (e.PanVelocity.Width < 0)
			{
				_nextPage();
			}
			else
			{
				_previousPage();
			}
			return true;
		}

		#endregion Methods

		#region Private methods
		private static bool IsFlick(System.Drawing.Size velocity)
		{
			return Math.Abs(velocity.Width) > VelocityThreshold
				|| Math.Abs(velocity.Height) > VelocityThreshold;
		}

		#endregion Private methods
	}
}
