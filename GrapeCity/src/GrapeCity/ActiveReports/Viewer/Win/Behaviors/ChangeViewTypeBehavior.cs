using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Behaviors
{
	internal sealed class ChangeViewTypeBehavior : BehaviorBase
	{
		private readonly Action _viewTypeChange;
		/// <summary>
		/// When true, double clicks are detected from successive mouse downs instead of the
		/// double-click event.
		/// </summary>
		private readonly bool _emulate;
		private DateTime _lastClick;

		/// <summary>
		/// View type change via doubleclick (WinForms control)
		/// </summary>
		public ChangeViewTypeBehavior(Action updateNeeded) : this(updateNeeded, false)
		{
		}

		/// <summary>
		/// View type change using mouse down (WPF control)
		/// </summary>
		/// <param name="updateNeeded"></param>
		/// <param name="emulate">Emulate double click with mouse down</param>
		public ChangeViewTypeBehavior(Action updateNeeded, bool emulate)
		{
			_viewTypeChange = updateNeeded;
			_emulate = emulate;
			if (_emulate)
				_lastClick = DateTime.Now;
		}

		public override void OnDoubleClick(BehaviorMouseEventArgs e)
		{
			if (_emulate)
				return;
			if (e.Handled)
				return;
			if (e.Button != MouseButtons.Left)
				return;
			_viewTypeChange();
			e.Handled = true;
		}

		public override void OnMouseDown(BehaviorMouseEventArgs e)
		{
			if (!_emulate)
				return;
			if (e.Handled)
				return;
			if (e.Button != MouseButtons.Left)
				return;

			// Two left presses within the system double-click time trigger the change; every press
			// restarts the timer, so a third quick press triggers again.
			if ((DateTime.Now - _lastClick).TotalMilliseconds < SystemInformation.DoubleClickTime)
			{
				_viewTypeChange();
				e.Handled = true;
			}
			_lastClick = DateTime.Now;
		}
	}
}
