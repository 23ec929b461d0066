/*
 * Shows a standard ToolTip with preset text near the mouse pointer over a target control, once the
 * pointer has rested for two seconds. ShowWithoutFocus arms it. An application-wide filter
 * registered in the constructor restarts the wait on each mouse move and hides the tip on any key
 * press, button press or wheel. Showing the tip goes through HideForm, which disarms the form, so
 * mouse moves stop restarting the timer until ShowWithoutFocus is called again.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using WM = GrapeCity.ActiveReports.Design.WindowMessage;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal sealed class TooltipForm : Form
	{
		internal TooltipForm(Control targetControl)
		{
			_tooltipShowTimer = new Timer();
			_tooltipShowTimer.Interval = ToolTipShowingDelay;
			_tooltipShowTimer.Tick += ToolTipShow;
			_toolTip = new ToolTip();
			_targetControl = targetControl;
			AddMessageFilter();
		}

		private const int ToolTipShowingDelay = 2000;
		private ToolTip _toolTip;
		private string _text;
		private readonly Control _targetControl;
		private IMessageFilter _filter;
		private Timer _tooltipShowTimer;
		internal Point _prevMousePosition;
		private bool _disposed;
		private bool _showWindow;

		#region Form Handling

		/// <summary>
		/// Guarded by _disposed, so repeated calls do nothing; the filter is removed even when
		/// disposing is false.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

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

		/// <summary>
		/// Does nothing unless armed; otherwise it records the mouse position that ToolTipShow
		/// compares against when the timer ticks.
		/// </summary>
		internal void InitTimer()
		{
			if (!_showWindow)
			{
				return;
			}

			_prevMousePosition = MousePosition;
			_tooltipShowTimer.Start();
		}

		private void ToolTipShow(object sender, EventArgs e)
		{
			//Notice: this is a precaution to handling with TooltipForm which isn't updated (disposed) if its owner control is disposed
			if (_disposed)
			{
				return;
			}

			if (_prevMousePosition != MousePosition) //BUT NOTICE @! There is no check for mouse buttons pressed !!!
			{
				return;
			}

			// Stops the timer, hides any earlier tip and disarms the form before the new tip
			// appears.
			HideForm();

			Point point = _targetControl.PointToClient(Cursor.Position);
			Cursor cursor = Cursor.Current;
			int height = cursor == null ? 0 : cursor.Size.Width;
			// Placed in the target's client coordinates, below the pointer by half the cursor's
			// width.
			_toolTip.Show(_text, _targetControl, new Point(point.X, point.Y + height / 2));
		}

		internal void ShowWithoutFocus()
		{
			_showWindow = true;
			InitTimer();
		}

		/// <summary>
		/// Returns early after disposal, because Dispose has released the timer and ToolTip and set
		/// them to null.
		/// </summary>
		internal void HideForm()
		{
			if (_disposed)
			{
				return;
			}

			_showWindow = false;
			_tooltipShowTimer.Stop();
			_toolTip.Hide(_targetControl);
		}

		internal void SetText(string newText)
		{
			_text = newText;
		}

		#endregion

		#region Misc


		private void RemoveMessageFilter()
		{
			if (_filter != null)
			{
				Application.RemoveMessageFilter(_filter);
			}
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

		private sealed class TooltipMessageFilter : IMessageFilter
		{
			internal TooltipMessageFilter(TooltipForm tooltipForm)
			{
				_tooltipForm = tooltipForm;
			}

			public bool PreFilterMessage(ref Message m)
			{
				WM handle = (WM) m.Msg;
				// KEYFIRST equals WM_KEYDOWN and MOUSEFIRST equals WM_MOUSEMOVE; the method always
				// returns false, so every message still passes on.
				if ((handle == WM.KEYFIRST) || (handle == WM.SYSKEYDOWN)
				    || (handle == WM.LBUTTONDOWN) || (handle == WM.RBUTTONDOWN)
				    || (handle == WM.MBUTTONDOWN) || (handle == WM.MOUSEWHEEL))
				{
					_tooltipForm.HideForm();
				}
				else if (handle == WM.MOUSEFIRST)
				{
					_tooltipForm.InitTimer();
				}

				return false;
			}

			private readonly TooltipForm _tooltipForm;
		}
		#endregion
	}
}
