/*
 * Shows a tooltip only after the mouse has rested over the target control for one timer interval.
 * InitTimer records the cursor position and starts the timer. ToolTipShow runs on each tick and
 * shows the tip only if the cursor has not moved. A nested application-wide message filter hides
 * the tip on key presses, clicks and wheel turns, and restarts the wait on mouse moves.
 * ShowWithoutFocus turns showing on, and HideForm turns it off, so later mouse moves no longer
 * restart the timer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed partial class TooltipForm : Form
	{
		protected override void Dispose(bool disposing)
		{
			// The _disposed guard lets Dispose run more than once. The message filter is removed
			// on both the disposing and finalizer paths.
			if (_disposed)
				return;
			_disposed = true;
			RemoveMessageFilter();
			if (disposing)
			{
				if (_tooltipShowTimer != null)
				{
					_tooltipShowTimer.Enabled = false;
					_tooltipShowTimer.Tick -= ToolTipShow;
					_tooltipShowTimer.Dispose();
					_tooltipShowTimer = null;
				}
				if (_toolTip != null)
				{
					_toolTip.Dispose();
					_toolTip = null;
				}
			}
			base.Dispose(disposing);
		}

		internal void InitTimer()
		{
			if (!_showWindow)
				return;
			_prevMousePosition = Control.MousePosition;
			_tooltipShowTimer.Start();
		}

		private void ToolTipShow(object sender, EventArgs e)
		{
			if (_disposed)
				return;
			// Any cursor movement since InitTimer cancels this tick's display.
			if (_prevMousePosition != MousePosition)
				return;
			// HideForm clears _showWindow, so the next tip needs ShowWithoutFocus again.
			HideForm();
			Point pos = _targetControl.PointToClient(Cursor.Position);
			// The tip is placed half a cursor width below the pointer, so a 32-pixel cursor puts
			// it 16 pixels down.
			var curSize = Cursor.Current == null ? 0 : Cursor.Current.Size.Width;
			_toolTip.Show(_text, _targetControl, new Point(pos.X, pos.Y + curSize / 2));
		}

		internal void ShowWithoutFocus()
		{
			_showWindow = true;
			InitTimer();
		}


		internal void HideForm()
		{
			if (_disposed)
				return;

			_showWindow = false;

			_tooltipShowTimer.Stop();
			_toolTip.Hide(_targetControl);
		}

		internal void SetText(string text)
		{
			_text = text;
		}

		#region Message filter for hiding tooltip when controls handles some user actions

		private void RemoveMessageFilter()
		{
			if (_filter != null)
				Application.RemoveMessageFilter(_filter);
		}

		private void AddMessageFilter()
		{
			RemoveMessageFilter();

			CreateMessageFilter();
			Application.AddMessageFilter(_filter);
		}

		private void CreateMessageFilter()
		{
			_filter = new TooltipMessageFilter(this);
		}

		private sealed partial class TooltipMessageFilter : IMessageFilter
		{
			internal TooltipMessageFilter(TooltipForm cell)
			{
				_tooltipForm = cell;
			}

			public bool PreFilterMessage(ref Message m)
			{
				switch ((WindowMessage)m.Msg)
				{
					case WindowMessage.KEYFIRST:
					case WindowMessage.SYSKEYDOWN:
					case WindowMessage.LBUTTONDOWN:
					case WindowMessage.RBUTTONDOWN:
					case WindowMessage.MBUTTONDOWN:
					case WindowMessage.MOUSEWHEEL:
						_tooltipForm.HideForm();
						// Returning false lets every message continue to its control; the filter
						// only watches.
						return false;
					case WindowMessage.MOUSEFIRST:
						_tooltipForm.InitTimer();
						return false;
					default:
						return false;
				}
			}
		}
		#endregion
	}
}
