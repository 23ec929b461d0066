/*
 * Lets the user drag a ScrollViewer's content with the left mouse button. A press inside the
 * viewport moves a three-state machine from Off to LeftMouseButtonPressed and captures the mouse.
 * Mouse moves then switch it to On once the pointer passes a small threshold, and from then on
 * each move scrolls the host. Release or loss of capture returns it to Off. The cursor follows the
 * state: the pan cursor when idle and enabled, the active cursor while the button is down, and
 * none when disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.ActiveReports.Viewer.Wpf;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.Framework.Implementation
{
	/// <summary>
	/// Provides dragging of a scroll-viewer content by mouse-combination <kbd>Left Mouse Button + Drag</kbd>.
	/// </summary>
	public class PanModeBehavior : ScrollBehavior
	{
		/// <summary>
		/// Both cursors are built once per type from embedded resource bytes and shared by every
		/// instance.
		/// </summary>
		private static readonly Cursor PanCursor = new Cursor(new System.IO.MemoryStream(WpfResources.Hand1));
		private static readonly Cursor PanActiveCursor = new Cursor(new System.IO.MemoryStream(WpfResources.Hand2));

		private enum PanMode
		{
			Off,
			LeftMouseButtonPressed,
			On
		}

		/// <summary>
		/// Device-independent units that the pointer offset must strictly exceed on either axis
		/// before a press turns into a drag.
		/// </summary>
		private const int THRESHOLD = 4;
		private PanMode _mode = PanMode.Off;
		/// <summary>
		/// Once the mode is On, this holds the content point under the pointer at drag start: the
		/// scroll offset plus the pointer position.
		/// </summary>
		private Point _offsetAtStart;

		/// <inheritdoc />
		protected override void OnIsEnabledChanged(bool isEnabled)
		{
			// Re-enabling during an active gesture leaves it running; any other change cancels it
			// and resets the cursor and mouse capture.
			if (_mode != PanMode.Off && isEnabled) return;
			_mode = PanMode.Off;
			if (HostObject == null) return;
			HostObject.Cursor = isEnabled ? PanCursor : null;
			HostObject.ReleaseMouseCapture();
		}

		/// <summary>
		/// Called after the behavior is attached.
		/// </summary>
		protected override void Attach(ScrollViewer host)
		{
			host.PreviewMouseDown += HostOnPreviewMouseDown;
			host.PreviewMouseUp += HostOnPreviewMouseUp;
			host.MouseMove += HostOnMouseMove;
			host.LostMouseCapture += HostOnLostMouseCapture;
		}

		/// <summary>
		/// Called after the behavior is detached.
		/// </summary>
		protected override void Detach(ScrollViewer host)
		{
			host.Cursor = null;
			host.PreviewMouseDown -= HostOnPreviewMouseDown;
			host.PreviewMouseUp -= HostOnPreviewMouseUp;
			host.MouseMove -= HostOnMouseMove;
			host.LostMouseCapture -= HostOnLostMouseCapture;
			host.ReleaseMouseCapture();
			_mode = PanMode.Off;
		}

		internal void PerformMouseLeftButtonDown()
		{
			if (_mode != PanMode.Off) return;
			_mode = PanMode.LeftMouseButtonPressed;
			this.HostObject.Cursor = PanActiveCursor;
			this.HostObject.CaptureMouse();
		}

		internal void PerformMouseLeftButtonUp()
		{
			if (_mode == PanMode.Off) return;
			_mode = PanMode.Off;
			HostObject.Cursor = IsEnabled ? PanCursor : null;
			HostObject.ReleaseMouseCapture();
		}

		private void HostOnLostMouseCapture(object sender, MouseEventArgs e)
		{
			if (e.Handled) return;
			// Capture taken away elsewhere ends the gesture without calling ReleaseMouseCapture
			// again.
			if (_mode == PanMode.Off) return;
			_mode = PanMode.Off;
			HostObject.Cursor = IsEnabled ? PanCursor : null;
		}

		private void HostOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.Handled) return;
			if ((e.ChangedButton != MouseButton.Left) || !IsEnabled)
				return;
			var p = e.GetPosition(HostObject);
			// Presses to the right of or below the viewport, such as on the scroll bars, are left
			// to the ScrollViewer.
			if (p.X > HostObject.ViewportWidth) return;
			if (p.Y > HostObject.ViewportHeight) return;
			PerformMouseLeftButtonDown();
			e.Handled = true;
		}

		private void HostOnPreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (e.Handled) return;
			// Only a release that follows a captured press ends the gesture; it is marked handled
			// only while enabled.
			if (!HostObject.IsMouseCaptured)
				return;
			PerformMouseLeftButtonUp();
			e.Handled = IsEnabled;
		}

		private static bool OutsideThreshold(Point currentPoint, Point center)
		{
			var diff = new Point(currentPoint.X - center.X, currentPoint.Y - center.Y);
			return (Math.Abs(diff.X) > THRESHOLD) || (Math.Abs(diff.Y) > THRESHOLD);
		}

		private void HostOnMouseMove(object sender, MouseEventArgs e)
		{
			if (e.Handled) return;
			if (!IsEnabled)
				return;
			var p = e.GetPosition(HostObject);
			// While idle, each move sets the cursor back to the pan cursor.
			if (_mode == PanMode.Off)
				HostObject.Cursor = PanCursor;
			if (_mode == PanMode.LeftMouseButtonPressed &&
				OutsideThreshold(p, _offsetAtStart))
			{
				// Example: an offset of 100 with the pointer at X 50 gives a start of 150; moving
				// the pointer to X 30 then scrolls to 120, so the content follows the pointer.
				_offsetAtStart = new Point(
					HostObject.HorizontalOffset + p.X,
					HostObject.VerticalOffset + p.Y
				);
				_mode = PanMode.On;
			}
			if (_mode == PanMode.On)
			{
				HostObject.ScrollToHorizontalOffset(_offsetAtStart.X - p.X);
				HostObject.ScrollToVerticalOffset(_offsetAtStart.Y - p.Y);
				e.Handled = true;
			}
		}
	}
}
