/*
 * Scrolls the report designer surface while a mouse drag or drag-and-drop holds the cursor outside
 * its visible area. Mouse-down and drag-enter record the glyph and find the root parent designer,
 * turning off auto scrolling on each section designer along that chain. Mouse-move, drag-over and
 * drag-leave start a timer only when the drag is captured, the left button is down and the cursor
 * is outside the visible bounds. Each tick scrolls toward the cursor and reports the step to the
 * delta callback. Stopping the timer or ending the drag turns section auto scrolling back on.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using System.ComponentModel.Design;
using Behavior = GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class AutoScrollBehavior : Behavior.Behavior
	{
		Timer _scrollTimer;
		bool _captured;
		readonly ReportDefinitionDesigner _hostSurface;
		/// <summary>
		/// Kept after the drag so that stopping the timer or ending the drag can turn the sections'
		/// auto scrolling back on.
		/// </summary>
		Behavior.Glyph _glyph;
		Control _parentDesigner;
		readonly Action<Size> _onDelta;

		/// <summary>
		/// First tick delay in milliseconds; after the first scroll the running timer speeds up to
		/// 40 ms.
		/// </summary>
		internal const int Interval = 200;
		/// <summary>
		/// Each tick scrolls by the cursor's distance outside the bounds divided by this value.
		/// </summary>
		const int Divisor = 5;

		public AutoScrollBehavior(ReportDefinitionDesigner surface, Action<Size> onDelta)
		{
			_hostSurface = surface;
			_onDelta = onDelta;
		}

		public override bool OnMouseDown(Behavior.Glyph glyph, MouseButtons button, Point mouseLoc)
		{
			_glyph = glyph;
			_parentDesigner = GetParentDesigner(glyph);
			return false;
		}

		public override bool OnMouseUp(Behavior.Glyph glyph, MouseButtons button)
		{
			_captured = false;
			_parentDesigner = null;
			StopTimer();
			if (_glyph != null)
			{
				EnableParentsAutoScrolling(_glyph);
			}
			return false;
		}

		public override bool OnMouseMove(Behavior.Glyph glyph, MouseButtons button, Point mouseLocation)
		{
			if (_hostSurface.IsDisposed || _parentDesigner == null)
			{
				StopTimer();
				return false;
			}
			return StartDragDrop();
		}

		public override void OnDragEnter(Behavior.Glyph glyph, DragEventArgs eventArgs)
		{
			_glyph = glyph;
			// Falls back to the host surface so a drag always has a control to measure the visible
			// bounds against.
			_parentDesigner = (Control)GetParentDesigner(glyph) ?? _hostSurface;
		}

		public override void OnDragDrop(Behavior.Glyph glyph, DragEventArgs eventArgs)
		{
			_captured = false;
			StopTimer();
			if (_glyph != null)
			{
				EnableParentsAutoScrolling(_glyph);
			}
		}

		public override void OnDragOver(Behavior.Glyph glyph, DragEventArgs e)
		{
			if (_hostSurface.IsDisposed || _parentDesigner == null)
			{
				StopTimer();
				return;
			}
			_captured = true;
			StartDragDrop();
		}

		public override void OnDragLeave(Behavior.Glyph glyph, EventArgs eventArgs)
		{
			if (_hostSurface.IsDisposed || _parentDesigner == null)
			{
				StopTimer();
				return;
			}
			_captured = true;
			StartDragDrop();
		}

		internal override void OnMouseSizeCapture(Behavior.Glyph glyph, SizeMoveEventArgs eventArgs)
		{
			_captured = true;
		}

		public override void OnLoseCapture(Behavior.Glyph glyph, EventArgs eventArgs)
		{
			_captured = false;
		}

		private ReportComponentDesigner GetParentDesigner(Behavior.Glyph glyph)
		{
			return ProcessParents(glyph, false);
		}

		/// <summary>
		/// Finds the glyph's parent designer by a fallback chain, toggles auto scrolling on it and
		/// every ancestor, and returns the root of that chain, or null if no designer is found.
		/// </summary>
		private ReportComponentDesigner ProcessParents(Behavior.Glyph glyph, bool enableParents)
		{
			ReportItem component = glyph.Component as ReportItem;
			IDesignerHost host = _hostSurface.DesignerHost;
			ReportComponentDesigner parentDesigner = null;
			if (component != null)
				parentDesigner = host.GetDesigner(component.Parent) as ReportComponentDesigner;

			parentDesigner = parentDesigner ?? glyph.ComponentDesigner.Parent as ReportComponentDesigner ?? glyph.ComponentDesigner as ReportComponentDesigner;
			if (parentDesigner == null)
			{
				return null;
			}
			// Skips the glyph's own designer when the chain fell back to it, so only its ancestors
			// are toggled.
			if (parentDesigner != glyph.ComponentDesigner)
			{
				EnableAutoScrolling(parentDesigner, enableParents);
			}
			while (parentDesigner.Parent != null)
			{
				parentDesigner = parentDesigner.Parent;
				EnableAutoScrolling(parentDesigner, enableParents);
			}
			return parentDesigner;
		}

		private static void EnableAutoScrolling(ReportComponentDesigner designer, bool enable)
		{
			SectionDesigner section = designer as SectionDesigner;
			if (section != null)
				section.IsAutoScrollingEnabled = enable;
		}

		private void EnableParentsAutoScrolling(Behavior.Glyph glyph)
		{
			this.ProcessParents(glyph, true);
		}

		private bool StartDragDrop()
		{
			if (IsAllowed)
			{
				if (!IsActive)
				{
					StartTimer();
				}
				return true;
			}
			StopTimer();
			return false;
		}

		private Rectangle GetHostBounds()
		{
			// Screen-space intersection of the surface area without scroll bars and the parent's
			// display area; scrolling starts only when the cursor is outside it.
			Rectangle rect1 = _hostSurface.RectangleToScreen(_hostSurface.DisplayRectangleWithoutScrollBars); 
			Rectangle rect2 = _parentDesigner.RectangleToScreen(_parentDesigner.DisplayRectangle);
			return Rectangle.Intersect(rect1, rect2);
		}

		private static Point MouseLocation { get { return Cursor.Position; } }

		private bool IsActive { get { return _scrollTimer != null; } }

		private bool IsAllowed
		{
			get
			{
				Rectangle rect = GetHostBounds();
				// Needs a captured drag, the left button held, and the cursor outside the visible
				// bounds.
				return _captured && ((Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left) && !rect.Contains(MouseLocation);
			}
		}

		private void StartTimer()
		{
			StopTimer();
			_scrollTimer = new Timer();
			_scrollTimer.Interval = Interval;
			_scrollTimer.Tick += this.ScrollTimerTick;
			_scrollTimer.Start();
		}

		private void StopTimer()
		{
			if (_scrollTimer != null)
			{
				_scrollTimer.Stop();
				_scrollTimer.Tick -= this.ScrollTimerTick;
				_scrollTimer.Dispose();
				_scrollTimer = null;
				if (_glyph != null)
				{
					// Whenever a running timer stops, the sections' auto scrolling is turned back
					// on.
					EnableParentsAutoScrolling(_glyph);
				}
			}
		}

		private void ScrollTimerTick(object sender, EventArgs e)
		{
			if (_hostSurface.IsDisposed || _parentDesigner == null)
			{
				StopTimer();
				return;
			}
			Rectangle clientRect = GetHostBounds();
			if (IsAllowed)
			{
				Size scrollBy = Size.Empty;
				// Example: if Right is 500 and the cursor X is 560, Width is (560 - 500) / 5 = 12.
				// If Left is 100 and X is 40, Width is -12. Integer division gives 0 when the
				// cursor is less than 5 px outside.
				if (clientRect.Right < MouseLocation.X)
				{
					scrollBy.Width = (MouseLocation.X - clientRect.Right) / Divisor;
				}
				else if (clientRect.Left > MouseLocation.X)
				{
					scrollBy.Width = (MouseLocation.X - clientRect.Left) / Divisor;
				}
				if (clientRect.Bottom < MouseLocation.Y)
				{
					scrollBy.Height = (MouseLocation.Y - clientRect.Bottom) / Divisor;
				}
				else if (clientRect.Top > MouseLocation.Y)
				{
					scrollBy.Height = (MouseLocation.Y - clientRect.Top) / Divisor;
				}
				// If there is no step, no scroll happens but the timer keeps running.
				if (scrollBy == Size.Empty)
					return;
				if (_onDelta != null)
				{
					_onDelta(scrollBy);
				}
				_hostSurface.ScrollPosition += scrollBy;
				// Only the first scroll after StartTimer waits the full 200 ms; later ticks run
				// every 40 ms.
				if (_scrollTimer.Interval == Interval)
				{
					_scrollTimer.Interval = 40;
				}
			}
			else
			{
				StopTimer();
			}
		}
	}
}
