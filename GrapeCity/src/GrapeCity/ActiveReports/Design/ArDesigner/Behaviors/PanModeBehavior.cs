/*
 * Scrolls a ScrollableView by dragging the mouse. When pan mode is on, the drag uses the left
 * button; when it is off, it uses the middle button. While a drag runs, the behavior holds the
 * group capture and releases it on mouse up. In pan mode, every mouse event is marked handled, so
 * other behaviors never act on it. The two hand cursors are loaded from resources on first use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner.SurfaceItems;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Behaviors
{
	internal sealed class PanModeBehavior: BehaviorBase
	{
		private readonly Func<bool> _isPanMode;
		private bool _isActive;
		private Point _startPoint = Point.Empty;
		private readonly ScrollableView _view;
		private readonly BehaviorsGroup _group;
		private Cursor _hand1Cursor;
		private Cursor _hand2Cursor;

		public PanModeBehavior(Func<bool> isPanMode, ScrollableView view, BehaviorsGroup group) : base(group)
		{
			if(view == null)
			{
				throw new ArgumentNullException(nameof(view));
			}
			if(group == null)
			{
				throw new ArgumentNullException(nameof(@group));
			}
			_group = group;
			_isPanMode = isPanMode;
			_view = view;
		}

		public override void OnDoubleClick(Glyph g, BehaviorEventArgs e)
		{
			if(_isPanMode())
			{
				e.Handled = true;
			}
		}

		public override void OnMouseDown(Glyph g, BehaviorMouseEventArgs e)
		{
			if(!e.Handled && !_isActive)
			{
				// Because && binds tighter than ||, this reads as (Left and pan mode) or (Middle
				// and not pan mode).
				if(e.Button == MouseButtons.Left && _isPanMode() || (e.Button == MouseButtons.Middle && !_isPanMode()))
				{
					_startPoint = new Point(e.X, e.Y);
					_view.Cursor = ClickCursor;
					_group.Capture(this, true);
					e.Handled = _isActive = true;
				}
				// In pan mode, any other button is swallowed as well, even though it starts no
				// drag.
				if(_isPanMode())
				{
					e.Handled = true;
				}
			}
		}

		public override void OnMouseMove(Glyph g, BehaviorMouseEventArgs e)
		{
			if(_isPanMode())
			{
				_view.Cursor = _isActive ? ClickCursor : DefaultCursor;
			}
			if(_isActive)
			{
				var scrollPosition = _view.ScrollPosition;
				// The pointer movement since the last event is added to the scroll position; for
				// example, scroll 100, start 50 and pointer 60 give 110.
				var scrollX = scrollPosition.X + e.X - _startPoint.X;
				var scrollY = scrollPosition.Y + e.Y - _startPoint.Y;
				// The start point is reset on each move, so the next delta is counted from this
				// event and not from the mouse down.
				_startPoint = new Point(e.X, e.Y);
				_view.ScrollPosition = new Point((int)scrollX, (int)scrollY);
				e.Handled = true;
			}
			if(_isPanMode())
			{
				e.Handled = true;
			}
		}

		public override void OnMouseUp(Glyph g, BehaviorMouseEventArgs e)
		{
			if(_isActive)
			{
				_view.Cursor = DefaultCursor;
				_isActive = false;
				_group.Release(this);
				e.Handled = true;
			}
			if(_isPanMode())
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Each cursor is created once and then cached in its field.
		/// </summary>
		private Cursor DefaultCursor => _hand1Cursor ?? (_hand1Cursor = new Cursor(new System.IO.MemoryStream(CommonResources.Hand1)));
		private Cursor ClickCursor => _hand2Cursor ?? (_hand2Cursor = new Cursor(new System.IO.MemoryStream(CommonResources.Hand2)));
	}
}
