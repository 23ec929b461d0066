/*
 * Lets the user drag a rectangle over a ScrollableView with the left mouse button or a pan
 * gesture, then copies the screen pixels inside it to the clipboard as an image. A begin step
 * takes capture from the host and records the start point. Each move redraws the outline through
 * the view's SnapshotRectangle. The end step releases capture, clips the selection to the view,
 * copies it and briefly flashes it. The _active flag ties the steps together, so moves and ends
 * that arrive without a prior begin are ignored and left unhandled.
 */
namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	using System;
	using System.Drawing;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Controls;

	/// <summary>
	/// An instance of this class is able to process snapshot mode mouse and gesture events.
	/// </summary>
	internal class SnapshotModeBehavior : BehaviorBase
	{
		/// <summary>
		/// Consulted only when a drag starts (mouse down or gesture); moves and mouse up do not
		/// check it, so a drag already under way finishes even if it turns false.
		/// </summary>
		private readonly Func<bool> _canEnter;
		private readonly ScrollableView _whereToDraw;
		private readonly IBehaviorsHost _host;
		private Point _startPoint;
		private Point _endPoint;
		/// <summary>
		/// True from SnapshotBegin until SnapshotEnd; while false, moves and ends return false and
		/// the event stays unhandled for other behaviors.
		/// </summary>
		private bool _active = false;

		enum DeviceCap
		{
			VERTRES = 10,
			DESKTOPVERTRES = 117
		}

		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, DeviceCap nIndex);

		/// <summary>
		/// Throws ArgumentNullException for each null argument, so every field is non-null
		/// afterwards.
		/// </summary>
		public SnapshotModeBehavior(Func<bool> canEnter, ScrollableView owner, IBehaviorsHost host)
		{
			if (canEnter == null)
				throw new ArgumentNullException(nameof(canEnter));
			if (owner == null)
				throw new ArgumentNullException(nameof(owner));
			if (host == null)
				throw new ArgumentNullException(nameof(host));
			_canEnter = canEnter;
			_whereToDraw = owner;
			_host = host;
		}

		private bool CanEnter => _canEnter.Invoke();

		public override void OnMouseDown(BehaviorMouseEventArgs e)
		{
			if (e.Handled)
				return;
			if (e.Button != MouseButtons.Left)
				return;
			if (!CanEnter)
				return;

			if (SnapshotBegin(e.Location))
				e.Handled = true;
		}

		public override void OnMouseUp(BehaviorMouseEventArgs e)
		{
			if (SnapshotEnd(e.Location))
				e.Handled = true;
		}

		public override void OnMouseMove(BehaviorMouseEventArgs e)
		{
			if (SnapshotMoving(e.Location))
				e.Handled = true;
		}

		/// <summary>
		/// CanEnter is tested before Handled, and only Pan gestures are processed; every other
		/// gesture type passes through untouched.
		/// </summary>
		public override void OnGesture(GestureEventArgs e)
		{
			if (!CanEnter)
				return;
			if (e.Handled)
				return;
			if (e.GestureType == GestureType.Pan)
			{
				if (ProcessPanGesture(e))
					e.Handled = true;
			}
		}

		/// <summary>
		/// The pan's begin and end flags map to starting and finishing the selection; any other pan
		/// update is treated as a move.
		/// </summary>
		private bool ProcessPanGesture(GestureEventArgs e)
		{
			if (e.IsBegin)
				return SnapshotBegin(e.Location);
			if (e.IsEnd)
				return SnapshotEnd(e.Location);
			return SnapshotMoving(e.Location);
		}

		private bool SnapshotBegin(Point startPoint)
		{
			// Declines to start, leaving the event unhandled, when the host reports a capture for
			// null.
			if (_host.IsCaptured(null))
				return false;
			_host.Capture(this, true);
			_active = true;
			// Start and end are the same point, so the first move computes an empty old rectangle
			// around the start point.
			_startPoint = _endPoint = startPoint;
			_whereToDraw.Cursor = Cursors.Cross;
			return true;
		}

		private bool SnapshotMoving(Point location)
		{
			if (!_active)
				return false;

			// The old outline is inflated by 5 and the new one by 2, so repainting their union
			// also clears the edge pixels of the previous outline. Example: start (10,10),
			// previous end (30,20) gives (10,10,20,10), inflated to (5,5,30,20).
			var oldSelectionRectangle = CreateSelectionRectangle(_startPoint, _endPoint);
			oldSelectionRectangle.Inflate(5, 5);
			var newSelectionRectangle = CreateSelectionRectangle(_startPoint, location);
			newSelectionRectangle.Inflate(2, 2);

			var toInvalidate = Rectangle.Union(oldSelectionRectangle, newSelectionRectangle);
			// The view is given the rectangle already inflated by 2, not the exact drag area.
			_whereToDraw.SnapshotRectangle = newSelectionRectangle;
			_whereToDraw.Invalidate(toInvalidate, true);

			// _endPoint changes only after the old rectangle has been built from its previous
			// value.
			_endPoint = location;
			return true;
		}

		private bool SnapshotEnd(Point location)
		{
			if (!_active)
				return false;
			_host.Release(this);
			_endPoint = location;
			_active = false;
			var selectionRect = CreateSelectionRectangle(_startPoint, _endPoint);
			// The selection is clipped to the view's display area; a zero result (a click with no
			// drag, or a drag entirely outside) skips the copy and the flash.
			selectionRect.Intersect(_whereToDraw.DisplayRectangle);

			if (selectionRect.Width * selectionRect.Height != 0)
			{
				CopySelectionToClipboard(_whereToDraw, selectionRect);
				var screenRect = _whereToDraw.RectangleToScreen(selectionRect);
				screenRect = ScaleToScreen(screenRect);

				ControlPaint.FillReversibleRectangle(screenRect, Color.Transparent);

				// Block the main thread for a while to make the flashing visible.
				System.Threading.Thread.Sleep(100);
				// Filling the same reversible rectangle a second time restores the original
				// pixels, so the pair produces one flash.
				ControlPaint.FillReversibleRectangle(screenRect, Color.Transparent);
			}

			// Runs even when nothing was copied, erasing the outline by repainting the clipped
			// area plus 5 pixels.
			_whereToDraw.SnapshotRectangle = null;
			selectionRect.Inflate(5, 5);
			_whereToDraw.Invalidate(selectionRect, true);
			return true;
		}

		/// <summary>
		/// Normalizes two corners given in any order. Example: p1 (30,20) and p2 (10,40) give X=10,
		/// Y=20, Width=20, Height=20.
		/// </summary>
		private static Rectangle CreateSelectionRectangle(Point p1, Point p2)
		{
			Point topLeft = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
			Point bottomRight = new Point(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
			var rectangle = new Rectangle(topLeft, new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
			return rectangle;
		}

		/// <summary>
		/// Reads pixels from the screen rather than from the control, so anything drawn over that
		/// area at that moment is captured too.
		/// </summary>
		private static void CopySelectionToClipboard(Control owner, Rectangle area)
		{
			var screenRect = owner.RectangleToScreen(area);
			screenRect = ScaleToScreen(screenRect);
			using (var bmp = new Bitmap(screenRect.Width, screenRect.Height))
			using (var g = Graphics.FromImage(bmp))
			{
				g.CopyFromScreen(screenRect.Location, Point.Empty, screenRect.Size);
				Clipboard.SetImage(bmp);
			}
		}

		/// <summary>
		/// Multiplies position and size by the factor, truncating each value. Example: factor 1.5
		/// turns (100,40,20,10) into (150,60,30,15).
		/// </summary>
		private static Rectangle ScaleToScreen(Rectangle area)
		{
			var scale = GetScalingFactor();
			area.X = (int)(area.X * scale);
			area.Y = (int)(area.Y * scale);
			area.Width = (int)(area.Width * scale);
			area.Height = (int)(area.Height * scale);
			return area;
		}
		/// <summary>
		/// Ratio of DESKTOPVERTRES to VERTRES for the whole-screen device context. For example,
		/// 1620 over 1080 gives 1.5, which converts control screen coordinates to physical pixels.
		/// </summary>
		static float GetScalingFactor()
		{
			using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
			{
				IntPtr desktop = g.GetHdc();
				int physicalScreenHeight = GetDeviceCaps(desktop, DeviceCap.VERTRES);
				return (float)GetDeviceCaps(desktop, DeviceCap.DESKTOPVERTRES) / (float)physicalScreenHeight;
			}
		}
	}
}
