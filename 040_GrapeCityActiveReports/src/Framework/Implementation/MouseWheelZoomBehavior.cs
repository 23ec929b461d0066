using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
	/// <summary>
	/// Provides zoom and scroll using the mouse wheel.
	/// </summary>
	/// <remarks>
	/// Mouse wheel is used for scrolling.
	/// If <kbd>Ctrl</kbd> is pressed, then mouse wheel is also used for <see cref="ReportPaneModel.Zoom">model zooming</see>.
	/// </remarks>
	public sealed class MouseWheelZoomBehavior : ScrollBehavior
	{
		private const float Step = 0.1f;
		private GrapeCity.Viewer.Common.ViewModel.ViewTypeViewModel _model;

		/// <summary>
		/// Called after the behavior is attached.
		/// </summary>
		protected override void Attach(ScrollViewer host)
		{
			// The preview event is used so zooming and scrolling run before the ScrollViewer's own
			// wheel handling.
			host.PreviewMouseWheel += HostOnMouseWheel;
			host.DataContextChanged += HostOnDataContextChanged;
			this._model = this.HostObject.DataContext as GrapeCity.Viewer.Common.ViewModel.ViewTypeViewModel;
		}

		/// <summary>
		/// Called after the behavior is detached.
		/// </summary>
		protected override void Detach(ScrollViewer host)
		{
			host.PreviewMouseWheel -= HostOnMouseWheel;
			host.DataContextChanged -= HostOnDataContextChanged;
			this._model = null;
		}

		private void HostOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this._model = this.HostObject.DataContext as GrapeCity.Viewer.Common.ViewModel.ViewTypeViewModel;
		}

		private void HostOnMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (e.Handled)
				return;
			if (!this.IsEnabled)
				return;
			// Only Ctrl alone counts; Ctrl+Shift falls through to plain scrolling. Because zoom
			// marks the event handled, the scroll call below returns early and a zoom step never
			// also scrolls.
			if (Keyboard.Modifiers == ModifierKeys.Control && this._model != null)
			{
				// Switching to an explicit value first keeps a fit-to-width or whole-page mode
				// from overriding the zoom set below.
				this._model.ZoomMode = GrapeCity.Viewer.Common.Model.ZoomMode.Value;
				if (e.Delta > 0)
				{
					// Zoom stays within 0.1 to 8, in steps of 0.1; at 7.95 one step up gives 8,
					// not 8.05.
					if (this._model.Zoom < 8)
						this._model.Zoom = Math.Min(8, this._model.Zoom + Step);
				}
				else if (e.Delta < 0 && this._model.Zoom > 0.1)
				{
					this._model.Zoom = Math.Max(0.1, this._model.Zoom - Step);
				}
				e.Handled = true;
			}
			ScrollOnMouseWheel(sender as ScrollViewer, e);
		}

		private void ScrollOnMouseWheel(ScrollViewer scrollViewer, MouseWheelEventArgs e)
		{
			if (scrollViewer == null || e.Handled)
				return;
			var scrollOffset = CalculateScrollOffset(e.Delta);
			if (Keyboard.Modifiers == ModifierKeys.Shift)
				scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + scrollOffset);
			else
				scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + scrollOffset);
			e.Handled = true;
		}

		private float CalculateScrollOffset(float delta)
		{
			// Wheel delta is positive when the wheel rolls away from the user, so the sign is
			// flipped: a delta of 120 scrolls the content up by 120, and -120 scrolls down by 120.
			return delta < 0 ? Math.Abs(delta) : -delta;
		}
	}
}
