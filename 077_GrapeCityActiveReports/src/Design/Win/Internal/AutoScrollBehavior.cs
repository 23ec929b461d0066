/*
 * Scrolls the designer host while a left-button drag or resize holds the pointer outside the
 * visible area. Mouse down and drag enter record the glyph and walk its designer ancestors,
 * switching off auto scrolling on every section designer in that chain. Mouse move, drag over and
 * drag leave start a timer only when the drag is captured, the left button is held and the pointer
 * lies outside the host's visible bounds. Each tick scrolls the host by a fraction of the
 * pointer's overshoot and reports the step to a callback. Mouse up, drop and stopping the timer
 * switch section auto scrolling back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Scrolls the host surface while a drag stays outside the visible bounds, turning auto
	/// scrolling of enclosing section designers off during the drag and back on when it ends.
	/// </summary>
	internal sealed class AutoScrollBehavior : Behavior
	{
		internal const int Interval = 200;

		private const int Divisor = 5;

		private readonly ReportDefinitionDesigner _hostSurface;

		private readonly Action<Size> _onDelta;

		private bool _active;

		private Timer _scrollTimer;

		private bool _captured;

		private Glyph _glyph;

		private Control _parentDesigner;

		/// <summary>
		/// The callback gets each scroll step before it is added to the host's scroll position; it
		/// may be null.
		/// </summary>
		public AutoScrollBehavior(ReportDefinitionDesigner hostSurface, Action<Size> onDelta)
		{
			this._hostSurface = hostSurface;
			this._onDelta = onDelta;
		}

		/// <summary>
		/// Besides storing the outermost ancestor designer, this call turns off auto scrolling
		/// along the chain. A null result makes later mouse moves stop the timer instead of
		/// scrolling.
		/// </summary>
		public override bool OnMouseDown(Glyph glyph, MouseButtons button, Point mouseLocation)
		{
			this._glyph = glyph;
			this._parentDesigner = this.GetParentDesigner(glyph);
			return false;
		}

		/// <summary>
		/// Ends the gesture: capture and ancestor are cleared so later moves cannot restart the
		/// timer, and section auto scrolling is restored.
		/// </summary>
		public override bool OnMouseUp(Glyph glyph, MouseButtons button)
		{
			this._captured = false;
			this._parentDesigner = null;
			this.StopTimer();
			if (this._glyph != null)
			{
				this.EnableParentsAutoScrolling(this._glyph);
			}
			return false;
		}

		public override bool OnMouseMove(Glyph glyph, MouseButtons button, Point mouseLocation)
		{
			if (this._hostSurface.IsDisposed || this._parentDesigner == null)
			{
				this.StopTimer();
				return false;
			}
			return this.StartDragDrop();
		}

		public override void OnDragEnter(Glyph glyph, DragEventArgs eventArgs)
		{
			this._glyph = glyph;
			// Unlike mouse down, a drag falls back to the host surface, so it can still scroll
			// when the glyph has no designer chain.
			this._parentDesigner = ((Control)this.GetParentDesigner(glyph) ?? this._hostSurface);
		}

		public override void OnDragDrop(Glyph glyph, DragEventArgs eventArgs)
		{
			this._captured = false;
			this.StopTimer();
			if (this._glyph != null)
			{
				this.EnableParentsAutoScrolling(this._glyph);
			}
		}

		public override void OnDragOver(Glyph glyph, DragEventArgs eventArgs)
		{
			if (this._hostSurface.IsDisposed || this._parentDesigner == null)
			{
				this.StopTimer();
				return;
			}
			// IsAllowed requires the captured flag; drags set it here, while plain mouse moves
			// depend on OnMouseSizeCapture having set it.
			this._captured = true;
			this.StartDragDrop();
		}

		public override void OnDragLeave(Glyph glyph, EventArgs eventArgs)
		{
			if (this._hostSurface.IsDisposed || this._parentDesigner == null)
			{
				this.StopTimer();
				return;
			}
			this._captured = true;
			this.StartDragDrop();
		}

		internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs eventArgs)
		{
			this._captured = true;
		}

		public override void OnLoseCapture(Glyph glyph, EventArgs eventArgs)
		{
			this._captured = false;
		}

		private ReportComponentDesigner GetParentDesigner(Glyph glyph)
		{
			return this.ProcessParents(glyph, false);
		}

		/// <summary>
		/// Starts from the designer of the report item's parent, else the glyph designer's parent,
		/// else the glyph's own designer. It toggles auto scrolling on that designer and each
		/// ancestor, then returns the root of the chain.
		/// </summary>
		private ReportComponentDesigner ProcessParents(Glyph glyph, bool enable)
		{
			ReportItem reportItem = glyph.Component as ReportItem;
			ReportComponentDesigner reportComponentDesigner = (reportItem == null) ? null : (this._hostSurface.DesignerHost.GetDesigner(reportItem.Parent) as ReportComponentDesigner);
			reportComponentDesigner = (reportComponentDesigner ?? (glyph.ComponentDesigner.Parent as ReportComponentDesigner ?? (glyph.ComponentDesigner as ReportComponentDesigner)));
			if (reportComponentDesigner == null)
			{
				return null;
			}
			// The glyph's own designer is never toggled, only its ancestors.
			if (reportComponentDesigner != glyph.ComponentDesigner)
			{
				AutoScrollBehavior.EnableAutoScrolling(reportComponentDesigner, enable);
			}
			while (reportComponentDesigner.Parent != null)
			{
				reportComponentDesigner = reportComponentDesigner.Parent;
				AutoScrollBehavior.EnableAutoScrolling(reportComponentDesigner, enable);
			}
			return reportComponentDesigner;
		}

		private static void EnableAutoScrolling(ReportComponentDesigner rpd, bool enable)
		{
			SectionDesigner sectionDesigner = rpd as SectionDesigner;
			if (sectionDesigner != null)
			{
				sectionDesigner.IsAutoScrollingEnabled = enable;
			}
		}

		private void EnableParentsAutoScrolling(Glyph glyph)
		{
			this.ProcessParents(glyph, true);
		}

		/// <summary>
		/// Returns true while scrolling is allowed; an already running timer is left alone so its
		/// shortened interval is kept.
		/// </summary>
		private bool StartDragDrop()
		{
			if (!this.IsAllowed)
			{
				this.StopTimer();
				return false;
			}
			if (!this.IsActive)
			{
				this.StartTimer();
			}
			return true;
		}

		private Rectangle GetHostBounds()
		{
			// Both rectangles are converted to screen coordinates so they can be compared with
			// Cursor.Position.
			Rectangle rectangle = this._hostSurface.RectangleToScreen(this._hostSurface.DisplayRectangleWithoutScrollBars);
			Rectangle rectangle2 = this._parentDesigner.RectangleToScreen(this._parentDesigner.DisplayRectangle);
			return Rectangle.Intersect(rectangle, rectangle2);
		}

		private static Point MouseLocation
		{
			get
			{
				return Cursor.Position;
			}
		}

		private bool IsActive
		{
			get
			{
				return this._scrollTimer != null;
			}
		}

		private bool IsAllowed
		{
			get
			{
				Rectangle hostBounds = this.GetHostBounds();
				Point mouseLocation = AutoScrollBehavior.MouseLocation;
				return this._captured && (Control.MouseButtons & MouseButtons.Left) == MouseButtons.Left && !hostBounds.Contains(mouseLocation);
			}
		}

		private void StartTimer()
		{
			this.StopTimer();
			this._scrollTimer = new Timer();
			// The first tick waits 200 ms, so a brief pass outside the bounds does not scroll.
			this._scrollTimer.Interval = 200;
			this._scrollTimer.Tick += this.ScrollTimerTick;
			this._scrollTimer.Start();
		}

		private void StopTimer()
		{
			if (this._scrollTimer == null)
			{
				return;
			}
			this._scrollTimer.Stop();
			this._scrollTimer.Tick -= this.ScrollTimerTick;
			this._scrollTimer.Dispose();
			this._scrollTimer = null;
			// Every stop, including the one inside StartTimer, restores auto scrolling on the
			// recorded glyph's ancestors.
			if (this._glyph != null)
			{
				this.EnableParentsAutoScrolling(this._glyph);
			}
		}

		private void ScrollTimerTick(object sender, EventArgs e)
		{
			if (this._hostSurface.IsDisposed || this._parentDesigner == null)
			{
				this.StopTimer();
				return;
			}
			Rectangle hostBounds = this.GetHostBounds();
			if (this.IsAllowed)
			{
				// The step is one fifth of the overshoot, signed: with Right 800 and pointer X
				// 860, Width is 12; with Left 100 and X 90, Width is -2.
				Size empty = Size.Empty;
				if (hostBounds.Right < AutoScrollBehavior.MouseLocation.X)
				{
					empty.Width = (AutoScrollBehavior.MouseLocation.X - hostBounds.Right) / 5;
				}
				else if (hostBounds.Left > AutoScrollBehavior.MouseLocation.X)
				{
					empty.Width = (AutoScrollBehavior.MouseLocation.X - hostBounds.Left) / 5;
				}
				if (hostBounds.Bottom < AutoScrollBehavior.MouseLocation.Y)
				{
					empty.Height = (AutoScrollBehavior.MouseLocation.Y - hostBounds.Bottom) / 5;
				}
				else if (hostBounds.Top > AutoScrollBehavior.MouseLocation.Y)
				{
					empty.Height = (AutoScrollBehavior.MouseLocation.Y - hostBounds.Top) / 5;
				}
				// Integer division gives zero for an overshoot under 5 pixels; the tick then does
				// nothing but keeps the timer running.
				if (empty == Size.Empty)
				{
					return;
				}
				if (this._onDelta != null)
				{
					this._onDelta(empty);
				}
				this._hostSurface.ScrollPosition += empty;
				// After the first real scroll the interval drops to 40 ms for faster continued
				// scrolling.
				if (this._scrollTimer.Interval == 200)
				{
					this._scrollTimer.Interval = 40;
					return;
				}
			}
			else
			{
				this.StopTimer();
			}
		}
	}
}
