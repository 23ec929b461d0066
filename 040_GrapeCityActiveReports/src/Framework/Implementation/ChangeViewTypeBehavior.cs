/*
 * Switches the bound view model between single-page and multi-page viewing when the user
 * double-clicks inside the scroll viewer's visible area. Attach subscribes to the host's
 * double-click and data-context events and caches the view model. That cache is refreshed whenever
 * the data context changes and cleared on Detach. The click handler ignores events that are
 * already handled, clicks while the behavior is disabled, and clicks beyond the viewport, then
 * toggles the mode and marks the event handled.
 */
using GrapeCity.Viewer.Common.Model;
using GrapeCity.Viewer.Common.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace GrapeCity.ActiveReports.Framework.Implementation
{
	public sealed class ChangeViewTypeBehavior : ScrollBehavior
	{
		private ViewTypeViewModel _model;

		public ChangeViewTypeBehavior()
		{
		}

		protected override void Attach(System.Windows.Controls.ScrollViewer host)
		{
			host.PreviewMouseDoubleClick += new MouseButtonEventHandler(this.HostOnMouseDoubleClick);
			host.DataContextChanged += new DependencyPropertyChangedEventHandler(this.HostOnDataContextChanged);
			// The view model is read once here because DataContextChanged only reports later
			// changes.
			this._model = base.HostObject.DataContext as ViewTypeViewModel;
		}

		protected override void Detach(System.Windows.Controls.ScrollViewer host)
		{
			host.PreviewMouseDoubleClick -= new MouseButtonEventHandler(this.HostOnMouseDoubleClick);
			host.DataContextChanged -= new DependencyPropertyChangedEventHandler(this.HostOnDataContextChanged);
			this._model = null;
		}

		private void HostOnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			this._model = base.HostObject.DataContext as ViewTypeViewModel;
		}

		private void HostOnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (e.Handled)
			{
				return;
			}
			if (!base.IsEnabled)
			{
				return;
			}
			Point position = e.GetPosition(base.HostObject);
			// Points past the viewport's width or height fall outside the content area, so they do
			// not toggle the view.
			if (position.X > base.HostObject.ViewportWidth)
			{
				return;
			}
			if (position.Y > base.HostObject.ViewportHeight)
			{
				return;
			}
			ChangeViewTypeBehavior.SwitchViewType(this._model);
			e.Handled = true;
		}

		/// <summary>
		/// A null model does nothing. SinglePage becomes MultiplePages. MultiplePages becomes
		/// SinglePage and resets the zoom mode to Percent. Any other view type is left unchanged.
		/// </summary>
		internal static void SwitchViewType(ViewTypeViewModel model)
		{
			if (model == null)
			{
				return;
			}
			if (model.ViewType == ViewType.SinglePage)
			{
				model.ViewType = ViewType.MultiplePages;
				return;
			}
			if (model.ViewType == ViewType.MultiplePages)
			{
				model.ViewType = ViewType.SinglePage;
				model.ZoomMode = ZoomMode.Percent;
			}
		}
	}
}
